/// <summary>
/// Protobuf request naming a DaGuan, one of its XiaoGuan entries and a repeat count.
/// </summary>
[ProtoBuf.ProtoContractAttribute()]
public class HengSaoSaoDangReq
{
    
	[ProtoBuf.ProtoMemberAttribute(1, IsRequired = true)]
	public int daguanID;
	
	[ProtoBuf.ProtoMemberAttribute(2, IsRequired = true)]
	public int xiaoguanID;
    	
	[ProtoBuf.ProtoMemberAttribute(3, IsRequired = true)]
	public int count;
}
