/*
 * Protobuf contracts for rankings: a request for one ranking type with a row count, the ranked
 * players with their formations and heroes, and the unclaimed rank rewards with the player's own
 * rank. The init request and response have no fields.
 */
using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// 排名奖励记录
/// </summary>
[ProtoContract]
public class RewardRecord
{
	[ProtoMember(1, IsRequired = true)]
	public int rank;
	[ProtoMember(2, IsRequired = true)]
	public List<RewardItem> rewardItems;

	/// <summary>
	/// Each reward record pairs one rank with the items given for it; the list starts empty so
	/// reading code needs no null check.
	/// </summary>
	public RewardRecord()
	{
		rewardItems = new List<RewardItem>();
	}
}

/// <summary>
/// 未领取的排名奖励
/// </summary>
[ProtoContract]
public class RankRewardListResp
{
	/// <summary>
	/// One record per unclaimed rank; myRank travels beside them rather than inside a record.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public List<RewardRecord> records;
	[ProtoMember(2, IsRequired = true)]
	public int myRank;

	public RankRewardListResp()
	{
		records = new List<RewardRecord>();
	}
}

[ProtoContract]
public class RankReq
{
	[ProtoMember(1, IsRequired = true)]
	public int rankType;
	[ProtoMember(2, IsRequired = true)]
	public int count;
}

/// <summary>
/// 排行榜中的玩家
/// </summary>
[ProtoContract]
public class RankPlayerInfo
{
	[ProtoMember(1, IsRequired = true)]
	public string nickName;
	[ProtoMember(2, IsRequired = true)]
	public List<Formation> formations;
	[ProtoMember(3, IsRequired = true)]
	public List<WuJiangBase> wuJiangs;
	[ProtoMember(4, IsRequired = true)]
	public int rank;

	/// <summary>
	/// Both lists start empty, so a player sent without formations or heroes still gives empty
	/// lists.
	/// </summary>
	public RankPlayerInfo()
	{
		formations = new List<Formation>();
		wuJiangs = new List<WuJiangBase>();
	}
}

[ProtoContract]
public class RankInfos
{
	[ProtoMember(1, IsRequired = true)]
	public List<RankPlayerInfo> infos;

	public RankInfos()
	{
		// Rows are kept in the order received; rank is carried per row, not derived from the
		// position.
		infos = new List<RankPlayerInfo>();
	}
}

[ProtoContract]
public class RankInitReq
{
}

[ProtoContract]
public class RankInitResp
{
}
