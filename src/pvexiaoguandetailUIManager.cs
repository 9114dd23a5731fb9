/*
 * Detail popup for one PVE stage. DoInitShow takes a XiaoGuan and a Formation, and LoadValue fills
 * in titles, attempts, power cost, level, fight values, stars, four drops and four formation
 * heroes. LoadValue also picks the button set from the attempts left. The buttons open the
 * formation window with a fight callback, start a battle with the current formation, open the
 * sweep window, or buy more attempts. Both battle paths record power use, show battle loading,
 * close the window and broadcast ShowBattle with the hero names. Sweep and purchase completions
 * redraw through LoadValue using the stored xiaoguanData and formation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class pvexiaoguandetailUIManager : UIManager
{
	const string groupName = "PVEXiaoGuanDetail";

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
	public UIButton reset;

	XiaoGuan xiaoguanData;
	Formation formation;


	public GameObject starRoot;

	protected override void InitOther()
	{
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;
		resetTopWindow = true;
		List<UILabel> labels = gameObject.GetComponent<UILabelContainer>().labels;

	    var pars=gameObject.GetComponent<GameObjectContainer>().pars;

	    daguanName = labels[0];
		myFightCapacity = labels[1];
		recFightCapacity = labels[2];
		leaveCount = labels[3];

		desp = labels[4];
		power = labels[5];
		level = labels[6];
	    // Container layout: pars[0..3] are drop slots, pars[4..7] are hero slots, and pars[8] is
	    // the star root.
	    drops = new List<DropItem>()
	    {
            pars[0].AddComponent<DropItem>(),
            pars[1].AddComponent<DropItem>(),
            pars[2].AddComponent<DropItem>(),
            pars[3].AddComponent<DropItem>()
        };

	    wuJiangs= new List<WuJiangItem>()
	    {
            pars[4].AddComponent<WuJiangItem>(),
            pars[5].AddComponent<WuJiangItem>(),
            pars[6].AddComponent<WuJiangItem>(),
            pars[7].AddComponent<WuJiangItem>(),
        };

		List<UIButton> buttons = gameObject.GetComponent<UIButtonContainer>().buttons;


		saodang = buttons[0];
		tiaozhan = buttons[1];
		zhenrong = buttons[2];
		reset = buttons[3];

		starRoot = pars[8];
	}

	void OnCloseBtnClick(GameObject sender)
	{
		ReturnBack(gameObject);
	}

	protected override void DoAfterEnable()
	{
		Shadow.instance.BindBackgroundClickAction(OnCloseBtnClick);
	}

	void LoadValue(XiaoGuan xiaoguan, Formation formation)
	{

    string daGuankey = PVEHelper.GetDaGuanKey(xiaoguan.daguanID);
    string xiaoGuankey = PVEHelper.GetXiaoGuanKey(xiaoguan.daguanID, xiaoguan.id);

    string daGuanTitle = ResTableFullNameWrapper.GetItem("pve_daguan", daGuankey, "title");
    string xiaoGuanTitle = ResTableFullNameWrapper.GetItem("pve_xiaoguan", xiaoGuankey, "title");

    // The two table titles are joined as "【daguan title】xiaoguan title".
    daguanName.text = string.Format("【{0}】{1}", daGuanTitle, xiaoGuanTitle);
    // Shown as remaining over total, for example "2/3".
    leaveCount.text = xiaoguan.leaveCount.ToString() + "/" + xiaoguan.totalCount.ToString();

    desp.text = ResTableFullNameWrapper.GetItem("pve_xiaoguan", xiaoGuankey, "desc");

    power.text = xiaoguan.power.ToString();
    level.text = @"Lv." + xiaoguan.level.ToString();

    myFightCapacity.text = HttpWrapper.instance.FormationFight.ToString();
    recFightCapacity.text = xiaoguan.fight.ToString();

    //show star
    if (xiaoguan.pass)
    {
      // Stars are drawn only for passed stages; otherwise any previous stars are cleared, because
      // this window can be redrawn for another state.
      StarHelper.ShowStar(starRoot, xiaoguan.star, daguanName.depth, Vector3.zero, new Vector3(25, 0, 0), 28, true);
    }
    else
    {
      StarHelper.ClearStar(starRoot);
    }

    // With attempts left, the fight buttons show and reset hides, and sweep is usable only at
    // three stars. At zero, only reset shows, enabled while buyCount is below the VIP limit: limit
    // 3 and 2 bought leaves it enabled, 3 bought disables it.
    if (xiaoguan.leaveCount > 0)
    {
      reset.gameObject.SetActive(false);

      saodang.gameObject.SetActive(true);
      tiaozhan.gameObject.SetActive(true);
      zhenrong.gameObject.SetActive(true);

      ButtonHelper.SetButtonActive(saodang, xiaoguan.star >= 3);
    }
    else
    {
      reset.gameObject.SetActive(true);
      ButtonHelper.SetButtonActive(reset, xiaoguan.buyCount < HttpWrapper.instance.SysInfo.CurrentVIPBuyCount.pveGuanQiaCount);

      saodang.gameObject.SetActive(false);
      tiaozhan.gameObject.SetActive(false);
      zhenrong.gameObject.SetActive(false);
    }

	  for (int i = 0; i < drops.Count; i++)
	  {
		// Each of the four drop slots binds the drop at the same index.
		drops[i].BindValue(xiaoguan.GetDropItem(i));
	  }

	  for (int i = 0; i < wuJiangs.Count; i++)
	  {
	    // Positions are looked up as 1 to 4; an empty position binds an empty name with star and
	    // level 0.
	    var pos = HttpWrapper.instance.FindFormationPos(formation,i + 1);

	    if (pos == null)
	    {
			wuJiangs[i].BindValue(string.Empty, 0, 0);
		}
	    else
	    {
	      var wuJiang = HttpWrapper.instance.GetWuJiang(pos.wuJiang);
			wuJiangs[i].BindValue(wuJiang.name, wuJiang.star, wuJiang.level);
	    }
	    
	  }

	}

	protected override void DoInitShow(object[] pars, Action onFinished)
	{
    xiaoguanData = (XiaoGuan)pars[0];
    formation = (Formation)pars[1];

	  LoadValue(xiaoguanData, formation);

	  onFinished();
	}

	public override void AfterReloadValue()
	{
		// A reload of values closes this window.
		OnCloseBtnClick(gameObject);
	}

	void OnFormationFight(object[] obj)
	{
		TDGAItem.OnUse("Power", xiaoguanData.power);
		BattleLoading.instance.ResetShow(() =>
		{
			// obj is forwarded unchanged as the ShowBattle payload: the four heroes that the
			// formation window passes to its onFight.
			ReturnBack(UIController.instance.uiManager.gameObject, 2,
				() =>
				{
					MsgCenterT<int>.instance.Broadcast((int)EMsgCenter.ShowBattle, obj);
				});
		});

	}

	void OnZhenRongClick(GameObject sender)
	{
		if (TopWindowContent.instance.CheckPower(xiaoguanData.power))
		{
			// Passing a non-null fight callback makes the formation window's button start this
			// stage's battle instead of saving the formation.
			Action<object[]> fight = OnFormationFight;

			var name = Localization.instance.Get("fight");
			ShowWindow(gameObject, "ui_win_pveformation", new object[] { formation, fight, name, null });
		}
	}

	void OnTiaoZhanClick(GameObject sender)
	{
		if (TopWindowContent.instance.CheckPower(xiaoguanData.power))
		{
			TDGAItem.OnUse("Power", xiaoguanData.power);
			BattleLoading.instance.ResetShow(() =>
			{
				ReturnBack(gameObject, () =>
				{
					// Hero names for positions 1 to 4 of the stored formation make up the battle
					// payload.
					MsgCenterT<int>.instance.Broadcast((int)EMsgCenter.ShowBattle, new[]{
                    formation.checkWuJiangName(1),
                    formation.checkWuJiangName(2),
                    formation.checkWuJiangName(3),
                    formation.checkWuJiangName(4)});

				});
			});
		}
	}

    void OnResetClick(GameObject sender)
    {
		var l = Localization.instance;
		// The buy-count check runs before the gold check, so a player at the limit never reaches
		// the gold prompt.
		if (CheckStatusHelper.CheckPVEBuyCount(xiaoguanData.buyCount))
		{
			if (TopWindowContent.instance.CheckGold(xiaoguanData.gold))
			{
				var totalCount = HttpWrapper.instance.SysInfo.CurrentVIPBuyCount.pveGuanQiaCount;
				// The hint shows purchases left and the total, for example total 5 with 2 bought
				// gives 3 and 5.
				ShowBuyCountAlertView(
						l.Get("BuyTitle"),
						string.Format(l.Get("PVEBuyHint"), totalCount - xiaoguanData.buyCount, totalCount),
						xiaoguanData.gold,
						l.Get("cancel"), null,
						l.Get("sure"), () =>
						{
							TDGAItem.OnPurchase(string.Format("BuyPVECount_{0}_{1}",xiaoguanData.daguanID, xiaoguanData.id), 1, xiaoguanData.gold);
							HttpWrapper.instance.BuyPVECount(xiaoguanData.daguanID, xiaoguanData.id, OnBuyPVECount);
						}, false, "ui_com_yuanbao1");
			}
		}
    }

	void OnSaoDangClick(GameObject sender)
	{
		if(TopWindowContent.instance.CheckPower(xiaoguanData.power)){
			if (CheckStatusHelper.CheckThreeStar(xiaoguanData.star))
			{
				if (CheckStatusHelper.CheckSaodangling(ChangeValue))
				{
					// act wraps ChangeValue and goes to the sweep window as its third parameter,
					// so that window can make this panel redraw.
					Action act = () =>
					{
						ChangeValue();
					};
					ShowWindow(sender, "ui_win_saodang",
						new object[] {
					ESaodangType.pve,
					xiaoguanData,
					act
				}, false, null);
				}
			}
		}
	}

	void ChangeValue()
	{
		LoadValue(xiaoguanData, formation);
	}

	void OnBuyPVECount(bool success)
	{
		if (success)
		{
			// After a successful purchase the panel redraws and the top bar refreshes its values;
			// a failure changes nothing.
			LoadValue(xiaoguanData, formation);
			TopWindowContent.instance.UpdateValue();
		}
	}
}
