/*
 * Protobuf reply pairing a success flag with nested MoWangResp and PlayerInfo messages, tags 1 to
 * 3.
 */
using ProtoBuf;

[ProtoContract]
public class MoWangBuffResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool success;

    [ProtoMember(2, IsRequired = true)]
    public MoWangResp moWangResp;

    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
}
