/*
 * Shows the details of one XiaoGuan and lets the player use saodang on it, fight it directly, or
 * change the formation before fighting. DoInitShow expects pars to hold the DaGuan info, the
 * XiaoGuan info and an update callback, in that order, and takes the current formation. LoadValue
 * then fills the labels, stars, drop slots, wuJiang slots and button states. Every action first
 * checks the attempts left and power. Fights broadcast MessageID.FormationFight once the loading
 * screen and ReturnBack have finished. saodang opens its own window with ChangeValue as its
 * callback, so both this view and the caller's view refresh.
 */
using UnityEngine;
using UnityConsole;
using System;
using System.Collections.Generic;

public class hengsaoxiaoguandetailUIManager : UIManager
{
	private const string groupName = "HengSaoXiaoGuanDetail";

	public UILabel daguanName;
	public UILabel myFightCapacity;
	public UILabel recFightCapacity;
	public UILabel leaveCount;
	public UILabel desp;
	public UILabel power;
	public UILabel level;
	public List<DropItem> drops;
	public List<WuJiangItem> wuJiangs;
	public UIButton saodang;
	public UIButton tiaozhan;
	public UIButton zhenrong;
	public GameObject starRoot;

	private HengSaoDaGuanInfo daGuan;
	private HengSaoXiaoGuanInfo xiaoGuan;
	private Formation formation;

	private Action onUpdate;

	/// <summary>
	/// The indices must match the containers: labels 0–6, objects 0–3 as drop slots, 4–7 as wuJiang
	/// slots and 8 as the star root; buttons 0–2 become saodang, tiaozhan and zhenrong.
	/// </summary>
	protected override void InitOther()
	{
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;
		resetTopWindow = true;
		List<UILabel> lbls = GetComponent<UILabelContainer>().labels;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		List<UIButton> btns = GetComponent<UIButtonContainer>().buttons;
		daguanName = lbls[0];
		myFightCapacity = lbls[1];
		recFightCapacity = lbls[2];
		leaveCount = lbls[3];
		desp = lbls[4];
		power = lbls[5];
		level = lbls[6];
		drops = new List<DropItem>()
		{
			pars[0].AddComponent<DropItem>(),
			pars[1].AddComponent<DropItem>(),
			pars[2].AddComponent<DropItem>(),
			pars[3].AddComponent<DropItem>()
		};
		wuJiangs = new List<WuJiangItem>()
		{
			pars[4].AddComponent<WuJiangItem>(),
			pars[5].AddComponent<WuJiangItem>(),
			pars[6].AddComponent<WuJiangItem>(),
			pars[7].AddComponent<WuJiangItem>()
		};
		saodang = btns[0];
		tiaozhan = btns[1];
		zhenrong = btns[2];
		starRoot = pars[8];
	}
	
	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		daGuan = (HengSaoDaGuanInfo)pars[0];
		xiaoGuan = (HengSaoXiaoGuanInfo)pars[1];
		onUpdate = (Action)pars[2];

		formation = SingletonBehaviour<HttpWrapper>.instance.BattleFormation;
		LoadValue();
		// onFinished is called without a null check, so callers must pass one.
		onFinished();
	}
	
	private void LoadValue()
	{
		IResTable t = ResTableContainer.Get(HengSaoTbl.HengSao_tbl);
		// Zero stars clears the star root, so stars from a previously shown XiaoGuan do not
		// remain.
		if (xiaoGuan.star > 0)
		{
			StarHelper.ShowStar(starRoot, xiaoGuan.star, daguanName.depth, Vector3.zero, new Vector3(30, 0, 0), 30, false);
		}
		else
		{
			StarHelper.ClearStar(starRoot);
		}
		string key = HengSaoTbl.GetXiaoGuanKey(xiaoGuan.daguanId, xiaoGuan.id);
		string[] values = t.GetRow(key, new string[]{HengSaoTbl.HengSao_title, HengSaoTbl.HengSao_desp});
		daguanName.text = values[0];
		desp.text = values[1];
		power.text = daGuan.power.ToString();
		level.text = "Lv." + xiaoGuan.unlockLevel.ToString();
		// Example: leaveCount 3 and totalCount 5 display "3/5".
		leaveCount.text = daGuan.leaveCount.ToString() + "/" + daGuan.totalCount;
		myFightCapacity.text = SingletonBehaviour<HttpWrapper>.instance.FormationFight.ToString();
		recFightCapacity.text = xiaoGuan.fight.ToString();

		for (int i = 0; i < drops.Count; ++i)
		{
			if (i < xiaoGuan.dropItems.Count)
			{
				drops[i].BindValue(xiaoGuan.dropItems[i]);
			}
			else
			{
				drops[i].BindValue(string.Empty);
			}
		}

		// Each slot shows the formation entry with the same index; with fewer than four entries
		// the rest are blanked, and entries past the fourth are not shown.
		List<FormationPos> wujiangs = formation.wuJiangs;
		for (int i = 0; i < wuJiangs.Count; ++i)
		{
			if (i < wujiangs.Count)
			{
				WuJiangBase wujiang = SingletonBehaviour<HttpWrapper>.instance.GetWuJiang(wujiangs[i].wuJiang);
				wuJiangs[i].BindValue(wujiang.name, wujiang.star, wujiang.level);
			}
			else
			{
				wuJiangs[i].BindValue(string.Empty, 0, 0);
			}
		}

		// saodang needs attempts left and at least three stars, while tiaozhan and zhenrong need
		// attempts left only. Example: leaveCount 2 with 2 stars enables tiaozhan and zhenrong but
		// not saodang.
		ButtonHelper.SetButtonActive(saodang, daGuan.leaveCount > 0 && xiaoGuan.star >= 3, true);
		ButtonHelper.SetButtonActive(tiaozhan, daGuan.leaveCount > 0, true);
		ButtonHelper.SetButtonActiveExt(zhenrong, daGuan.leaveCount > 0, true);
	}

	/// <summary>
	/// Callback from the formation window; obj is forwarded unchanged in the FormationFight
	/// broadcast after the loading screen resets and ReturnBack completes.
	/// </summary>
	private void OnFormationFight(object[] obj)
	{
		TDGAItem.OnUse("Power", daGuan.power);
		SingletonBehaviour<BattleLoading>.instance.ResetShow(
			() => {
				ReturnBack(SingletonBehaviour<UIController>.instance.uiManager.gameObject, 2
				    , () => {
						MsgCenterT<int>.instance.Broadcast((int)MessageID.FormationFight, obj);
				    });
			});
	}

	private void OnZhenRongClick(GameObject sender)
	{
		if (CheckLeaveCount())
		{
			// Attempts and power are checked before the formation window opens; nothing further is
			// checked when its callback fires.
			if (SingletonBehaviour<TopWindowContent>.instance.CheckPower(daGuan.power))
			{
				Action<object[]> callBack = OnFormationFight;
				string winName = Localization.instance.Get("fight");
				ShowWindow(gameObject, "ui_win_pveformation",
					new object[]{formation, callBack, winName, null}, true, null);
			}
		}
	}
	
	private void OnTiaoZhanClick(GameObject sender)
	{
		if (CheckLeaveCount())
		{
			if (SingletonBehaviour<TopWindowContent>.instance.CheckPower(daGuan.power))
			{
				TDGAItem.OnUse("Power", daGuan.power);
				SingletonBehaviour<BattleLoading>.instance.ResetShow(
					() => {
						ReturnBack(gameObject, 
							() => {
								// The broadcast payload holds the names returned by
								// checkWuJiangName for formation positions 1 to 4.
								MsgCenterT<int>.instance.Broadcast((int)MessageID.FormationFight, new object[] {
						          formation.checkWuJiangName(1), formation.checkWuJiangName(2), 
						          formation.checkWuJiangName(3), formation.checkWuJiangName(4) });
							});
					});
			}
		}
	}

	private bool CheckLeaveCount()
	{
		return CheckStatusHelper.CheckLeaveCount(daGuan.leaveCount);
	}

	/// <summary>
	/// LoadValue re-reads the same daGuan and xiaoGuan objects, so the view changes only if those
	/// instances were updated. onUpdate must be non-null.
	/// </summary>
	private void ChangeValue()
	{
		LoadValue();
		onUpdate();
	}

	private void OnSaoDangClick(GameObject sender)
	{
		if (CheckLeaveCount())
		{
			if (SingletonBehaviour<TopWindowContent>.instance.CheckPower(daGuan.power))
			{
				// The checks run in order: attempts, power, three stars, then CheckSaodangling,
				// which is also handed ChangeValue.
				if (CheckStatusHelper.CheckThreeStar(xiaoGuan.star))
				{
					if (CheckStatusHelper.CheckSaodangling(ChangeValue))
					{
						Action callBack = ChangeValue;
						ShowWindow(sender, "ui_win_saodang", new object[]{ESaodangType.hengsao, xiaoGuan, callBack, daGuan}, true, null);
					}
				}
			}
		}
	}
	
	private void OnCloseBtnClick(GameObject sender)
	{
		ReturnBack(gameObject, null);
	}

	/// <summary>
	/// A click on the background shadow closes the window the same way the close button does.
	/// </summary>
	protected override void DoAfterEnable()
	{
		SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
	}
}
