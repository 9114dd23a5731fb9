/*
 * Protobuf reply to a reward claim: a success flag, a level-up flag, updated PlayerInfo, and the
 * WuJiangBase and package items gained. The constructor starts both lists empty, so they are never
 * null on a new instance.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class DailyTaskResp
{
	//领取任务奖励是否成功
	[ProtoMember(1, IsRequired = true)]
	public bool success;	
	//玩家是否升级
	[ProtoMember(2, IsRequired = true)]
	public bool levelup;
	//玩家信息
	[ProtoMember(3, IsRequired = true)]
	public PlayerInfo playerInfo;
	//无将信息
	[ProtoMember(4, IsRequired = true)]
	public List<WuJiangBase> infos;
	//背包掉落
	[ProtoMember(5, IsRequired = true)]
	public List<PackageItemInfo> packageItems;
	
	public DailyTaskResp()
	{
		this.infos = new List<WuJiangBase>();
		this.packageItems = new List<PackageItemInfo>();
	}
}
