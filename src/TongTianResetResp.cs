/*
 * Reset reply: a success flag with refreshed TongTian info and player info as required protobuf
 * fields.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class TongTianResetResp
{
	[ProtoMember(1, IsRequired=true, DataFormat = DataFormat.Default)]
	public bool success;
	[ProtoMember(2, IsRequired=true, DataFormat = DataFormat.Default)]
	public TongTianInfo info;
	[ProtoMember(3, IsRequired=true, DataFormat = DataFormat.Default)]
	public PlayerInfo playerInfo;
}
