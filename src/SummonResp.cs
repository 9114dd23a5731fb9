/*
 * Protobuf response with a required success flag (1) and WuJiangBase payload (2).
 */
using ProtoBuf;

[ProtoContract]
public class SummonResp
{
	[ProtoMember(1, IsRequired = true)]
	public bool success;

	[ProtoMember(2, IsRequired = true)]
	public WuJiangBase wuJiangBase;
}
