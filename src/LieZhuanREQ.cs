/*
 * Protobuf-net contracts. LieZhuanReq carries a wuJiangName, and LieZhuanXiaoGuan holds one
 * entry's unlock state, counts, costs, rewards and drop list, with a field-by-field copy and a
 * bounds-checked drop lookup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ProtoBuf;
using ICSharpCode.SharpZipLib.GZip;

[ProtoContract]
public class LieZhuanReq
{
	/// <summary>
	/// IsRequired makes protobuf-net write the field even when it holds its default value.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public string   wuJiangName;
}

/// <summary>
/// The ProtoMember numbers 1 to 14 are the wire tags. Data already serialized depends on each
/// number staying with its field.
/// </summary>
[ProtoContract]
public class LieZhuanXiaoGuan{
	[ProtoMember(1, IsRequired=true)]
	public string	wuJiang;
	[ProtoMember(2, IsRequired=true)]
	public int		xiaoguanId;
	[ProtoMember(3, IsRequired=true)]
	public bool		isPassed;
	[ProtoMember(4, IsRequired=true)]
	public int		leaveCount;
	[ProtoMember(5, IsRequired=true)]
	public int		totalCount;
	[ProtoMember(6, IsRequired=true)]
	public int		unlockLevel;
	[ProtoMember(7, IsRequired=true)]
	public int 		power;
	[ProtoMember(8, IsRequired=true)]
	public int 		silver;
	[ProtoMember(9, IsRequired=true)]
	public int 		exp;
	[ProtoMember(10, IsRequired=true)]
	public List<string>	dropItems;
	[ProtoMember(11, IsRequired=true)]
	public int 		buyMoney;
	[ProtoMember(12, IsRequired=true)]
	public int		buyCount;
	[ProtoMember(13, IsRequired=true)]
	public int 		star;
	[ProtoMember(14, IsRequired=true)]
	public int 	fight;

	/// <summary>
	/// The list is created here so that CopyFrom's Clear and GetDropItem's Count never see null on
	/// a new object.
	/// </summary>
	public LieZhuanXiaoGuan()
	{
		dropItems = new List<string>();
	}

	/// <summary>
	/// Copies every field. dropItems is cleared and refilled, so this object keeps its own list.
	/// </summary>
	public void CopyFrom(LieZhuanXiaoGuan sou)
	{
		wuJiang = sou.wuJiang;
		xiaoguanId = sou.xiaoguanId;
		isPassed = sou.isPassed;
		leaveCount = sou.leaveCount;
		totalCount = sou.totalCount;
		unlockLevel = sou.unlockLevel;
		power = sou.power;
		silver = sou.silver;
		exp = sou.exp;
		dropItems.Clear();
		dropItems.AddRange(sou.dropItems);
		buyMoney = sou.buyMoney;
		buyCount = sou.buyCount;
		star = sou.star;
		fight = sou.fight;
	}

	/// <summary>
	/// Returns string.Empty for an index at or past the end, such as index 3 with three items. A
	/// negative index passes the check, and the list indexer then throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public string GetDropItem(int index)
	{
		if (index < dropItems.Count) {
			return dropItems[index];		
		}
		return string.Empty; 
	}
}
