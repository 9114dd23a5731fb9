/*
 * Protobuf request carrying one required player id as field 1.
 */
using ProtoBuf;

[ProtoContract()]
public class PayGiftReq
{
    [ProtoMember(1,IsRequired = true)]
    public int playerId;
}
