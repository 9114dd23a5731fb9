/*
 * Protobuf-serializable block of eight integer equipment stats, tagged 1–8 and all marked
 * required. CopyFrom overwrites every field from another instance, so an existing object can be
 * refreshed in place.
 */
using System;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class EquipAttrDetail
{
	[ProtoMember(1, IsRequired = true)]
	public int level;

	[ProtoMember(2, IsRequired = true)]
	public int life;

	[ProtoMember(3, IsRequired = true)]
	public int hurt;

	[ProtoMember(4, IsRequired = true)]
	public int normalDefense;

	[ProtoMember(5, IsRequired = true)]
	public int magicDefense;

	[ProtoMember(6, IsRequired = true)]
	public int hitRate;

	[ProtoMember(7, IsRequired = true)]
	public int dodge;

	[ProtoMember(8, IsRequired = true)]
	public int crit;

	/// <summary>
	/// Copies field by field; a null detail throws NullReferenceException at the first read.
	/// </summary>
	public void CopyFrom(EquipAttrDetail detail)
	{
		level = detail.level;
		life = detail.life;
		hurt = detail.hurt;
		normalDefense = detail.normalDefense;
		magicDefense = detail.magicDefense;
		hitRate = detail.hitRate;
		dodge = detail.dodge;
		crit = detail.crit;
	}
}
