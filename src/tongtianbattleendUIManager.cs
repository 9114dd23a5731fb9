/*
 * Runs the TongTian battle-end screen. DoInitShow builds an end request listing which of the
 * player's heroes and the floor's guards survived, sends it, then draws the result and up to three
 * fight-soul drops from the reply. The fight button opens the TongTian detail window with
 * DoFormationFight as its callback. That callback passes through the loading screen into a new
 * battle, which tags the analytics mission with the current floor.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class tongtianbattleendUIManager : BattleEndManager {

	public List<TongTianBattleendDropItemProp> drops;
	
	protected override void InitOther ()
	{
		base.InitOther ();
		
		var pars    = GetComponent<GameObjectContainer>().pars;
		
		// Three drop slots come from objects 2 to 4, after the base class has set up its own
		// widgets.
		drops = new List<TongTianBattleendDropItemProp>()
		{
			pars[2].AddComponent<TongTianBattleendDropItemProp>(),
			pars[3].AddComponent<TongTianBattleendDropItemProp>(),
			pars[4].AddComponent<TongTianBattleendDropItemProp>(),
		};
	}
	
	protected override Vector3 FromPos {
		get {
			return new Vector3(50,60,0);
		}
	}
	
	/// <summary>
	/// A hero counts as alive only when its exact name is in the survivor list, and an empty name
	/// adds no entry. With survivors [a], hero a gets isDead false and hero b gets true.
	/// </summary>
	void AddResultWuJiang(string wuJiangName, List<string> activeWuJiangs,List<TongTianResultWuJiang> wuJiangs)
	{
		if(String.IsNullOrEmpty(wuJiangName))
		{
			return;
		}
		else
		{
			TongTianResultWuJiang result = new TongTianResultWuJiang();
			result.name = wuJiangName;
			string active = null;
			for(int j = 0; j < activeWuJiangs.Count; j++)
			{
				if(activeWuJiangs[j].Equals(wuJiangName))
				{
					active = activeWuJiangs[j];
					break;
				}	
			}
			if(active == null)
			{
				result.isDead = true;
			}
			else
			{
				result.isDead = false;
			}
			wuJiangs.Add(result);
		}
	} 
	
	void GetWuJiangInfos(BattleEndInfo info, List<TongTianResultWuJiang> wuJiangs)
	{
		TongTianBattleReq req = (TongTianBattleReq)info.info;
		List<PlayerInfoOnBattleEnd> playerInfo = info.playerInfo;
		List<string> activeWuJiangs = playerInfo.ConvertAll(enemy => enemy.name);
		AddResultWuJiang(req.wuJiang0, activeWuJiangs, wuJiangs);
		AddResultWuJiang(req.wuJiang1, activeWuJiangs, wuJiangs);
		AddResultWuJiang(req.wuJiang2, activeWuJiangs, wuJiangs);
		AddResultWuJiang(req.wuJiang3, activeWuJiangs, wuJiangs);
		
	}
	
	void GetEnemies(BattleEndInfo info, List<TongTianResultWuJiang> enemies)
	{
		// Enemies come from the current floor's guards, read while the request is built and before
		// the end request is sent.
		TongTianInfo tongTianInfo = SingletonBehaviour<HttpWrapper>.instance.GetTongTianInfo();
		TongTianFloorItem floor = SingletonBehaviour<HttpWrapper>.instance.GetTongTianFloorItem(tongTianInfo.currentFloor);
		List<EnemyInfoOnBattleEnd> enemyInfo = info.enemyInfo;
		List<string> activeEnemies = enemyInfo.ConvertAll(enemy => enemy.name);
		for(int i = 0; i < floor.wuJiangs.Count; i++)
			AddResultWuJiang(floor.wuJiangs[i].wuJiangName, activeEnemies, enemies);

	}
	
	void LoadValue(TongTianBattleEndRespEx battleResp, Action onFinished)
	{
		this.battleEndRespInfo = GetBattleEndResp(battleResp.resp.isWin, battleResp.info.formation.wuJiangs.ConvertAll(f => f.wuJiang));
		LoadBattleEndValue(battleEndRespInfo, onFinished);
		
		// Drops are only touched on a win. With two rewards, the first two slots are shown and the
		// third is hidden.
		if(battleResp.resp.isWin)
		{
			for(int i = 0; i < drops.Count; i++)
			{
				if(i < battleResp.resp.rewardItems.Count)
				{
					drops[i].gameObject.SetActive(true);
					drops[i].BindValue(battleResp.resp.rewardItems[i]);
				}
				else
				{
					drops[i].gameObject.SetActive(false);
				}
			}
		}
	}
		
	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		// pars[0] must be the BattleEndInfo; its info field is later cast to TongTianBattleReq in
		// GetWuJiangInfos.
		this.info = (BattleEndInfo)pars[0];

		TongTianBattleEndReq req = new TongTianBattleEndReq();
		req.isWin = info.isWin;
		GetWuJiangInfos(info, req.wuJiangs);
		GetEnemies(info, req.enemies);
		
		SingletonBehaviour<HttpWrapper>.instance.TongTianBattleEnd(req, (data)=>{
			LoadValue(data, onFinished);
		}, null);
	}

	void DoFight(object[] wuJiangs)
	{
		string wuJiang0 = (string) wuJiangs[0];
		string wuJiang1 = (string) wuJiangs[1];
		string wuJiang2 = (string) wuJiangs[2];
		string wuJiang3 = (string) wuJiangs[3];
	
		TongTianBattleReq req = new TongTianBattleReq();
		req.wuJiang0 = wuJiang0;
		req.wuJiang1 = wuJiang1;
		req.wuJiang2 = wuJiang2;
		req.wuJiang3 = wuJiang3;
		
		// MissionId is set before the level starts so that the mission events report this floor.
		SingletonBehaviour<TalkingData>.instance.MissionId = string.Format("PVP_TonTian_{0}",SingletonBehaviour<HttpWrapper>.instance.GetTongTianInfo().currentFloor);
	    SingletonBehaviour<HttpWrapper>.instance.StartLevel<TongTianBattleReq>("TongTianBattle", req);
	}
	
	void DoFormationFight(object[] wuJiangs)
	{
		SingletonBehaviour<BattleLoading>.instance.ResetShow(()=>{
			// The battle starts only after the loading screen resets and the UI has returned.
			this.ReturnBack(SingletonBehaviour<UIController>.instance.uiManager.gameObject, 4, ()=>{
				DoFight(wuJiangs);
			});
		});
	}
	
	void OnFightClick(GameObject sender)
	{
		Action<object[]> handle = DoFormationFight;
		ShowWindow(this.gameObject, "ui_win_tongtiandetail", new object[]{handle, 1}, false, null);
	}
}
