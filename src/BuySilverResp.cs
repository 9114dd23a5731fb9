using ProtoBuf;

/// <summary>
/// 购买银币 Response
/// </summary>
[ProtoContract]
public class BuySilverResp
{
	/// <summary>
	/// BuyResp
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public BuyResp resp;

	/// <summary>
	/// 倍数
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	public int multiple;

	/// <summary>
	/// 增加银币数量
	/// </summary>
	[ProtoMember(3, IsRequired = true)]
	public int addSilver;

	/// <summary>
	/// PlayerInfo
	/// </summary>
	[ProtoMember(4, IsRequired = true)]
	public PlayerInfo playerInfo;
}
