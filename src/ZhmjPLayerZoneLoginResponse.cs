/*
 * Protobuf message with two required integer properties, status and userId.
 */
using ProtoBuf;
[ProtoContract]
public class ZhmjPLayerZoneLoginResponse
{

	[ProtoMember(1, IsRequired = true)]
	public int status { get; set; }
	[ProtoMember(2, IsRequired = true)]
	public int userId { get; set; }


}
