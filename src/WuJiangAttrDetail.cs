/*
 * Protobuf-serializable hero stat block of ten required integer fields tagged 1–10: star, level,
 * the seven combat stats also used by the equipment and weapon blocks, and fight. CopyFrom
 * overwrites every field so an existing object can be updated in place.
 */
using System;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class WuJiangAttrDetail
{
	[ProtoMember(1, IsRequired = true)]
	public int star;

	[ProtoMember(2, IsRequired = true)]
	public int level;

	[ProtoMember(3, IsRequired = true)]
	public int life;

	[ProtoMember(4, IsRequired = true)]
	public int hurt;

	[ProtoMember(5, IsRequired = true)]
	public int normalDefense;

	[ProtoMember(6, IsRequired = true)]
	public int magicDefense;

	[ProtoMember(7, IsRequired = true)]
	public int hitRate;

	[ProtoMember(8, IsRequired = true)]
	public int dodge;

	[ProtoMember(9, IsRequired = true)]
	public int crit;

	[ProtoMember(10, IsRequired = true)]
	public int fight;

	public void CopyFrom(WuJiangAttrDetail detail)
	{
		star = detail.star;
		level = detail.level;
		life = detail.life;
		hurt = detail.hurt;
		normalDefense = detail.normalDefense;
		magicDefense = detail.magicDefense;
		hitRate = detail.hitRate;
		dodge = detail.dodge;
		crit = detail.crit;
		fight = detail.fight;
	}
}
