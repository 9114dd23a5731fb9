using ProtoBuf;

/// <summary>
/// 购买体力/银币 Response
/// </summary>
[ProtoContract]
public class BuyResp
{
	/// <summary>
	/// 购买消耗金币数
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public int price;
	
	/// <summary>
	/// 购买增加体力/银币 数量
	/// </summary>						  
	[ProtoMember(2, IsRequired = true)]
	public int num;

	/// <summary>
	/// 今日已购买体力/银币次数
	/// </summary>
	[ProtoMember(3, IsRequired = true)]
	public int buyCount;

	/// <summary>
	/// 今日可购买体力/银币总次数
	/// </summary>
	[ProtoMember(4, IsRequired = true)]
	public int totalCount;

	/// <summary>
	/// 购买是否成功
	/// </summary>
	[ProtoMember(5, IsRequired = true)]
	public bool success;

	/// <summary>
	/// Copies every field by value so a caller can keep its own instance while taking a new
	/// response.
	/// </summary>
	public void CopyFrom(BuyResp sou)
	{
		price = sou.price;
		num = sou.num;
		buyCount = sou.buyCount;
		totalCount = sou.totalCount;
		success = sou.success;
	}
}

/// <summary>
/// Wraps the buy result together with the updated player state so both refresh from one reply.
/// </summary>
[ProtoContract]
public class BuyPowerResp
{
	/// <summary>
	/// BuyResp
	/// </summary>							 
	[ProtoMember(1, IsRequired = true)]
	public BuyResp resp;

	/// <summary>
	/// PlayerInfo
	/// </summary>							 
	[ProtoMember(2, IsRequired = true)]
	public PlayerInfo playerInfo;
}
