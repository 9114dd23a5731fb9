/*
 * Protobuf message holding a single rank value.
 */
using ProtoBuf;

[ProtoContract]
public class WangZheRank {
	[ProtoMember(1, IsRequired = true)]
	public int rank;
}
