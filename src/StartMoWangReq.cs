/*
 * Protobuf request with four wuJiang strings, tags 1 to 4, filled from formation slots 1 to 4 in
 * order.
 */
using ProtoBuf;

[ProtoContract]
public class StartMoWangReq
{
    [ProtoMember(1, IsRequired = true)]
    public string wuJiang1;

    [ProtoMember(2, IsRequired = true)]
    public string wuJiang2;

    [ProtoMember(3, IsRequired = true)]
    public string wuJiang3;

    [ProtoMember(4, IsRequired = true)]
    public string wuJiang4;
}
