/*
 * Protobuf message carrying two required strings in fields 1 and 2.
 */
using ProtoBuf;
	
[ProtoContract]
public class ServerAccept2
{
	[ProtoMember (1, IsRequired = true)]
	public string accStr1;
	[ProtoMember (2, IsRequired = true)]
	public string accStr2;
}
