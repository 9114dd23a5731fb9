/*
 * Protobuf reply to a count purchase, carrying the success flag, the updated stage and player
 * info.
 */
using ProtoBuf;
using ProtoBuf.Meta;

[ProtoContract]
public class BuyLieZhuanCountResp
{
    [ProtoMember(1, IsRequired = true)]
    public int xiaoguanId;
    [ProtoMember(2, IsRequired = true)]
    public bool success;
    [ProtoMember(3, IsRequired = true)]
    public LieZhuanXiaoGuan xiaoGuan;
    [ProtoMember(4, IsRequired = true)]
    public PlayerInfo playerInfo;
}
