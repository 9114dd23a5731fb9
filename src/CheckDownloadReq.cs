/*
 * Request message with two version triples, serialized by protobuf-net under tags 1 to 6;
 * IsRequired makes each field be written even when it is 0, and the tags, not the field names,
 * define the wire format.
 */
using ProtoBuf;

[ProtoContract]
public class CheckDownloadReq
{
	[ProtoMember(1, IsRequired = true)]
	public int majorVersion = 0;

    [ProtoMember(2, IsRequired = true)]
	public int subVersion = 0;

    [ProtoMember(3, IsRequired = true)]
	public int macroVersion = 0;

    [ProtoMember(4, IsRequired = true)]
    public int backMajorVersion = 0;

    [ProtoMember(5, IsRequired = true)]
    public int backSubVersion = 0;

    [ProtoMember(6, IsRequired = true)]
    public int backMacroVersion = 0;
}
