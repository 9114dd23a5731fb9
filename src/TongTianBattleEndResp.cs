/*
 * Protobuf contracts for ending a TongTian battle. The client reports which of its heroes and
 * enemies died. The server answers with win, game-over and reward data, wrapped together with the
 * refreshed player, TongTian, floor and fight-soul data.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class TongTianResultWuJiang
{
	[ProtoMember(1, IsRequired = true)]
	public string 						name;
	[ProtoMember(2, IsRequired = true)]
	public bool							isDead;
}

[ProtoContract]
public class TongTianBattleEndReq
{
	[ProtoMember(1, IsRequired = true)]
	public bool							isWin;
	[ProtoMember(2, IsRequired = true)]
	public List<TongTianResultWuJiang>  wuJiangs;
	[ProtoMember(3, IsRequired = true)]
	public List<TongTianResultWuJiang>  enemies;

	/// <summary>
	/// The lists are created up front, so an empty or absent repeated field leaves an empty list
	/// rather than null.
	/// </summary>
	public TongTianBattleEndReq()
	{
		wuJiangs = new List<TongTianResultWuJiang>();
		enemies = new List<TongTianResultWuJiang>();
	}
}

[ProtoContract]
public class TongTianBattleEndResp
{
	[ProtoMember(1, IsRequired = true)]
	public bool 				isWin;
	[ProtoMember(2, IsRequired = true)]
	public bool					isGameOver;
	[ProtoMember(3, IsRequired = true)]
	public List<BattleDropItem> rewardItems;
	
	public TongTianBattleEndResp()
	{
		rewardItems = new List<BattleDropItem>();
	}
}

[ProtoContract]
public class TongTianBattleEndRespEx
{
	[ProtoMember(1, IsRequired = true)]
	public TongTianBattleEndResp		resp;
	[ProtoMember(2, IsRequired = true)]
	public PlayerInfo 					playerInfo;
	[ProtoMember(3, IsRequired = true)]
	public TongTianInfo					info;
	[ProtoMember(4, IsRequired = true)]
	public List<TongTianFloorItem>		floors;
	[ProtoMember(5, IsRequired = true)]
	public List<FightSoulItem>          fightSoulItems;

	/// <summary>
	/// Only the two lists are pre-created; resp, playerInfo and info stay null until they are
	/// filled.
	/// </summary>
	public TongTianBattleEndRespEx()
	{
		fightSoulItems = new List<FightSoulItem>();
		floors = new List<TongTianFloorItem>();
	}
}
