/*
 * Protobuf contract of three required fields: one string, tagged 1, and two integers.
 */
using ProtoBuf;

[ProtoContract]
public class LieZhuanSaoDangReq
{
    [ProtoMember(1, IsRequired = true)]
    public string wuJiangName;
    [ProtoMember(2, IsRequired = true)]
    public int xiaoguanId;
    [ProtoMember(3, IsRequired = true)]
    public int count;
}
