/*
 * Protobuf-serializable weapon stat block of thirteen fields tagged 1–13: star, break levels,
 * level, two model names and the combat stats. WeaponUpgradeUIManager reads it for both the
 * current weapon and its next break level. It compares breakLevel with a server maximum to decide
 * whether upgrading is still possible.
 */
using System;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class WeaponAttrDetail
{
	[ProtoMember(1, IsRequired = true)]
	public int star;

	[ProtoMember(2, IsRequired = true)]
	public int leaveBreakLevel;

	[ProtoMember(3, IsRequired = true)]
	public int level;

	[ProtoMember(4, IsRequired = true)]
	public string modelName;

	[ProtoMember(5, IsRequired = true)]
	public string assistModelName;

	[ProtoMember(6, IsRequired = true)]
	public int life;

	[ProtoMember(7, IsRequired = true)]
	public int hurt;

	[ProtoMember(8, IsRequired = true)]
	public int normalDefense;

	[ProtoMember(9, IsRequired = true)]
	public int magicDefense;

	[ProtoMember(10, IsRequired = true)]
	public int hitRate;

	[ProtoMember(11, IsRequired = true)]
	public int dodge;

	[ProtoMember(12, IsRequired = true)]
	public int crit;

	/// <summary>
	/// The upgrade screen compares breakLevel with SysInfo.maxWeaponStar and sends it with the
	/// breakup call; leaveBreakLevel only reaches EquipItem for display.
	/// </summary>
	[ProtoMember(13, IsRequired = true)]
	public int breakLevel;

	/// <summary>
	/// Overwrites all thirteen fields; the two model names are strings, so sharing their references
	/// cannot let later edits leak between copies.
	/// </summary>
	public void CopyFrom(WeaponAttrDetail detail)
	{
		star = detail.star;
		leaveBreakLevel = detail.leaveBreakLevel;
		level = detail.level;
		modelName = detail.modelName;
		assistModelName = detail.assistModelName;
		life = detail.life;
		hurt = detail.hurt;
		normalDefense = detail.normalDefense;
		magicDefense = detail.magicDefense;
		hitRate = detail.hitRate;
		dodge = detail.dodge;
		crit = detail.crit;
		breakLevel = detail.breakLevel;
	}
}
