/*
 * Protobuf message carrying three required strings in fields 1, 2 and 3.
 */
using ProtoBuf;
	
[ProtoContract]
public class ServerAccept3
{
	[ProtoMember (1, IsRequired = true)]
	public string accStr1;
	[ProtoMember (2, IsRequired = true)]
	public string accStr2;
	[ProtoMember (3, IsRequired = true)]
	public string accStr3;
}
