using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Result screen of an AlwaysAttack fight: reports the heroes' and enemies' blood loss to the
/// server, then shows the server's verdict, the silver and the drops.
/// </summary>
public class alwaysattackbattleendUIManager : BattleEndManager
{
	public BattleEndItemList itemList;
	public UILabel silverAdd;

	protected override void InitOther()
	{
		base.InitOther();
		var labels = GetComponent<UILabelContainer>().labels;
		var pars = GetComponent<GameObjectContainer>().pars;
		// pars[0] and pars[1] are left to the base class.
		itemList = pars[2].AddComponent<BattleEndItemList>();
		silverAdd = labels[0];
	}

	/// <summary>
	/// A hero is dead when no blood loss was reported for it (the battle reports the survivors of
	/// a win only). Empty slots are skipped.
	/// </summary>
	void AddWuJiang(string wuJiangName, List<PlayerInfoOnBattleEnd> playerInfo, AlwaysAttackBattleEndReq req)
	{
		if (string.IsNullOrEmpty(wuJiangName))
		{
			return;
		}
		AlwaysAttackWuJiang wuJiang = new AlwaysAttackWuJiang();
		wuJiang.name = wuJiangName;
		PlayerInfoOnBattleEnd active = playerInfo.Find(p => p.name == wuJiangName);
		wuJiang.isDead = active == null;
		wuJiang.bloodLoss = active == null ? 0 : active.bloodLoss;
		req.wuJiangs.Add(wuJiang);
	}

	void LoadValue(AlwaysAttackBattleEndResp resp, List<string> wuJiangNames, Action onFinished)
	{
		battleEndRespInfo = GetBattleEndResp(resp.isWin, wuJiangNames);
		LoadBattleEndValue(battleEndRespInfo, onFinished);

		if (resp.isWin)
		{
			itemList.UpdateList(resp.rewardItems);
			itemList.Reposition();
			silverAdd.text = "x" + resp.silver;
		}
	}

	/// <summary>
	/// info.info is the AlwaysAttackBattleReq that started the fight; the screen fills once the
	/// server answers.
	/// </summary>
	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		info = (BattleEndInfo)pars[0];
		AlwaysAttackBattleReq start = (AlwaysAttackBattleReq)info.info;
		List<string> wuJiangNames = new List<string> { start.wuJiang0, start.wuJiang1, start.wuJiang2, start.wuJiang3 };

		AlwaysAttackBattleEndReq req = new AlwaysAttackBattleEndReq();
		req.isWin = info.isWin;
		foreach (string wuJiangName in wuJiangNames)
		{
			AddWuJiang(wuJiangName, info.playerInfo, req);
		}
		if (info.enemyInfo != null)
		{
			req.enemies.AddRange(info.enemyInfo);
		}
		req.nowEnemyFlockId = info.nowEnemyFlockId;

		SingletonBehaviour<HttpWrapper>.instance.AlwaysAttackBattleEnd(req, resp =>
		{
			LoadValue(resp, wuJiangNames, onFinished);
		}, null);
	}
}
