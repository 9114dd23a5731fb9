/*
 * Protobuf request message holding the single required count to buy.
 */
using ProtoBuf;

[ProtoContract]
public class BuySaodanglingReq
{
    [ProtoMember(1, IsRequired = true)]
    public int count;
}
