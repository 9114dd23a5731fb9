/*
 * Protobuf reply to a purchase: a success flag plus the updated WangZheInfo and PlayerInfo.
 */
using ProtoBuf;

[ProtoContract]
public class BuyWangZheResp {
	[ProtoMember(1, IsRequired = true)]
	public bool success;
	[ProtoMember(2, IsRequired = true)]
	public WangZheInfo wangZheInfo;
	[ProtoMember(3, IsRequired = true)]
	public PlayerInfo playerInfo;
}
