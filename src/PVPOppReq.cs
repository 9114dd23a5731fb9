/*
 * Protobuf request message with a single required integer field, count, as tag 1.
 */
using ProtoBuf;

[ProtoContract]
public class PVPOppReq
{
    [ProtoMember(1, IsRequired = true)]
    public int count;
}
