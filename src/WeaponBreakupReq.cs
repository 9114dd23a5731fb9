/*
 * Protobuf message carrying an owner string and a break level, both tagged as required.
 */
using System;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class WeaponBreakupReq
{
	[ProtoMember(1, IsRequired = true)]
	public string owner;

	[ProtoMember(2, IsRequired = true)]
	public int breakLevel;
}
