/// <summary>
/// Protobuf request that starts a battle on one XiaoGuan of a DaGuan, carrying four wuJiang
/// strings.
/// </summary>
[ProtoBuf.ProtoContractAttribute()]
public class StartHengSaoReq
{
	[ProtoBuf.ProtoMemberAttribute(1, IsRequired = true)]
	public int daGuanId;
	
	[ProtoBuf.ProtoMemberAttribute(2, IsRequired = true)]
	public int xiaoGuanId;
	
	[ProtoBuf.ProtoMemberAttribute(3, IsRequired = true)]
	public string wuJiang1;
	
	[ProtoBuf.ProtoMemberAttribute(4, IsRequired = true)]
	public string wuJiang2;
	
	[ProtoBuf.ProtoMemberAttribute(5, IsRequired = true)]
	public string wuJiang3;
	
	[ProtoBuf.ProtoMemberAttribute(6, IsRequired = true)]
	public string wuJiang4;
}
