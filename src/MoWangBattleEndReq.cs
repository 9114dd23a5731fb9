/*
 * Protobuf message with one required integer, hurt, under tag 1.
 */
using ProtoBuf;

[ProtoContract]
public class MoWangBattleEndReq
{
    [ProtoMember(1, IsRequired = true)]
    public int hurt;
}
