/// <summary>
/// Protobuf message reporting a finished battle: the DaGuan and XiaoGuan ids, the win flag and an
/// active player count.
/// </summary>
[ProtoBuf.ProtoContractAttribute()]
public class HengSaoEndPB
{

	[ProtoBuf.ProtoMemberAttribute(1, IsRequired = true)]
	public int daguanID;
	
	[ProtoBuf.ProtoMemberAttribute(2, IsRequired = true)]
	public int xiaoguanID;
	
	[ProtoBuf.ProtoMemberAttribute(3, IsRequired = true)]
	public bool isWin;
	
	[ProtoBuf.ProtoMemberAttribute(4, IsRequired = true)]
	public int activePlayerCount;

}
