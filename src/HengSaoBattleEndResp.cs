/// <summary>
/// Protobuf message returned after a battle: a BattleEndRespExt result plus the updated DaGuan and
/// XiaoGuan state.
/// </summary>
[ProtoBuf.ProtoContractAttribute()]
public class HengSaoBattleEndResp
{
	[ProtoBuf.ProtoMemberAttribute(1, IsRequired = true)]
	public BattleEndRespExt battleEndResp;
	
	[ProtoBuf.ProtoMemberAttribute(2, IsRequired = true)]
	public HengSaoDaGuanInfo daGuanInfo;
	
	[ProtoBuf.ProtoMemberAttribute(3, IsRequired = true)]
	public HengSaoXiaoGuanInfo xiaoGuanInfo;

	public HengSaoBattleEndResp()
	{
	}
}
