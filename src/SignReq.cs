/*
 * Protobuf request carrying the day to sign as field 1.
 */
using ProtoBuf;



[ProtoContract()]
public class SignReq : object {

	[ProtoMember(1,IsRequired = false)]
	public int day;
}
