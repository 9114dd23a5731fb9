/*
 * Protobuf request carrying one required integer, buffType, under tag 1.
 */
using ProtoBuf;

[ProtoContract]
public class MoWangBuffReq
{
    [ProtoMember(1, IsRequired = true)]
    public int buffType;
}
