/*
 * Protobuf-serializable debuff entry of three integers tagged 1–3. SkillAttr uses its CopyFrom to
 * duplicate its debuff list.
 */
using System;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class SkillDebuff
{
	[ProtoMember(1, IsRequired = true)]
	public int buffID;

	[ProtoMember(2, IsRequired = true)]
	public int val;

	[ProtoMember(3, IsRequired = true)]
	public int lastTime;

	public void CopyFrom(SkillDebuff sou)
	{
		buffID = sou.buffID;
		val = sou.val;
		lastTime = sou.lastTime;
	}
}
