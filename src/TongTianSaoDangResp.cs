/*
 * TongTianSaoDang reply: a success flag, updated TongTian info and player info, plus fight soul
 * items and reward drops. The constructor creates both lists empty, and on success the UI manager
 * shows rewardItems in its reward list.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class TongTianSaoDangResp
{
	[ProtoMember(1, IsRequired=true, DataFormat = DataFormat.Default)]
	public bool success;
	[ProtoMember(2, IsRequired=true, DataFormat = DataFormat.Default)]
	public TongTianInfo info;
	[ProtoMember(3, IsRequired=true, DataFormat = DataFormat.Default)]
	public PlayerInfo playerInfo;
	[ProtoMember(4, IsRequired=true, DataFormat = DataFormat.Default)]
	public List<FightSoulItem> fightSoulItems;
	[ProtoMember(5, IsRequired=true, DataFormat = DataFormat.Default)]
	public List<BattleDropItem> rewardItems;

	public TongTianSaoDangResp ()
	{
		fightSoulItems = new List<FightSoulItem> ();
		rewardItems = new List<BattleDropItem> ();
	}
}
