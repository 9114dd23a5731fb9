/*
 * Protobuf reply listing WangZheOpp entries; the constructor starts the list empty rather than
 * null.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class SelectWangZheOppResp {
	[ProtoMember(1, IsRequired = true)]
	public List<WangZheOpp> opps;
	
	public SelectWangZheOppResp() {
		opps = new List<WangZheOpp>();
	}
}
