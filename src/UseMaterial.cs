/*
 * Protobuf-serializable pairing of a material name with its required count; both fields are copied
 * one by one.
 */
using System;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class UseMaterial
{
	[ProtoMember(1, IsRequired = true)]
	public string name;

	[ProtoMember(2, IsRequired = true)]
	public int needCount;

	public void CopyFrom(UseMaterial sou)
	{
		name = sou.name;
		needCount = sou.needCount;
	}
}
