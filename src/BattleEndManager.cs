/*
 * Drives the battle result screen. InitOther wires child widgets from container components by
 * index. LoadBattleEndValue plays the result music and caches the needed prefabs, then switches
 * between the win and lose panels and calls onFinished. DoShowUI later starts the entrance
 * animations. The showLevelup flag is shared by DoShowUI, NotifyPlayerLevelUp and
 * DoAfterChangeWindow, so a pending player level-up notice holds back the base window-change step.
 * Buttons on either panel open the hero detail window with a chosen action, or return back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;
using LocalUtils.Animations;
using UnityEngine;

public class BattleEndManager : UIManager
{
	public GameObject winWindow;

	public BattleEndWuJiangList wujiangList;

	public List<GameObject> winLogos;

	public UI3DFX winFx1;

	public UI3DFX winFx2;

	public BattleendLoseWindow loseWindow;

	protected BattleEndInfo info;

	protected BattleEndResp battleEndRespInfo;

	/// <summary>
	/// Starts true, so DoAfterChangeWindow skips its base call until LoadBattleEndValue clears the
	/// flag.
	/// </summary>
	private bool showLevelup = true;

	protected virtual Vector3 FromPos
	{
		get
		{
			return Vector3.zero;
		}
	}

	protected override void InitOther()
	{
		hideTopWindow = true;
		// Container 0 holds the win window and the hero list root, container 1 holds the four win
		// logos, and container 2 holds the lose window root; the two effects come from the 3D
		// effect container in order.
		GameObjectContainer[] components = GetComponents<GameObjectContainer>();
		List<UI3DFX> ui3dFx = GetComponent<UI3DFxContainer>().ui3dFx;
		winWindow = components[0].pars[0];
		wujiangList = components[0].pars[1].AddComponent<BattleEndWuJiangList>();
		winFx1 = ui3dFx[0];
		winFx2 = ui3dFx[1];
		// With no second container, winLogos stays empty and the logo animation does nothing.
		winLogos = new List<GameObject>();
		if (components.Length > 1)
		{
			winLogos = new List<GameObject>
			{
				components[1].pars[0],
				components[1].pars[1],
				components[1].pars[2],
				components[1].pars[3]
			};
		}
		if (components.Length > 2)
		{
			loseWindow = components[2].pars[0].AddComponent<BattleendLoseWindow>();
		}
	}

	protected override void DoShowUI()
	{
		base.DoShowUI();
		if (battleEndRespInfo.isWin)
		{
			wujiangList.Reposition();
			pageSEffects();
			winFx1.Play(null);
			winFx2.Play(null);
			// A higher player level schedules the level-up notice, and showLevelup stays true
			// until it fires.
			if (battleEndRespInfo.playerNewLevel > battleEndRespInfo.playerOldLevel)
			{
				showLevelup = true;
				StartCoroutine(NotifyPlayerLevelUp());
			}
		}
		else
		{
			loseWindow.DoShowUI();
		}
	}

	protected override void DoAfterChangeWindow()
	{
		// While a level-up notice is still pending, the base after-change step is skipped.
		if (!showLevelup)
		{
			base.DoAfterChangeWindow();
		}
	}

	protected override void DeActive()
	{
		SingletonBehaviour<BattleCamera>.instance.Off();
		MsgCenterT<int>.instance.Broadcast(3, null);
	}

	private IEnumerator NotifyPlayerLevelUp()
	{
		// WaitForSeconds uses scaled time, and if the component was disabled during the wait the
		// broadcast is dropped and showLevelup stays true.
		yield return new WaitForSeconds(2f);
		if (base.enabled)
		{
			showLevelup = false;
			MsgCenterT<int>.instance.Broadcast(122, null);
		}
	}

	protected virtual void LoadBattleEndValue(BattleEndResp resp, Action onFinished)
	{
		// Clears any flag left from an earlier result; DoShowUI sets it again only when the player
		// level rose.
		showLevelup = false;
		List<string> list = new List<string>();
		if (resp.isWin)
		{
			SingletonBehaviour<AudioManager>.instance.PlayUI("music_win");
			AddAsset(list, "ui_win_battleend_itemContent");
			AddAsset(list, "ui_win_battleend_wujiangContent");
		}
		else
		{
			SingletonBehaviour<AudioManager>.instance.PlayUI("music_failure");
			AddAsset(list, "ui_item_loseWuJiang");
		}
		// The panels are switched inside the cache callback, so the item prefabs are cached before
		// the lists build from them.
		SingletonBehaviour<ObjectCache>.instance.CacheAssets(null, delegate
		{
			if (resp.isWin)
			{
				if (loseWindow != null)
				{
					loseWindow.gameObject.SetActive(false);
				}
				winWindow.SetActive(true);
				wujiangList.UpdateList(resp.wuJiangs, 0);
				// Logos are hidden here and revealed one at a time by winLogoEffect.
				foreach (GameObject winLogo in winLogos)
				{
					winLogo.SetActive(false);
				}
			}
			else
			{
				winWindow.SetActive(false);
				loseWindow.gameObject.SetActive(true);
				loseWindow.BindValue();
			}
			onFinished();
		}, list.ToArray());
	}

	private void pageSEffects()
	{
		StartCoroutine(winLogoEffect());
	}

	/// <summary>
	/// Eases each axis separately with MyTween.EaseOutQuint, using the 0 to 1 progress value.
	/// </summary>
	protected Vector3 Lerp(Vector3 from, Vector3 to, float time)
	{
		Vector3 result = default(Vector3);
		result.x = MyTween.EaseOutQuint(from.x, to.x, time);
		result.y = MyTween.EaseOutQuint(from.y, to.y, time);
		result.z = MyTween.EaseOutQuint(from.z, to.z, time);
		return result;
	}

	private IEnumerator winLogoEffect()
	{
		int i = 0;
		while (i < winLogos.Count)
		{
			Vector3 to = winLogos[i].transform.localPosition;
			Vector3 from = Vector3.one;
			Vector3 toScale = new Vector3(3f, 3f, 3f);
			NGUITools.SetActive(winLogos[i], true);
			float begin = Time.realtimeSinceStartup;
			// Each logo animates for 0.2 s of real time, so time scale has no effect. It slides
			// from FromPos to its laid-out position while its scale goes from 3 to 1, and at 0.1 s
			// the progress is 0.5. If the component is disabled, the loop exits and the logo snaps
			// to its final pose.
			while (Time.realtimeSinceStartup < begin + 0.2f && base.enabled)
			{
				float time = (Time.realtimeSinceStartup - begin) / 0.2f;
				winLogos[i].transform.localPosition = Lerp(FromPos, to, time);
				winLogos[i].transform.localScale = Lerp(toScale, from, time);
				yield return null;
			}
			winLogos[i].transform.localPosition = to;
			winLogos[i].transform.localScale = from;
			i++;
		}
	}

	/// <summary>
	/// Builds a local result with oldLevel equal to newLevel, so no hero shows a level-up; null or
	/// empty names are skipped.
	/// </summary>
	protected BattleEndResp GetBattleEndResp(bool isWin, List<string> wuJiangNames)
	{
		BattleEndResp battleEndResp = new BattleEndResp();
		battleEndResp.isWin = isWin;
		foreach (string wuJiangName in wuJiangNames)
		{
			if (string.IsNullOrEmpty(wuJiangName))
			{
				continue;
			}
			WuJiangBase wuJiang = SingletonBehaviour<HttpWrapper>.instance.GetWuJiang(wuJiangName);
			BattleEndWuJiang battleEndWuJiang = new BattleEndWuJiang();
			battleEndWuJiang.name = wuJiang.name;
			battleEndWuJiang.star = wuJiang.star;
			battleEndWuJiang.oldLevel = (battleEndWuJiang.newLevel = wuJiang.level);
			battleEndResp.wuJiangs.Add(battleEndWuJiang);
		}
		return battleEndResp;
	}

	private void ChangeToWuJiangDetail(int index)
	{
		// An index from 1 to 5 picks the action run on the detail manager after the switch; any
		// other index just opens the window.
		ChangeWindow(base.gameObject, "ui_win_wujiangdetail", new object[0], true, delegate
		{
			wujiangdetailUIManager wujiangdetailUIManager = SingletonBehaviour<UIController>.instance.uiManager as wujiangdetailUIManager;
			switch (index)
			{
			case 1:
				wujiangdetailUIManager.ClickLevelup();
				break;
			case 2:
				wujiangdetailUIManager.Starup();
				break;
			case 3:
				wujiangdetailUIManager.Weaponup();
				break;
			case 4:
				wujiangdetailUIManager.Equipup();
				break;
			case 5:
				wujiangdetailUIManager.Skillup();
				break;
			}
		});
	}

	protected void OnLevelupClick(GameObject sender)
	{
		ChangeToWuJiangDetail(1);
	}

	protected void OnStarupClick(GameObject sender)
	{
		ChangeToWuJiangDetail(2);
	}

	protected void OnWeaponupClick(GameObject sender)
	{
		ChangeToWuJiangDetail(3);
	}

	protected void OnEquipupClick(GameObject sender)
	{
		ChangeToWuJiangDetail(4);
	}

	protected void OnSkillupClick(GameObject sender)
	{
		ChangeToWuJiangDetail(5);
	}

	protected void OnSureClick(GameObject sender)
	{
		ReturnBack(base.gameObject, 2, null);
	}
}
