/*
 * Protobuf request carrying one required string, playerId, under tag 1.
 */
using ProtoBuf;

[ProtoContract]
public class MoWangReq
{
    [ProtoMember(1, IsRequired = true)]
    public string playerId;
}
