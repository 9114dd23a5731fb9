/*
 * Protobuf message with a status code, a WuJiang and two PackageItemInfo entries, tagged 1–4 and
 * all marked required.
 */
using System;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class WeaponBreakupResp
{
	[ProtoMember(1, IsRequired = true)]
	public int status;

	[ProtoMember(2, IsRequired = true)]
	public WuJiang wuJiang;

	[ProtoMember(3, IsRequired = true)]
	public PackageItemInfo mat1;

	[ProtoMember(4, IsRequired = true)]
	public PackageItemInfo mat2;
}
