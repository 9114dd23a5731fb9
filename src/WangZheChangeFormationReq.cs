/*
 * Protobuf request carrying the player's formations; the constructor starts with an empty list.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class WangZheChangeFormationReq {
	[ProtoMember(1, IsRequired = true)]
	public List<Formation> formations;
	
	public WangZheChangeFormationReq() {
		formations = new List<Formation>();
	}
}
