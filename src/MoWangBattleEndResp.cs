/*
 * Protobuf reply with success flag, totalHurt and nested MoWangResp, all read at battle end.
 */
using ProtoBuf;

[ProtoContract]
public class MoWangBattleEndResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool success;

    [ProtoMember(2, IsRequired = true)]
    public int totalHurt;

    [ProtoMember(3, IsRequired = true)]
    public MoWangResp moWangResp;
}
