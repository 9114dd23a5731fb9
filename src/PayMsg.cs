/*
 * Protobuf messages for payment: the gift packs on offer, creating an order, checking it with a
 * channel and receipt, taking a paid order, buying a pack, and claiming VIP level rewards. The
 * check and buy responses each carry the updated player together with several related gift states.
 * Classes with list fields create empty lists in their constructors, and each request with an
 * argument constructor also has an empty one.
 */
using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// 充值渠道
/// </summary>
public enum ChargeType
{
	/// <summary>
	/// The values follow declaration order, with U9 as 0 and IAP as 1, and that number is what
	/// CheckOrderReq.type carries, so reordering changes what is sent.
	/// </summary>
	U9,
	IAP
}

/// <summary>
/// 可购买的礼包
/// </summary>
[ProtoContract]
public class GiftItem
{
	[ProtoMember(1, IsRequired = true)]
	public int id;
	[ProtoMember(2, IsRequired = true)]
	public string itemId;
	[ProtoMember(3, IsRequired = true)]
	public float price;
	[ProtoMember(4, IsRequired = true)]
	public int count;

	/// <summary>
	/// This overwrites all four fields in place, so an existing instance held elsewhere sees the
	/// new values.
	/// </summary>
	public void CopyFrom(GiftItem val)
	{
		id = val.id;
		itemId = val.itemId;
		price = val.price;
		count = val.count;
	}
}

/// <summary>
/// 创建订单
/// </summary>
[ProtoContract]
public class CreateOrderReq
{
	[ProtoMember(1, IsRequired = true)]
	public int priceId;

	public CreateOrderReq() { }

	public CreateOrderReq(int priceId)
	{
		this.priceId = priceId;
	}
}

[ProtoContract]
public class CreateOrderResp
{
	[ProtoMember(1, IsRequired = true)]
	public string orderId;
}

/// <summary>
/// 查询订单
/// </summary>
[ProtoContract]
public class CheckOrderReq
{
	[ProtoMember(1, IsRequired = true)]
	public string orderId;
	[ProtoMember(2, IsRequired = true)]
	public ChargeType type;
	[ProtoMember(3, IsRequired = true)]
	public string receipt;

	public CheckOrderReq() { }

	/// <summary>
	/// All three fields are set together; orderId comes from CreateOrderResp.
	/// </summary>
	public CheckOrderReq(string orderId, ChargeType type, string receipt)
	{
		this.orderId = orderId;
		this.type = type;
		this.receipt = receipt;
	}
}

[ProtoContract]
public class CheckOrderResp
{
	// 订单是否已支付
	[ProtoMember(1, IsRequired = true)]
	public bool success;
	[ProtoMember(2, IsRequired = true)]
	public List<GiftItem> giftItems;
	[ProtoMember(3, IsRequired = true)]
	public PlayerInfo playerInfo;
	[ProtoMember(4, IsRequired = true)]
	public PayGiftResp payGiftResp;
	[ProtoMember(5, IsRequired = true)]
	public FirstPayGiftResp firstPay;
	[ProtoMember(6, IsRequired = true)]
	public MonthCardResp monthCard;
	[ProtoMember(7, IsRequired = true)]
	public VIPGiftResp vipGiftResp;
	[ProtoMember(8, IsRequired = true)]
	public VIPLevelGiftResp vipLevelGiftResp;
	[ProtoMember(9, IsRequired = true)]
	public GrowthFundResp growthFundResp;

	public CheckOrderResp()
	{
		giftItems = new List<GiftItem>();
	}
}

/// <summary>
/// 领取已支付订单
/// </summary>
[ProtoContract]
public class TakeOrderReq
{
	[ProtoMember(1, IsRequired = true)]
	public string zoneName;
	[ProtoMember(2, IsRequired = true)]
	public string userId;
	[ProtoMember(3, IsRequired = true)]
	public string serialNum;
}

[ProtoContract]
public class TakeOrderResp
{
	// 0 已支付, 1 已关闭, 其它 未支付
	[ProtoMember(1, IsRequired = true)]
	public int status;
	[ProtoMember(2, IsRequired = true)]
	public BuyGiftItemResp buyGiftItemResp;
}

/// <summary>
/// 购买礼包
/// </summary>
[ProtoContract]
public class BuyGiftItemReq
{
	[ProtoMember(1, IsRequired = true)]
	public int id;

	public BuyGiftItemReq() { }

	/// <summary>
	/// int.Parse throws on null, on non-numeric text and on values beyond int range; "12" gives id
	/// 12.
	/// </summary>
	public BuyGiftItemReq(string id)
	{
		this.id = int.Parse(id);
	}
}

[ProtoContract]
public class BuyGiftItemResp
{
	[ProtoMember(1, IsRequired = true)]
	public GiftItem giftItem;
	[ProtoMember(2, IsRequired = true)]
	public PlayerInfo playerInfo;
	[ProtoMember(3, IsRequired = true)]
	public PayGiftResp payGiftResp;
	[ProtoMember(4, IsRequired = true)]
	public FirstPayGiftResp firstPay;
	[ProtoMember(5, IsRequired = true)]
	public MonthCardResp monthCard;
	[ProtoMember(6, IsRequired = true)]
	public VIPGiftResp vipGiftResp;
	[ProtoMember(7, IsRequired = true)]
	public VIPLevelGiftResp vipLevelGiftResp;
	[ProtoMember(8, IsRequired = true)]
	public GrowthFundResp growthFundResp;
}

/// <summary>
/// A message with no fields encodes to zero bytes; these two carry no data.
/// </summary>
[ProtoContract]
public class BuySilverReq
{
}

[ProtoContract]
public class BuyPowerReq
{
}

/// <summary>
/// VIP等级礼包
/// </summary>
[ProtoContract]
public class VIPLevelGiftItem
{
	[ProtoMember(1, IsRequired = true)]
	public int vipLevel;
	// 0 不可领, 1 可领, 2 已领
	[ProtoMember(2, IsRequired = true)]
	public int status;
	[ProtoMember(3, IsRequired = true)]
	public List<RewardItem> rewardItems;

	public VIPLevelGiftItem()
	{
		rewardItems = new List<RewardItem>();
	}

	/// <summary>
	/// rewardItems is assigned by reference, so after the copy both objects share one list and a
	/// change to it shows in both.
	/// </summary>
	public void CopyFrom(VIPLevelGiftItem val)
	{
		vipLevel = val.vipLevel;
		status = val.status;
		rewardItems = val.rewardItems;
	}
}

[ProtoContract]
public class VIPLevelGiftResp
{
	[ProtoMember(1, IsRequired = true)]
	public List<VIPLevelGiftItem> items;

	public VIPLevelGiftResp()
	{
		items = new List<VIPLevelGiftItem>();
	}

	public void CopyFrom(VIPLevelGiftResp val)
	{
		// As in VIPLevelGiftItem.CopyFrom, the list itself is shared, not its entries copied.
		items = val.items;
	}
}

[ProtoContract]
public class RewardVIPLevelGiftReq
{
	[ProtoMember(1, IsRequired = true)]
	public int vipLevel;
}

[ProtoContract]
public class RewardVIPLevelGiftResp
{
	[ProtoMember(1, IsRequired = true)]
	public bool success;
	[ProtoMember(2, IsRequired = true)]
	public VIPLevelGiftItem item;
	[ProtoMember(3, IsRequired = true)]
	public PlayerInfo playerInfo;
	[ProtoMember(4, IsRequired = true)]
	public List<PackageItemInfo> packageItems;
	[ProtoMember(5, IsRequired = true)]
	public List<WuJiangBase> infos;

	/// <summary>
	/// Both lists start empty, so code that reads a newly constructed response finds lists rather
	/// than null.
	/// </summary>
	public RewardVIPLevelGiftResp()
	{
		packageItems = new List<PackageItemInfo>();
		infos = new List<WuJiangBase>();
	}
}
