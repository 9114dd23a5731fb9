/*
 * Protobuf message carrying a single required string in field 1.
 */
using ProtoBuf;

[ProtoContract]
public class ServerAccept
{
	[ProtoMember (1, IsRequired = true)]
	public string accStr;
}
