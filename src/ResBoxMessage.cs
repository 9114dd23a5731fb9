using ProtoBuf;
using System.Collections.Generic;

/// <summary>
/// 武将初始化结果（协议：426）
/// </summary>
[ProtoContract]
public class LookForInitResp
{
	/// <summary>
	/// 是否免费
	/// </summary>
	[ProtoMember(1, IsRequired=true)]
	public bool isFree;

	/// <summary>
	/// 下次免费时间
	/// </summary>
	[ProtoMember(2, IsRequired=true)]
	public long nextFreeTime;

	/// <summary>
	/// 消耗金币次数
	/// </summary>
	[ProtoMember(3, IsRequired=true)]
    public int money;

	/// <summary>
	/// 消耗金币十次的次数
	/// </summary>
	[ProtoMember(4, IsRequired=true)]
    public int tenMoney;

	/// <summary>
	/// 是否已有一次免费招募
	/// </summary>
	[ProtoMember(5, IsRequired=true)]
    public bool isFirstMoneyOne;

	/// <summary>
	/// 是否有一次十次免费招募的机会
	/// </summary>
	[ProtoMember(6, IsRequired=true)]
    public bool isFirstTen;

    /// <summary>
    /// 银币抽是否免费
    /// </summary>
    [ProtoMember(7, IsRequired = true)]
    public bool isSilverFree;

    /// <summary>
    /// 银币抽下次免费时间
    /// </summary>
    [ProtoMember(8, IsRequired = true)]
    public long nextSilverFreeTime;

    /// <summary>
    /// 消耗银币次数
    /// </summary>
    [ProtoMember(9, IsRequired = true)]
    public int silverMoney;

    /// <summary>
    /// 消耗银币十次的次数
    /// </summary>
    [ProtoMember(10, IsRequired = true)]
    public int silverTenMoney;

    /// <summary>
    /// 银币抽是否已有一次免费招募
    /// </summary>
    [ProtoMember(11, IsRequired = true)]
    public bool isFirstSilverMoneyOne;

    /// <summary>
    /// 银币抽是否有一次十次免费招募的机会
    /// </summary>
    [ProtoMember(12, IsRequired = true)]
    public bool isFirstSilverTen;

    /// <summary>
    /// 银币抽免费次数
    /// </summary>
    [ProtoMember(13, IsRequired = true)]
    public int silverFreeCount;

    /// <summary>
    /// 银币抽免费总次数
    /// </summary>
    [ProtoMember(14, IsRequired = true)]
    public int silverFreeTotalCount;

    /// <summary>
    /// Copies every field, so a new field added to the message must be added here as well or it
    /// will keep its old value.
    /// </summary>
    public void CopyFrom(LookForInitResp sou)
    {
        isFree = sou.isFree;
        nextFreeTime = sou.nextFreeTime;
        money = sou.money;
        tenMoney = sou.tenMoney;
        isFirstMoneyOne = sou.isFirstMoneyOne;
        isFirstTen = sou.isFirstTen;
        isSilverFree = sou.isSilverFree;
        nextSilverFreeTime = sou.nextSilverFreeTime;
        silverMoney = sou.silverMoney;
        silverTenMoney = sou.silverTenMoney;
        isFirstSilverMoneyOne = sou.isFirstSilverMoneyOne;
        isFirstSilverTen = sou.isFirstSilverTen;
        silverFreeCount = sou.silverFreeCount;
        silverFreeTotalCount = sou.silverFreeTotalCount;
    }
}
/// <summary>
/// 武魂招将请求（协议：424）
/// </summary>
[ProtoContract]
public class LookForReq
{
	/// <summary>
	/// 抽卡次数
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public int count;

    /// <summary>
    /// 是否是银币宝箱抽取
    /// </summary>
    [ProtoMember(2, IsRequired = true)]
    public bool isSilverLookFor;
}

/// <summary>
/// 招到的武将信息
/// </summary>
[ProtoContract]
public class LookForRespItem
{
	/// <summary>
	/// 模板名
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public string name;
	
	/// <summary>
	/// 武将持武器类型
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	public int weaponHandType;
	
	/// <summary>
	/// 武将持武器模型名
	/// </summary>
	[ProtoMember(3, IsRequired = true)]
	public string weaponModelName;
	
	/// <summary>
	/// 副武器模型名
	/// </summary>
	[ProtoMember(4, IsRequired = true)]
	public string assistWeapon;
    
	/// <summary>
	/// 碎片数量
	/// </summary>
	[ProtoMember(5, IsRequired = true)]
	public int count;
    
	/// <summary>
	/// 星级
	/// </summary>
	[ProtoMember(6, IsRequired = true)]
	public int star;
}

/// <summary>
/// 武魂招将结果（协议：425）
/// </summary>
[ProtoContract]
public class LookForResp
{
	/// <summary>
	/// 成功
	/// </summary>
	public const int Result_success = 1;
	
	/// <summary>
	/// 货币不足
	/// </summary>
	public const int Result_noMoney = 2;

    /// <summary>
    /// 失败 没有足够的武將
    /// </summary>
    public const int Result_fail  = 3;

	/// <summary>
	/// 结果类型
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public int type;
	
	/// <summary>
	/// 招到的武将
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	public List<LookForRespItem> wuJiangs;
	
	/// <summary>
	/// protobuf-net can skip the constructor when deserializing, and an empty repeated field leaves
	/// the list at this default, so creating it here keeps wuJiangs non-null for a result with no
	/// heroes.
	/// </summary>
	public LookForResp()
	{
		wuJiangs = new List<LookForRespItem>();
	}
}

/// <summary>
/// 武魂宝箱结果（包含新增武将时的武将信息、包裹的物品变更信息、主角属性变更信息）（协议：30000）
/// </summary>
[ProtoContract]
public class LookForRespExt
{
	/// <summary>
	/// 结果
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public LookForResp resp;

    /// <summary>
    /// 初始化数据
    /// </summary>
    [ProtoMember(2, IsRequired = true)]
    public LookForInitResp initResp;
	
	/// <summary>
	/// 新增的武将
	/// </summary>
	[ProtoMember(3, IsRequired = true)]
	public List<WuJiangBase> infos;
	
	/// <summary>
	/// 包裹的物品
	/// </summary>
	[ProtoMember(4, IsRequired = true)]
	public List<PackageItemInfo> packageItems;
	
	/// <summary>
	/// Player attribute changes caused by the recruitment.
	/// </summary>
	[ProtoMember(5, IsRequired = true)]
	public PlayerInfo playerInfo;
	
	/// <summary>
	/// Both lists are created here so an empty hero or item change reads as an empty list and not
	/// null.
	/// </summary>
	public LookForRespExt()
	{
		infos = new List<WuJiangBase>();
		packageItems = new List<PackageItemInfo>();
	}
}
