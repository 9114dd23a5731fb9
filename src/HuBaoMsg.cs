/*
 * Defines the protobuf-net messages for the escort and rob feature: the slot list with formation
 * and rob power, the escort types on offer, searching for a target, starting an escort, collecting
 * a slot's reward, the rob battle and its result, and the rob history. IsRequired makes
 * protobuf-net write a field even when it holds its default value, and the field numbers must
 * match the server's. Constructors create the lists, so a reply with no entries still has an empty
 * list.
 */
using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// 护宝位 (status 0 空, 1 护送中, 2 完成; leaveTime 毫秒)
/// </summary>
[ProtoContract]
public class HuBaoItem
{
	[ProtoMember(1, IsRequired = true)]
	public int pos;
	[ProtoMember(2, IsRequired = true)]
	public int status;
	[ProtoMember(3, IsRequired = true)]
	public long leaveTime;
	[ProtoMember(4, IsRequired = true)]
	public int type;
	[ProtoMember(5, IsRequired = true)]
	public int grade;
	[ProtoMember(6, IsRequired = true)]
	public int val;
	[ProtoMember(7, IsRequired = true)]
	public int vipLevel;
	[ProtoMember(8, IsRequired = true)]
	public bool IsLocked;
	[ProtoMember(9, IsRequired = true)]
	public Formation formation;

	/// <summary>
	/// Fields are copied one by one, but formation is a reference, so both items then share one
	/// Formation object.
	/// </summary>
	public void CopyFrom(HuBaoItem item)
	{
		pos = item.pos;
		status = item.status;
		leaveTime = item.leaveTime;
		type = item.type;
		grade = item.grade;
		val = item.val;
		vipLevel = item.vipLevel;
		IsLocked = item.IsLocked;
		formation = item.formation;
	}
}

[ProtoContract]
public class HuBaoResp
{
	[ProtoMember(1, IsRequired = true)]
	public List<HuBaoItem> items;
	[ProtoMember(2, IsRequired = true)]
	public Formation formation;
	[ProtoMember(3, IsRequired = true)]
	public int robPower;
	[ProtoMember(4, IsRequired = true)]
	public int maxRobPower;
	[ProtoMember(5, IsRequired = true)]
	public int searchMoney;

	public HuBaoResp()
	{
		items = new List<HuBaoItem>();
	}

	/// <summary>
	/// items is taken by reference, not copied, so later changes to either list show in both
	/// objects.
	/// </summary>
	public void CopyFrom(HuBaoResp val)
	{
		items = val.items;
		formation = val.formation;
		robPower = val.robPower;
		maxRobPower = val.maxRobPower;
		searchMoney = val.searchMoney;
	}
}

/// <summary>
/// 护送类型
/// </summary>
[ProtoContract]
public class HuSongItem
{
	[ProtoMember(1, IsRequired = true)]
	public int type;
	[ProtoMember(2, IsRequired = true)]
	public int grade;
	[ProtoMember(3, IsRequired = true)]
	public int hour;
}

[ProtoContract]
public class InitHuBaoResp
{
	/// <summary>
	/// Wraps the current slots together with the escort choices the player can pick.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public HuBaoResp resp;
	[ProtoMember(2, IsRequired = true)]
	public List<HuSongItem> items;

	public InitHuBaoResp()
	{
		items = new List<HuSongItem>();
	}
}

[ProtoContract]
public class HuBaoReq
{
	[ProtoMember(1, IsRequired = true)]
	public string playerId;
}

[ProtoContract]
public class HuBaoSearchReq
{
	[ProtoMember(1, IsRequired = true)]
	public string playerId;
}

[ProtoContract]
public class HuBaoSearchResp
{
	/// <summary>
	/// searchMoney comes back whether or not the search succeeded, and playerInfo carries the
	/// searcher's updated state.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public bool success;
	[ProtoMember(2, IsRequired = true)]
	public int searchMoney;
	[ProtoMember(3, IsRequired = true)]
	public PlayerInfo playerInfo;
	// 搜到的玩家和他护送的宝物
	[ProtoMember(4, IsRequired = true)]
	public PlayerBaseInfo oppInfo;
	[ProtoMember(5, IsRequired = true)]
	public HuBaoItem item;
}

[ProtoContract]
public class StartHuSongReq
{
	/// <summary>
	/// Four WuJiang names for the escort team, with the slot in pos and the type and grade chosen
	/// from HuSongItem.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public string wuJiang1;
	[ProtoMember(2, IsRequired = true)]
	public string wuJiang2;
	[ProtoMember(3, IsRequired = true)]
	public string wuJiang3;
	[ProtoMember(4, IsRequired = true)]
	public string wuJiang4;
	[ProtoMember(5, IsRequired = true)]
	public int pos;
	[ProtoMember(6, IsRequired = true)]
	public int type;
	[ProtoMember(7, IsRequired = true)]
	public int grade;
}

[ProtoContract]
public class EndHuSongResp
{
	[ProtoMember(1, IsRequired = true)]
	public bool success;
	[ProtoMember(2, IsRequired = true)]
	public HuBaoItem item;
}

[ProtoContract]
public class HuBaoRewardReq
{
	/// <summary>
	/// Selects the slot to collect; the reply gives that slot's updated item, the player state and
	/// the rewards.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public int pos;
}

[ProtoContract]
public class HuBaoRewardResp
{
	[ProtoMember(1, IsRequired = true)]
	public HuBaoItem item;
	[ProtoMember(2, IsRequired = true)]
	public PlayerInfo playerInfo;
	[ProtoMember(3, IsRequired = true)]
	public PackageItemInfo packageItem;
	[ProtoMember(4, IsRequired = true)]
	public int rewardGold;
	[ProtoMember(5, IsRequired = true)]
	public int rewardVal;
}

[ProtoContract]
public class HuBaoBattleReq
{
	[ProtoMember(1, IsRequired = true)]
	public string playerId;
}

[ProtoContract]
public class HuBaoBattleEndReq
{
	/// <summary>
	/// The client reports the outcome of a rob against this player; the reply repeats isWin
	/// together with the refreshed slot state and the gains.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public string playerId;
	[ProtoMember(2, IsRequired = true)]
	public bool isWin;
}

[ProtoContract]
public class HuBaoBattleEndResp
{
	[ProtoMember(1, IsRequired = true)]
	public bool isWin;
	[ProtoMember(2, IsRequired = true)]
	public HuBaoResp resp;
	[ProtoMember(3, IsRequired = true)]
	public PlayerInfo playerInfo;
	[ProtoMember(4, IsRequired = true)]
	public int type;
	[ProtoMember(5, IsRequired = true)]
	public int val;
	[ProtoMember(6, IsRequired = true)]
	public int gold;
}

[ProtoContract]
public class RobRecordReq
{
	/// <summary>
	/// Asks for this many records; RobRecordResp returns them as a list.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public int count;
}

/// <summary>
/// 抢夺记录
/// </summary>
[ProtoContract]
public class RobRecord
{
	[ProtoMember(1, IsRequired = true)]
	public bool isWin;
	[ProtoMember(2, IsRequired = true)]
	public string nickName;
	[ProtoMember(3, IsRequired = true)]
	public int level;
	[ProtoMember(4, IsRequired = true)]
	public int gold;
	[ProtoMember(5, IsRequired = true)]
	public int val;
	[ProtoMember(6, IsRequired = true)]
	public int type;
	[ProtoMember(7, IsRequired = true)]
	public int grade;
	/// <summary>
	/// The record's time is a string, unlike leaveTime on HuBaoItem.
	/// </summary>
	[ProtoMember(8, IsRequired = true)]
	public string time;
}

[ProtoContract]
public class RobRecordResp
{
	[ProtoMember(1, IsRequired = true)]
	public List<RobRecord> robRecords;

	public RobRecordResp()
	{
		robRecords = new List<RobRecord>();
	}
}
