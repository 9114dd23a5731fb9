/*
 * Protobuf-serializable skill record. Its nested SkillAttr is created at construction, so CopyFrom
 * can deep-copy into that object instead of sharing the source's.
 */
using System;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class Skill
{
	[ProtoMember(1, IsRequired = true)]
	public string name;

	[ProtoMember(2, IsRequired = true)]
	public int type;

	[ProtoMember(3, IsRequired = true)]
	public string owner;

	[ProtoMember(4, IsRequired = true)]
	public int triggerType;

	[ProtoMember(5, IsRequired = true)]
	public float triggerValue;

	[ProtoMember(6, IsRequired = true)]
	public int scope;

	[ProtoMember(7, IsRequired = true)]
	public SkillAttr detail = new SkillAttr();

	public void CopyFrom(Skill sou)
	{
		name = sou.name;
		type = sou.type;
		owner = sou.owner;
		triggerType = sou.triggerType;
		triggerValue = sou.triggerValue;
		scope = sou.scope;
		// Copies into the existing detail rather than assigning sou.detail, so the two skills'
		// attribute objects and buff lists stay separate.
		detail.CopyFrom(sou.detail);
	}
}
