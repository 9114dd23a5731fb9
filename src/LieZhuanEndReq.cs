/*
 * Protobuf request reporting a finished stage: the name, stage id, win flag and an active count.
 */
using ProtoBuf;
using ProtoBuf.Meta;

[ProtoContract]
public class LieZhuanEndReq
{
    [ProtoMember(1, IsRequired = true)]
    public string wuJiangName;
    [ProtoMember(2, IsRequired = true)]
    public int xiaoguanId;
    [ProtoMember(3, IsRequired = true)]
    public bool isWin;
    [ProtoMember(4, IsRequired = true)]
    public int activeCount;
}
