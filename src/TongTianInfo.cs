/*
 * Protobuf contract for the player's TongTian progress: daily and total counts, current floor, run
 * flags, formation and per-wuJiang dead flags. CopyFrom refreshes it in place. The Can* properties
 * combine the flags with the remaining daily count to decide which actions the UI enables.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class TongTianInfo
{
	[ProtoMember(1, IsRequired=true, DataFormat = DataFormat.Default)]
	public int todayCount;
	[ProtoMember(2, IsRequired=true, DataFormat = DataFormat.Default)]
	public int totalCount;
	[ProtoMember(3, IsRequired=true, DataFormat = DataFormat.Default)]
	public int currentFloor;
	[ProtoMember(4, IsRequired=true, DataFormat = DataFormat.Default)]
	public int minWuJiangLevel;
	[ProtoMember(5, IsRequired=true, DataFormat = DataFormat.Default)]
	public bool isStarted;
	[ProtoMember(6, IsRequired=true, DataFormat = DataFormat.Default)]
	public bool isGameOver;
	[ProtoMember(7, IsRequired=true, DataFormat = DataFormat.Default)]
	public bool passed;
	[ProtoMember(8, IsRequired=true, DataFormat = DataFormat.Default)]
	public Formation formation;
	[ProtoMember(9, IsRequired=true, DataFormat = DataFormat.Default)]
	public List<TongTianWuJiangItem> wuJiangs;
	
	public TongTianInfo ()
	{
		formation = new Formation();
		wuJiangs = new List<TongTianWuJiangItem> ();
	}

	public void CopyFrom (TongTianInfo sou)
	{
		todayCount = sou.todayCount;
		totalCount = sou.totalCount;
		currentFloor = sou.currentFloor;
		minWuJiangLevel = sou.minWuJiangLevel;
		isStarted = sou.isStarted;
		isGameOver = sou.isGameOver;
		passed = sou.passed;

		formation.CopyFrom (sou.formation);
		
		wuJiangs.Clear ();
		for (int i = 0; i < sou.wuJiangs.Count; i++) {
			TongTianWuJiangItem wuJiang = new TongTianWuJiangItem ();
			wuJiang.CopyFrom (sou.wuJiangs [i]);
			wuJiangs.Add (wuJiang);
		}
	}

	/// <summary>
	/// Linear search by name where the first match wins; a name missing from the list counts as not
	/// dead.
	/// </summary>
	public bool isDead (string wuJiangName)
	{
		for (int i = 0; i < wuJiangs.Count; i++) {
			if (wuJiangs[i].name == wuJiangName)
				return wuJiangs[i].isDead;
		}
		
		return false;
	}

	/// <summary>
	/// Remaining tries today: the current VIP level's tongTianCount minus todayCount, so 3 allowed
	/// and 1 used gives 2. It reads the HttpWrapper singleton on every access.
	/// </summary>
	private int LeaveCount {
		get {
			VIPLevelInfo vi = SingletonBehaviour<HttpWrapper>.instance.SysInfo.CurrentVIPLevelInfo;
			return vi.tongTianCount - todayCount;
		}
	}

	/// <summary>
	/// True while tries remain, or during a started run that is not over, even with zero tries
	/// left.
	/// </summary>
	public bool CanFight {
		get {
			return (LeaveCount > 0) || (isStarted && !isGameOver);
		}
	}

	/// <summary>
	/// Needs tries left, a passed flag and no run in progress.
	/// </summary>
	public bool CanSaoDang {
		get {
			return (LeaveCount > 0) && passed && !isStarted;
		}
	}

	public bool CanRestart {
		get {
			return (LeaveCount > 0) && isStarted;
		}
	}
}
