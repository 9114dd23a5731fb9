/*
 * Protobuf message with two required fields: name (1) and type (2).
 */
using ProtoBuf;

[ProtoContract]
public class SummonReq
{
	[ProtoMember(1, IsRequired = true)]
	public string name;
	[ProtoMember(2, IsRequired = true)]
	public int type;
}
