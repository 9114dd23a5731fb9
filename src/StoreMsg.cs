/*
 * Protobuf contracts for the shop. StoreReq asks for one shop by typeId, and StoreResp answers
 * with that shop's StoreItem list and refreshMoney. StoreRefreshItem gives a shop's auto-refresh
 * time. The refresh and buy replies pair a success flag with a PlayerInfo and further records. The
 * StoreItem records are what the shop list slots bind.
 */
using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// 商店请求
/// </summary>
[ProtoContract]
public class StoreReq
{
	/// <summary>
	/// The ProtoMember numbers are the wire tags, and each class numbers its own fields from 1.
	/// IsRequired makes protobuf-net write a field even when it holds its default value.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public string typeId;
}

/// <summary>
/// 商店中的一件商品
/// </summary>
[ProtoContract]
public class StoreItem
{
	[ProtoMember(1, IsRequired = true)]
	public int id;
	[ProtoMember(2, IsRequired = true)]
	public string typeId;
	[ProtoMember(3, IsRequired = true)]
	public string itemId;
	[ProtoMember(4, IsRequired = true)]
	public int count;
	[ProtoMember(5, IsRequired = true)]
	public int price;
	[ProtoMember(6, IsRequired = true)]
	public bool isBought;

	/// <summary>
	/// Copies all six fields one by one into this existing record.
	/// </summary>
	public void CopyFrom(StoreItem val)
	{
		id = val.id;
		typeId = val.typeId;
		itemId = val.itemId;
		count = val.count;
		price = val.price;
		isBought = val.isBought;
	}
}

/// <summary>
/// 一个商店的商品列表
/// </summary>
[ProtoContract]
public class StoreResp
{
	[ProtoMember(1, IsRequired = true)]
	public string typeId;
	[ProtoMember(2, IsRequired = true)]
	public List<StoreItem> items;
	[ProtoMember(3, IsRequired = true)]
	public int refreshMoney;

	/// <summary>
	/// The list starts empty, so a freshly built response never has a null items field.
	/// </summary>
	public StoreResp()
	{
		items = new List<StoreItem>();
	}

	/// <summary>
	/// Unlike StoreItem.CopyFrom, items takes val's list object itself, so both responses share one
	/// list and see each other's changes.
	/// </summary>
	public void CopyFrom(StoreResp val)
	{
		typeId = val.typeId;
		items = val.items;
		refreshMoney = val.refreshMoney;
	}
}

/// <summary>
/// 商店自动刷新时间 (time 毫秒)
/// </summary>
[ProtoContract]
public class StoreRefreshItem
{
	[ProtoMember(1, IsRequired = true)]
	public string typeId;
	[ProtoMember(2, IsRequired = true)]
	public long time;
	[ProtoMember(3, IsRequired = true)]
	public string timeStr;
}

[ProtoContract]
public class StoreRefreshReq
{
}

[ProtoContract]
public class StoreRefreshResp
{
	[ProtoMember(1, IsRequired = true)]
	public bool success;
	[ProtoMember(2, IsRequired = true)]
	public StoreResp storeResp;
	[ProtoMember(3, IsRequired = true)]
	public PlayerInfo playerInfo;
}

/// <summary>
/// 购买商品
/// </summary>
[ProtoContract]
public class StoreBuyItemReq
{
	[ProtoMember(1, IsRequired = true)]
	public int id;
	[ProtoMember(2, IsRequired = true)]
	public string typeId;

	public StoreBuyItemReq() { }

	/// <summary>
	/// Only the shop's typeId is taken from the refresh entry.
	/// </summary>
	public StoreBuyItemReq(StoreRefreshItem item)
	{
		typeId = item.typeId;
	}
}

[ProtoContract]
public class StoreBuyItemResp
{
	[ProtoMember(1, IsRequired = true)]
	public bool success;
	[ProtoMember(2, IsRequired = true)]
	public PlayerInfo playerInfo;
	[ProtoMember(3, IsRequired = true)]
	public PackageItemInfo item;
	[ProtoMember(4, IsRequired = true)]
	public WuJiangBase info;
	[ProtoMember(5, IsRequired = true)]
	public StoreItem storeItem;
	[ProtoMember(6, IsRequired = true)]
	public FightSoulItem fightSoulItem;
}
