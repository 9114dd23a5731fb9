/*
 * Protobuf request that starts a stage battle, with the name, stage id and four chosen team names.
 */
using ProtoBuf;
using ProtoBuf.Meta;

[ProtoContract]
public class StartLieZhuanReq
{
    [ProtoMember(1, IsRequired = true)]
    public string wuJiangName;
    [ProtoMember(2, IsRequired = true)]
    public int xiaoguanId;
    [ProtoMember(3, IsRequired = true)]
    public string wuJiang1;
    [ProtoMember(4, IsRequired = true)]
    public string wuJiang2;
    [ProtoMember(5, IsRequired = true)]
    public string wuJiang3;
    [ProtoMember(6, IsRequired = true)]
    public string wuJiang4;
}
