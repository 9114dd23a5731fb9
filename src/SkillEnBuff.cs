/*
 * Protobuf-serializable buff entry of four integers tagged 1–4. Unlike SkillDebuff it adds
 * targetType, and SkillAttr uses its CopyFrom to duplicate its buff list entry by entry.
 */
using System;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class SkillEnBuff
{
	[ProtoMember(1, IsRequired = true)]
	public int buffID;

    [ProtoMember(2, IsRequired = true)]
    public int targetType;

	[ProtoMember(3, IsRequired = true)]
	public int val;

	[ProtoMember(4, IsRequired = true)]
	public int lastTime;

	public void CopyFrom(SkillEnBuff sou)
	{
		buffID = sou.buffID;
        targetType = sou.targetType;
		val = sou.val;
		lastTime = sou.lastTime;
	}
}
