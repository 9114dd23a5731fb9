/*
 * Protobuf reply to a formation change, holding only a success flag.
 */
using ProtoBuf;

[ProtoContract]
public class WangZheChangeFormationResp {
	[ProtoMember(1, IsRequired = true)]
	public bool success;
}
