/*
 * Protobuf record pairing a WangZheOpp with a time string.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class WangZheHositility {
	[ProtoMember(1, IsRequired = true)]
	public WangZheOpp opp;
	[ProtoMember(2, IsRequired = true)]
	public string time;
}
