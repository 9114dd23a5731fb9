/*
 * Protobuf messages for the bag: item records, a list of them, and wrappers that send items or a
 * soul item and return the result of using or selling one. Constructors with list fields start
 * them empty. CopyFrom overwrites all four fields of an item in place, and the response bundles
 * the updated player, items and generals.
 */
using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// 物品类型 (PackageItemInfo.itemType)
/// </summary>
public static class ItemType
{
	// 武将碎片
	public const int ITEM_SOUL = 1;
}

/// <summary>
/// 背包物品
/// </summary>
[ProtoContract]
public class PackageItemInfo
{
	/// <summary>
	/// The ProtoMember numbers are the wire tags, so the other side must use the same numbers for
	/// each field.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public string itemId;
	[ProtoMember(2, IsRequired = true)]
	public int count;
	[ProtoMember(3, IsRequired = true)]
	public int itemType;
	[ProtoMember(4, IsRequired = true)]
	public int price;

	/// <summary>
	/// The string field is shared by reference, which does no harm since strings are immutable.
	/// </summary>
	public void CopyFrom(PackageItemInfo val)
	{
		itemId = val.itemId;
		count = val.count;
		itemType = val.itemType;
		price = val.price;
	}
}

/// <summary>
/// 要加入背包的一项
/// </summary>
public class PackagePlayerItem : PackageItemInfo
{
}

/// <summary>
/// 背包物品列表
/// </summary>
[ProtoContract]
public class PackagePlayerItems
{
	[ProtoMember(1, IsRequired = true)]
	public List<PackageItemInfo> items;

	public PackagePlayerItems()
	{
		items = new List<PackageItemInfo>();
	}
}

[ProtoContract]
public class PackageReq
{
	[ProtoMember(1, IsRequired = true)]
	public PackagePlayerItems items;

	/// <summary>
	/// protobuf-net builds messages through the parameterless constructor when it deserializes.
	/// </summary>
	public PackageReq() { }

	public PackageReq(PackagePlayerItems items)
	{
		this.items = items;
	}
}

[ProtoContract]
public class PackageSoulItem
{
	[ProtoMember(1, IsRequired = true)]
	public string itemId;
}

[ProtoContract]
public class PackageSoulReq
{
	[ProtoMember(1, IsRequired = true)]
	public PackageSoulItem item;

	public PackageSoulReq() { }

	public PackageSoulReq(PackageSoulItem item)
	{
		this.item = item;
	}
}

/// <summary>
/// 使用/出售物品的结果
/// </summary>
[ProtoContract]
public class PackageResp
{
	[ProtoMember(1, IsRequired = true)]
	public bool success;
	[ProtoMember(2, IsRequired = true)]
	public PlayerInfo playerInfo;
	[ProtoMember(3, IsRequired = true)]
	public List<PackageItemInfo> items;
	[ProtoMember(4, IsRequired = true)]
	public List<WuJiangBase> infos;

	public PackageResp()
	{
		items = new List<PackageItemInfo>();
		infos = new List<WuJiangBase>();
	}
}
