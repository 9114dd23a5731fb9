/*
 * Protobuf request to buy more count for a stage; the constructor stores the numeric id's decimal
 * text in wuJiangName.
 */
using ProtoBuf;
using ProtoBuf.Meta;

[ProtoContract]
public class BuyLieZhuanCountReq
{
    [ProtoMember(1, IsRequired = true)]
    public string wuJiangName;
    [ProtoMember(2, IsRequired = true)]
    public int xiaoguanId;

    public BuyLieZhuanCountReq() { }

    public BuyLieZhuanCountReq(int liezhuanId, int xiaoguanId)
    {
        // The int is converted to its decimal string, so 12 is sent as "12" in field 1.
        this.wuJiangName = liezhuanId.ToString();
        this.xiaoguanId = xiaoguanId;
    }
}
