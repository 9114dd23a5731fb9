/*
 * Protobuf request for opponents, sending formations and whether they changed.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract]
public class WangZheSelectOppReq {
	[ProtoMember(1, IsRequired = true)]
	public bool changeFormation;
	[ProtoMember(2, IsRequired = true)]
	public List<Formation> formations;
}
