/*
 * Protobuf-serializable skill attributes that hold two lists of buff entries. The constructor
 * creates both lists, and CopyFrom rebuilds them from fresh copies of each source entry.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class SkillAttr
{
	[ProtoMember(1, IsRequired = true)]
	public string resName;

	[ProtoMember(2, IsRequired = true)]
	public int breakLevel;

	[ProtoMember(3, IsRequired = true)]
	public float hurtCoeff;

	[ProtoMember(4, IsRequired = true)]
	public List<SkillEnBuff> enBuffs;

	[ProtoMember(5, IsRequired = true)]
	public List<SkillDebuff> debuffs;

	public SkillAttr()
	{
		enBuffs = new List<SkillEnBuff>();
		debuffs = new List<SkillDebuff>();
	}

	public void CopyFrom(SkillAttr sou)
	{
		resName = sou.resName;
		breakLevel = sou.breakLevel;
		hurtCoeff = sou.hurtCoeff;
		// The list is cleared first so the result matches the source exactly; otherwise entries
		// would pile up across repeated copies.
		enBuffs.Clear();
		for (int i = 0; i < sou.enBuffs.Count; i++)
		{
			// Each entry is a new object, so later edits to the source's buffs leave this copy
			// unchanged.
			SkillEnBuff skillEnBuff = new SkillEnBuff();
			skillEnBuff.CopyFrom(sou.enBuffs[i]);
			enBuffs.Add(skillEnBuff);
		}
		debuffs.Clear();
		for (int j = 0; j < sou.debuffs.Count; j++)
		{
			SkillDebuff skillDebuff = new SkillDebuff();
			skillDebuff.CopyFrom(sou.debuffs[j]);
			debuffs.Add(skillDebuff);
		}
	}
}
