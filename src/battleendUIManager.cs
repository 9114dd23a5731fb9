/*
 * Drives the battle end screen for four battle kinds. DoInitShow checks the runtime type of the
 * start request inside the BattleEndInfo and sends the matching end-of-battle call with the stage
 * ids, the result and the player count. In the reply handler, LoadValue stores the reply and fills
 * the base display; on a win it also animates the stars and shows drops, gold and experience. The
 * stored reply later gates the retry button, and startLevel restarts the same stage with the same
 * request once the loading screen calls back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class battleendUIManager : BattleEndManager
{
	public BattleEndItemList itemList;
	public UILabel goldAdd;
	public UILabel expAdd;
	public GameObject goldIcon;
	public GameObject expIcon;
	// 星级
	public GameObject starObj;
	/// <summary>
	/// Holds three star objects, which ShowStar reveals in list order.
	/// </summary>
	public List<GameObject> stars;

	protected override void InitOther()
	{
		base.InitOther();
		var labels = GetComponent<UILabelContainer>().labels;
		var pars = GetComponent<GameObjectContainer>().pars;
		itemList = pars[2].AddComponent<BattleEndItemList>();
		goldAdd = labels[0];
		expAdd = labels[1];
		goldIcon = pars[3];
		expIcon = pars[4];
		starObj = pars[5];
		stars = new List<GameObject>
		{
			pars[6], pars[7], pars[8]
		};
	}

	protected override Vector3 FromPos
	{
		get
		{
			return new Vector3(104f, 160f, 0f);
		}
	}

	void LoadValue(BattleEndResp resp, Action onFinished)
	{
		// The reply is stored for OnreFightClick, which reads needPower and leaveCount from it.
		battleEndRespInfo = resp;
		LoadBattleEndValue(resp, onFinished);

		// On a loss only the StartPVEPB kind reacts, by going back to the xiaoguan view; the other
		// kinds show nothing further.
		if (resp.isWin)
		{
			battleUIManager.star = resp.star;
			StartCoroutine(ShowStar(resp.star));
			itemList.UpdateList(resp.items);
			itemList.Reposition();
			// 金币
			if (resp.moneyAdd > 0)
			{
				goldIcon.SetActive(true);
				goldAdd.gameObject.SetActive(true);
				// A moneyAdd of 250 reads x250; zero or less hides both the icon and the label in
				// the else branch.
				goldAdd.text = "x" + resp.moneyAdd;
			}
			else
			{
				goldIcon.SetActive(false);
				goldAdd.gameObject.SetActive(false);
			}
			// 经验
			if (resp.playerExpAdd > 0)
			{
				expIcon.SetActive(true);
				expAdd.gameObject.SetActive(true);
				// Experience is shown with a plus sign, such as +40, and is likewise hidden when
				// it is not positive.
				expAdd.text = "+" + resp.playerExpAdd;
			}
			else
			{
				expIcon.SetActive(false);
				expAdd.gameObject.SetActive(false);
			}
		}
		else if (info.info is StartPVEPB)
		{
			pveUIManager.BackXiaoGuan();
		}
	}

	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		// pars[0] must be a BattleEndInfo. The runtime type of its info field picks one of four
		// end calls; for any other type nothing is sent and onFinished is not invoked here.
		info = (BattleEndInfo)pars[0];

		if (info.info is StartPVEPB)
		{
			StartPVEPB req = (StartPVEPB)info.info;
			// onFinished is passed through to LoadValue, so the window finishes opening only after
			// the server reply arrives.
			SingletonBehaviour<HttpWrapper>.instance.DoPVEBattleEnd(req.daguanID,
				req.xiaoguanID, info.isWin, info.playerInfo.Count,
				resp =>
				{
					LoadValue(resp, onFinished);
				});
		}
		else if (info.info is StartLieZhuanReq)
		{
			StartLieZhuanReq req = (StartLieZhuanReq)info.info;
			SingletonBehaviour<HttpWrapper>.instance.LieZhuanBattleEnd(req.wuJiangName,
				req.xiaoguanId, info.isWin, info.playerInfo.Count,
				resp =>
				{
					LoadValue(resp, onFinished);
				});
		}
		else if (info.info is StartHengSaoReq)
		{
			StartHengSaoReq req = (StartHengSaoReq)info.info;
			SingletonBehaviour<HttpWrapper>.instance.HengSaoBattleEnd(req.daGuanId,
				req.xiaoGuanId, info.isWin, info.playerInfo.Count,
				resp =>
				{
					LoadValue(resp, onFinished);
				});
		}
		else if (info.info is StartQunXiongReq)
		{
			StartQunXiongReq req = (StartQunXiongReq)info.info;
			SingletonBehaviour<HttpWrapper>.instance.QunXiongBattleEnd(req.daGuanId,
				req.xiaoGuanId, info.isWin, info.playerInfo.Count,
				resp =>
				{
					LoadValue(resp, onFinished);
				});
		}
	}

	IEnumerator ShowStar(int count)
	{
		// The one-second delay comes before the first star appears.
		yield return new WaitForSeconds(1f);
		Vector3 SFrom = new Vector3(0.1f, 0.1f, 0.1f);
		Vector3 SMax = new Vector3(1.5f, 1.5f, 1.5f);
		Vector3 STo = Vector3.one;
		for (int i = 0; i < count; i++)
		{
			stars[i].SetActive(true);

			float interval;
			// Using realtimeSinceStartup keeps the timing independent of Time.timeScale.
			float start = Time.realtimeSinceStartup;

			// In the growth phase the scale goes from 0.1 to 1.5 over 0.2 seconds; at 0.1 seconds
			// in, interval is 0.5.
			while (Time.realtimeSinceStartup < start + 0.2f)
			{
				// If the component is disabled, the phase stops early, and the scale is still set
				// to one after the second phase.
				if (!enabled) break;
				interval = (Time.realtimeSinceStartup - start) / 0.2f;
				stars[i].transform.localScale = Lerp(SFrom, SMax, interval);
				yield return null;
			}

			start = Time.realtimeSinceStartup;

			while (Time.realtimeSinceStartup < start + 0.1f)
			{
				if (!enabled) break;
				interval = (Time.realtimeSinceStartup - start) / 0.1f;
				stars[i].transform.localScale = Lerp(SMax, STo, interval);
				yield return null;
			}

			// Setting the scale to exactly one removes whatever partial value the last frame's
			// interval left.
			stars[i].transform.localScale = STo;
		}
	}

    void OnreFightClick(GameObject sender)
	{
		// For example, power 5 against needPower 6 shows the warning and returns before the count
		// check.
		if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.power < battleEndRespInfo.needPower)
		{
			ShowWarning(string.Empty,
				Localization.instance.Get("warning_not_enough_power"),
				Localization.instance.Get("sure"),
				null);
			return;
		}

		// Only a count of exactly zero blocks the retry; the count comes from the last reply.
		if (battleEndRespInfo.leaveCount == 0)
		{
			ShowWarning(string.Empty,
				Localization.instance.Get("warning_not_enough_leaveCount"),
				Localization.instance.Get("sure"),
				null);
			return;
		}

		// startLevel runs as the loading screen's callback rather than immediately.
		SingletonBehaviour<BattleLoading>.instance.ResetShow(startLevel);
	}

	void startLevel()
	{
		// The window closes with an empty callback before the level starts.
		ReturnBack(gameObject, () => { });

		if (info.info is StartPVEPB)
		{
			var obj = info.info as StartPVEPB;
			// For daguanID 3 and xiaoguanID 2 the mission id reads PVE_Main_3_2; each branch uses
			// its own prefix.
			SingletonBehaviour<TalkingData>.instance.MissionId = string.Format("PVE_Main_{0}_{1}", obj.daguanID, obj.xiaoguanID);
			// The url and request object from the finished battle are reused, so the retry replays
			// the same stage.
			SingletonBehaviour<LevelBehaviour>.instance.StartLevel<StartPVEPB>(info.url,
				(StartPVEPB)info.info);
		}
		else if (info.info is StartLieZhuanReq)
		{
			var obj = info.info as StartLieZhuanReq;
			SingletonBehaviour<TalkingData>.instance.MissionId = string.Format("PVE_LieZhuan_{0}_{1}", obj.wuJiangName, obj.xiaoguanId);
			SingletonBehaviour<LevelBehaviour>.instance.StartLevel<StartLieZhuanReq>(info.url,
				(StartLieZhuanReq)info.info);
		}
		else if (info.info is StartHengSaoReq)
		{
			var obj = info.info as StartHengSaoReq;
			SingletonBehaviour<TalkingData>.instance.MissionId = string.Format("PVE_HengSao_{0}_{1}", obj.daGuanId, obj.xiaoGuanId);
			SingletonBehaviour<LevelBehaviour>.instance.StartLevel<StartHengSaoReq>(info.url,
				(StartHengSaoReq)info.info);
		}
		else if (info.info is StartQunXiongReq)
		{
			var obj = info.info as StartQunXiongReq;
			SingletonBehaviour<TalkingData>.instance.MissionId = string.Format("PVE_QunXiong_{0}_{1}", obj.daGuanId, obj.xiaoGuanId);
			SingletonBehaviour<LevelBehaviour>.instance.StartLevel<StartQunXiongReq>(info.url,
				(StartQunXiongReq)info.info);
		}
	}
}
