/*
 * Protocol-buffer message contracts for several recharge and gift activities: pay gifts, month
 * cards, first-pay gifts, VIP gifts, gift codes and growth funds. Each claim request carries only
 * identifiers. Each reply pairs a status flag with the refreshed activity state, and most replies
 * also carry PlayerInfo, WuJiangBase and PackageItemInfo lists. The activity state types have
 * CopyFrom methods that overwrite an existing instance with a newly received one. How deeply they
 * copy differs: some rebuild nested lists, while others share the source's list object.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
/// <summary>
/// 充值送礼活动协议
/// </summary>

[ProtoContract]
public class PayGiftResp {
	/// <summary>
	/// The ProtoMember numbers are the wire tags the other side matches on, so renumbering or
	/// reusing a tag breaks decoding; IsRequired makes protobuf-net write the field even when it
	/// holds its default value.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public bool timesup;
    [ProtoMember(2, IsRequired = true)]
    public int activityID;
	[ProtoMember(3, IsRequired = true)]
	public long startTime;
	[ProtoMember(4, IsRequired = true)]
	public long endTime;
	[ProtoMember(5, IsRequired = true)]
	public List<PayGift> payGifts = new List<PayGift>();
	/// <summary>
	/// Copies the scalar fields and then syncs payGifts so that the list ends with one PayGift per
	/// incoming gift, in the same order.
	/// </summary>
	public void CopyFrom(PayGiftResp sou){
		this.timesup = sou.timesup;
        this.activityID = sou.activityID;
		this.startTime = sou.startTime;
		this.endTime = sou.endTime;
        // When the sizes differ, the list is rebuilt: for example, 3 local gifts and 4 incoming
        // gives a cleared list refilled with 4 new PayGift objects.
        if (payGifts.Count != sou.payGifts.Count)
        {
            this.payGifts.Clear();
            for (int i = 0; i < sou.payGifts.Count; i++)
            {
                PayGift item = new PayGift();
                item.CopyFrom(sou.payGifts[i]);
                this.payGifts.Add(item);
            }
        }
        else
        {
			// When the sizes match, the existing PayGift objects are updated in place, so
			// references to them held elsewhere see the new values.
			for (int i = 0; i < sou.payGifts.Count; i++) {
				this.payGifts[i].CopyFrom(sou.payGifts[i]);
			}
        }
	}
}

[ProtoContract]
public class GetPayGiftReq{
    [ProtoMember(1, IsRequired = true)]
	public int activityID;
	[ProtoMember(2,IsRequired = true)]
    public int giftID;
}
/// <summary>
/// Reply to GetPayGiftReq, carrying the claimed gift together with the player, WuJiang and package
/// data changed by the claim.
/// </summary>
[ProtoContract]
public class GetPayGiftResp{
    [ProtoMember(1, IsRequired = true)]
	public bool success;
	[ProtoMember(2, IsRequired = true)]
    public PayGift gift;
	[ProtoMember(3, IsRequired = true)]
	public PlayerInfo playerInfo;
	[ProtoMember(4, IsRequired = true)]
	public List<WuJiangBase> infos = new List<WuJiangBase>();
	[ProtoMember(5, IsRequired = true)]
	public List<PackageItemInfo> packageItems = new List<PackageItemInfo>();
}
[ProtoContract]
public class PayGift{
	[ProtoMember(1,IsRequired = true)]
	public int id;
	[ProtoMember(2,IsRequired = true)]
	public int goldCount;
	[ProtoMember(3,IsRequired = true)]
	public int needCount;
	[ProtoMember(4,IsRequired = true)]
    public int ReceivedStatus;
	[ProtoMember(5, IsRequired = true)]
	public List<RewardItem> rewarItemList = new List<RewardItem>();

	/// <summary>
	/// Copies the scalars, but the reward list is taken by reference rather than copied, so
	/// afterwards both objects hold the same list and a change through either one shows in both.
	/// </summary>
	public void CopyFrom(PayGift gift){
		this.id = gift.id;
		this.goldCount = gift.goldCount;
		this.needCount = gift.needCount;
		this.ReceivedStatus = gift.ReceivedStatus;
		this.rewarItemList = gift.rewarItemList;
	}

}
[ProtoContract]
public class RewardItem{
	[ProtoMember(1,IsRequired = true)]
	public string itemName;
	[ProtoMember(2,IsRequired = true)]
	public int count;

	/// <summary>
	/// Both fields are plain assignments; itemName is shared, but strings cannot be modified, so
	/// sharing them is harmless.
	/// </summary>
	public void CopyFrom(RewardItem sou){
		this.itemName = sou.itemName;
		this.count = sou.count;
	}

}

/// <summary>
/// 充值活动文件
/// </summary>
[ProtoContract]
public class MonthCardResp
{
    [ProtoMember(1, IsRequired = true)]
    public string id;//月卡ID
    [ProtoMember(2, IsRequired = true)]
    public bool received;//奖励是否领取过
    [ProtoMember(3, IsRequired = true)]
    public int remainDays;//当前月卡活动剩余天数
    [ProtoMember(4, IsRequired = true)]
    public List<RewardItem> rewardItemList;
    /// <summary>
    /// Unlike PayGift, the rewards are deep-copied into fresh RewardItem objects, so this instance
    /// shares no reward objects with the source.
    /// </summary>
    public void CopyFrom(MonthCardResp sou)
    {
        this.id = sou.id;
        this.received = sou.received;
        this.remainDays = sou.remainDays;
        // rewardItemList has no initializer, so it must already be non-null here, from
        // deserialization or from the caller, or Clear throws.
        this.rewardItemList.Clear();
        for (int i = 0; i < sou.rewardItemList.Count; i++)
        {
            RewardItem rewardItem = new RewardItem();
            rewardItem.CopyFrom(sou.rewardItemList[i]);
            this.rewardItemList.Add(rewardItem);
        }
    }
}

[ProtoContract]
public class RewardMonthCardResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool status;
    [ProtoMember(2, IsRequired = true)]
    public MonthCardResp monthCard;
    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
    [ProtoMember(4, IsRequired = true)]
    public List<WuJiangBase> infos = new List<WuJiangBase>();
    [ProtoMember(5, IsRequired = true)]
    public List<PackageItemInfo> packageItems = new List<PackageItemInfo>();
}
/// <summary>
/// 首充礼包活动文件
/// </summary>

[ProtoContract]
public class FirstPayGiftResp
{
    [ProtoMember(1, IsRequired = true)]
    public int ReceivedStatus;//0 未领取 1 显示领取 2 已领取
    [ProtoMember(2, IsRequired = true)]
    public List<RewardItem> rewardItemList;
    /// <summary>
    /// Follows the same deep-copy pattern as MonthCardResp.CopyFrom, with the same non-null
    /// requirement on this.rewardItemList.
    /// </summary>
    public void CopyFrom(FirstPayGiftResp sou)
    {
        this.ReceivedStatus = sou.ReceivedStatus;
        this.rewardItemList.Clear();
        for (int i = 0; i < sou.rewardItemList.Count; i++)
        {
            RewardItem rewardItem = new RewardItem();
            rewardItem.CopyFrom(sou.rewardItemList[i]);
            this.rewardItemList.Add(rewardItem);
        }
    }
}

[ProtoContract]
public class RewardFirstPayGiftReq
{
    [ProtoMember(1, IsRequired = true)]
    public int val;//奖励id

}
[ProtoContract]
public class RewardFirstPayGiftResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool status;
    [ProtoMember(2, IsRequired = true)]
    public FirstPayGiftResp firstPayGift;
    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
    [ProtoMember(4, IsRequired = true)]
    public List<WuJiangBase> infos = new List<WuJiangBase>();
    [ProtoMember(5, IsRequired = true)]
    public List<PackageItemInfo> packageItems = new List<PackageItemInfo>();
}

/// <summary>
/// VIP特价礼包活动
/// </summary>
[ProtoContract]
public class VIPGiftResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool received;
    [ProtoMember(2, IsRequired = true)]
    public List<RewardItem> rewardItemList;
    /// <summary>
    /// received is always copied, but the reward list is replaced by reference only when the source
    /// has at least one item.
    /// </summary>
    public void CopyFrom(VIPGiftResp sou)
    {
        this.received = sou.received;
        // A null or empty incoming list leaves the previously held rewards in place instead of
        // wiping them.
        if (sou.rewardItemList != null)
        {
            if (sou.rewardItemList.Count > 0)
            {
                this.rewardItemList = sou.rewardItemList; 
            }
        }
    }
}
[ProtoContract]
public class RewardVIPGiftResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool status;
    [ProtoMember(2, IsRequired = true)]
    public VIPGiftResp vipGiftResp;
    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
    [ProtoMember(4, IsRequired = true)]
    public List<PackageItemInfo> packageItems = new List<PackageItemInfo>();
}
/// <summary>
/// 礼活活动
/// </summary>
[ProtoContract]
public class GiftCodeReq
{
    [ProtoMember(1, IsRequired = true)]
    public string code;
}
[ProtoContract]
public class GiftCodeResp
{
    [ProtoMember(1, IsRequired = true)]
    public int status;//0成功
                      //1通用请求错误
                      //2 code为空
                      //3 code长度错误
                      //4 code不匹配
                      //5 该code不能再领取
                      //6 礼包类型未知
    public enum EType
    {
        /// <summary>
        /// Only the success code 0 of status has a name; the other codes are known solely from the
        /// comment on status.
        /// </summary>
        Sucess = 0,
    }
    [ProtoMember(2, IsRequired = true)]
    public List<RewardItem> items = new List<RewardItem>();
    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
    [ProtoMember(4, IsRequired = true)]
    public List<WuJiangBase> infos = new List<WuJiangBase>();
    [ProtoMember(5, IsRequired = true)]
    public List<PackageItemInfo> packageItems = new List<PackageItemInfo>();
}
/// <summary>
/// 成长基金
/// </summary>
[ProtoContract]
public class GrowthFundLevelItem
{
    [ProtoMember(1, IsRequired = true)]
    public int status;//0 未达成 1 已达成 2 已领取
    [ProtoMember(2, IsRequired = true)]
    public int level;
    [ProtoMember(3, IsRequired = true)]
    public int gold;//领取的金额

    public enum EType
    {
        Wrong = 0,
        Right = 1,
        Received = 2,
    }
    /// <summary>
    /// Equals 1 (Right), the status value in which a level has been reached but its gold has not
    /// yet been claimed.
    /// </summary>
    public const int CAN_RECEIVE = (int)EType.Right;

    public void CopyFrom(GrowthFundLevelItem sou)
    {
        this.status = sou.status;
        this.level = sou.level;
        this.gold = sou.gold;
    }
}
[ProtoContract]
public class GrowthFundResp
{
    [ProtoMember(1, IsRequired = true)]
    public string id;
    [ProtoMember(2, IsRequired = true)]
    public bool isBought;
    [ProtoMember(3, IsRequired = true)]
    public List<GrowthFundLevelItem> levelItems = new List<GrowthFundLevelItem>();
    public void CopyFrom(GrowthFundResp sou)
    {
        this.id = sou.id;
        this.isBought = sou.isBought;
        // If both objects share one list, Clear would also empty the source before AddRange ran,
        // so that case takes the element-wise path instead. Otherwise AddRange shares the source's
        // item objects rather than copying them.
        if (this.levelItems != sou.levelItems)
        {
            this.levelItems.Clear();
            this.levelItems.AddRange(sou.levelItems);
        }
        else
        {
            // On this path the list and each item it holds are the same objects on both sides, so
            // every CopyFrom writes an item's values back onto that same item.
            for (int i = 0; i < sou.levelItems.Count; i++)
            {
                levelItems[i].CopyFrom(sou.levelItems[i]);
            }
        }

    }
}

[ProtoContract]
public class RewardGrowthFundReq
{
    [ProtoMember(1, IsRequired = true)]
    public string id;
    [ProtoMember(2, IsRequired = true)]
    public int level;

}

[ProtoContract]
public class RewardGrowthFundResp
{
    /// <summary>
    /// Unlike the other reward replies, this one carries no WuJiang or package lists, only player
    /// info and the refreshed fund state.
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public bool success;
    [ProtoMember(2, IsRequired = true)]
    public GrowthFundResp resp;
    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
}
