/*
 * Protobuf message whose single required field 1 carries a raw byte array.
 */
using ProtoBuf;

/// <summary>
/// 用于传递字节流。
/// </summary>
[ProtoContract]
public class ByteRequest
{
	[ProtoMember(1, IsRequired = true)]
	public byte[] bytes;

	public ByteRequest ()
	{
	}

	public ByteRequest (byte[] bytes)
	{
		this.bytes = bytes;
	}
}
