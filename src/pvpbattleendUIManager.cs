/*
 * Battle-end screen for PVP and WangZhe fights, where the number of show parameters picks the
 * mode. One parameter means a BattleEndInfo wrapping a StartPVPReq; otherwise the parameters are
 * oppId, winCount and loseCount. Either way the result goes to the server, and the server's isWin
 * plus the matching hero names build the data passed to BattleEndManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class pvpbattleendUIManager : BattleEndManager
{
	int winCount;
	int loseCount;
	string oppId;

	protected override Vector3 FromPos
	{
		get
		{
			return new Vector3(0, 50, 0);
		}
	}

	List<string> GetPVPWuJiangNames()
	{
		// Hero names come from the PVP battle formation, in its position order.
		return HttpWrapper.instance.PVPBattleFormation.wuJiangs.ConvertAll<string>(pos => pos.wuJiang);
	}

	List<string> GetWangZheWuJiangNames()
	{
		var names = new List<string>();
		var wangZheInfo = HttpWrapper.instance.GetWangZheInfo();

		// WangZhe names from every formation are joined in order into one list.
		foreach (var f in wangZheInfo.formations)
		{
			names.AddRange(f.wuJiangs.ConvertAll<string>(pos => pos.wuJiang));
		}

		return names;
	}

	void LoadBattleEndValue(bool isWin, List<string> wuJiangNames, Action onFinished)
	{
		// The result is stored in battleEndRespInfo before the base loader runs with it.
		battleEndRespInfo = GetBattleEndResp(isWin, wuJiangNames);
		base.LoadBattleEndValue(battleEndRespInfo, onFinished);
	}

	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		// Exactly one parameter selects PVP; any other count is read as WangZhe, with the three
		// values cast to string, int and int.
		if (pars.Length == 1)
		{
			info = (BattleEndInfo)pars[0];
			var req = (StartPVPReq)info.info;

			HttpWrapper.instance.PVPBattleEnd(req.oppId, info.isWin, (resp) =>
			{
				var wuJiangNames = GetPVPWuJiangNames();
				LoadBattleEndValue(resp.isWin, wuJiangNames, onFinished);
			});
		}
		else
		{
			//wangzhe
			oppId = (string)pars[0];
			winCount = (int)pars[1];
			loseCount = (int)pars[2];

			HttpWrapper.instance.WangZheBattleEnd(oppId, winCount, loseCount, (resp) =>
			{
				var wuJiangNames = GetWangZheWuJiangNames();
				LoadBattleEndValue(resp.isWin, wuJiangNames, onFinished);
			});
		}

	}
}
