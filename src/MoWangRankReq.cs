/*
 * Protobuf request naming a rank window by start position and count.
 */
using ProtoBuf;

[ProtoContract]
public class MoWangRankReq
{
    [ProtoMember(1, IsRequired = true)]
    public int start;

    [ProtoMember(2, IsRequired = true)]
    public int count;
}
