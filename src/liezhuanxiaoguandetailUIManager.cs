/*
 * Drives the detail window for one biography stage: it fills labels, star display, drop slots and
 * the four formation slots from the data passed when the window opens, and picks which action
 * buttons are visible. DoInitShow stores that data in fields and calls LoadValue, and every later
 * refresh (after a sweep or after buying more attempts) goes through ChangeValue. ChangeValue
 * reloads the same fields and then invokes the caller's update callback. Challenge paths first
 * check stamina, then show the battle loading screen and broadcast message 125 with the lineup
 * after the window has returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class liezhuanxiaoguandetailUIManager : UIManager
{
	private const string groupName = "LieZhuanXiaoGuanDetail";
	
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
	
	public GameObject starRoot;
	
	private string wuJiangName;
	private LieZhuanXiaoGuan xiaoguanData;
	private Formation formation;
	private Action onUpdate;
	
	
	protected override void InitOther()
	{
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;
		resetTopWindow = true;
		
		// Every widget below is taken by fixed index, so the order of the labels, objects and
		// buttons in these containers must match the indexes used here or the wrong widget gets
		// bound.
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;    // label标签有序列表
		List<GameObject> gameObjects = GetComponent<GameObjectContainer>().pars;  // gameobject 对象有序列表
		List<UIButton> buttons = GetComponent<UIButtonContainer>().buttons;
		
		daguanName = labels[0];
		myFightCapacity = labels[1];
		recFightCapacity = labels[2];
		leaveCount = labels[3];
		
		desp = labels[4];
		power = labels[5];
		level = labels[6];
		
		// Objects 0–3 become drop slots, 4–7 become hero slots, and object 8 is the star root.
		drops = new List<DropItem>{
			gameObjects[0].AddComponent<DropItem>(),
			gameObjects[1].AddComponent<DropItem>(),
			gameObjects[2].AddComponent<DropItem>(),
			gameObjects[3].AddComponent<DropItem>()
		};
		
		wuJiangs = new List<WuJiangItem>{
			gameObjects[4].AddComponent<WuJiangItem>(),
			gameObjects[5].AddComponent<WuJiangItem>(),
			gameObjects[6].AddComponent<WuJiangItem>(),
			gameObjects[7].AddComponent<WuJiangItem>()
		};
		
		saodang = buttons[0];
		tiaozhan = buttons[1];
		zhenrong = buttons[2];
		reset = buttons[3];
		
		starRoot = gameObjects[8];
	}
	
	private void OnCloseBtnClick(GameObject sender)
	{
		ReturnBack(sender, null);
	}
	
	/// <summary>
	/// Scans linearly and returns the first entry whose pos matches, or null when that position is
	/// empty.
	/// </summary>
	private FormationPos FindFormationPos(Formation formation, int pos)
	{
		for (int i = 0; i < formation.wuJiangs.Count; ++i)
		{
			if (formation.wuJiangs[i].pos == pos)
				return formation.wuJiangs[i];
		}
		
		return null;
	}
	
	
	private void LoadValue(string wuJiangName, LieZhuanXiaoGuan xiaoguan, Formation formation)
	{
		// This key, built from the hero name and stage id, is used for both the stage name and the
		// description lookups.
		var _id = PVEHelper.GetLieZhuanKey(wuJiangName, xiaoguan.xiaoguanId);
	
		// 大关信息
		var title = ResTableFullNameWrapper.GetItem("actor", wuJiangName, "title");
		var daguanTitle = string.Format(Localization.instance.Get("LieZhuanXX"), title);
		var daguan = ResTableFullNameWrapper.GetItem("pve_liezhuan", _id, "name");
		daguanName.text = string.Format("【{0}】{1}", daguanTitle, daguan);
		
		// 剩余次数
		leaveCount.text = xiaoguan.leaveCount.ToString() + "/" + xiaoguan.totalCount.ToString();
		
		// 描述
		desp.text = ResTableFullNameWrapper.GetItem("pve_liezhuan", _id, "desc");
	
		// 体力
		power.text = xiaoguan.power.ToString();
	
		// 限制等级
		level.text = "Lv." + xiaoguan.unlockLevel.ToString();
	
		// 战斗力
		myFightCapacity.text = SingletonBehaviour<HttpWrapper>.instance.FormationFight.ToString();
		recFightCapacity.text = xiaoguan.fight.ToString();

        // 显示难度
        if (xiaoguan.star > 0)
        {
            // Each star is placed 25 units to the right of the one before it.
            var offset = new Vector3(25, 0, 0);
            StarHelper.ShowStar(starRoot,
                                xiaoguan.star,
                                daguanName.depth,
                                Vector3.zero,
                                offset,
                                28, true);
        }
        else
        {
            StarHelper.ClearStar(starRoot);
        }

		// 挑战按钮
		if (xiaoguan.leaveCount > 0)
		{
			reset.gameObject.SetActive(false);
			saodang.gameObject.SetActive(true);
			tiaozhan.gameObject.SetActive(true);
			zhenrong.gameObject.SetActive(true);
			// Sweep stays visible but is only enabled at three stars or more.
			ButtonHelper.SetButtonActive(saodang, xiaoguan.star >= 3, true);
		}
		// 重置按钮
		else
		{
			reset.gameObject.SetActive(true);
			// Reset is enabled while purchases made are below the VIP limit; for example, with
			// buyCount 1 and a limit of 2 it is enabled, and at 2 of 2 it is disabled.
			ButtonHelper.SetButtonActive(reset,
				xiaoguan.buyCount < SingletonBehaviour<HttpWrapper>.instance.SysInfo.CurrentVIPBuyCount.liezhuanGuanQiaCount, true);

			saodang.gameObject.SetActive(false);
			tiaozhan.gameObject.SetActive(false);
			zhenrong.gameObject.SetActive(false);
		}

		// 装备列表
		for (int i = 0; i < drops.Count; ++i)
		{
			// Drop slot i shows whatever the stage returns for index i.
			drops[i].BindValue(xiaoguan.GetDropItem(i));
		}
		
		// 出场武将
		for (int i = 0; i < wuJiangs.Count; ++i)
		{
			// Slot index i shows formation position i + 1, so the four slots map to positions 1–4.
			var pos = FindFormationPos(formation, i + 1);
			
			if (null == pos)
		   	{
				// An empty position clears the slot by binding an empty name with star and level
				// 0.
				wuJiangs[i].BindValue(string.Empty, 0, 0);
			}
			else 
			{
				var wujiang = SingletonBehaviour<HttpWrapper>.instance.GetWuJiang(pos.wuJiang);
				wuJiangs[i].BindValue(wujiang.name, wujiang.star, wujiang.level);
			}
		}
	}
	
	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		// Callers must pass exactly this order (hero name, stage, formation, update callback); a
		// wrong type makes the cast throw.
		wuJiangName = (string)pars[0];
		xiaoguanData = (LieZhuanXiaoGuan)pars[1];
		formation = (Formation)pars[2];
		onUpdate = (Action)pars[3];

		LoadValue(wuJiangName, xiaoguanData, formation);
		
		onFinished();
	}

    /// <summary>
    /// A value reload closes this window rather than refreshing it.
    /// </summary>
    public override void AfterReloadValue()
    {
        OnCloseBtnClick(gameObject);
    }

	/// <summary> 阵容战斗之前 </summary>
	private void OnFormationFight(object[] obj)
	{
		// Runs as the callback of the formation window; the lineup array it receives is forwarded
		// unchanged as the payload of message 125.
		TDGAItem.OnUse("Power", xiaoguanData.power);
		
		SingletonBehaviour<BattleLoading>.instance.ResetShow(() =>
		{
			ReturnBack(SingletonBehaviour<UIController>.instance.uiManager.gameObject, 2, () => {
				MsgCenterT<int>.instance.Broadcast(125, obj);
			});
	  	});
	}
	
	/// <summary> 阵容 </summary>
	private void OnZhenRongClick(GameObject sender)
	{
		// The formation window opens only if the stamina check passes, and the fight is started
		// from its callback rather than from here.
		if (SingletonBehaviour<TopWindowContent>.instance.CheckPower(xiaoguanData.power))
		{
			Action<object[]> action = OnFormationFight;
			string danci = Localization.instance.Get("fight");
			
			ShowWindow(gameObject, "ui_win_pveformation", new object[] { formation, action, danci, null }, true, null);
		}
	}

    /// <summary> 挑战 </summary>
	private void OnTiaoZhanClick(GameObject sender)
    {
        // Unlike the formation path, this starts the fight straight away using the current
        // formation, sending the hero names at positions 1–4 in order.
        if (SingletonBehaviour<TopWindowContent>.instance.CheckPower(xiaoguanData.power))
        {
            TDGAItem.OnUse("Power", xiaoguanData.power);

            SingletonBehaviour<BattleLoading>.instance.ResetShow(() =>
            {
                ReturnBack(gameObject, () =>
                {
                    MsgCenterT<int>.instance.Broadcast(125, new object[] {
                        formation.checkWuJiangName(1),
                        formation.checkWuJiangName(2),
                        formation.checkWuJiangName(3),
                        formation.checkWuJiangName(4)
                    });
                });
            });
		}
    }
	
	/// <summary> 扫荡 </summary>
	private void OnSaoDangClick(GameObject sender)
	{
		if (SingletonBehaviour<TopWindowContent>.instance.CheckPower(xiaoguanData.power))
		{
			// Sweeping requires enough stamina, three stars, and a passing sweep-item check, in
			// that order; if any check fails, nothing opens.
			if (CheckStatusHelper.CheckThreeStar(xiaoguanData.star))
			{
				// 更新回调
				if (CheckStatusHelper.CheckSaodangling(new Action(ChangeValue)))
				{
					Action update = new Action(ChangeValue);
					ShowWindow(sender, "ui_win_saodang", new object[] { ESaodangType.liezhuan, xiaoguanData, update, wuJiangName }, true, null);
				}
			}	
		}
	}

    /// <summary> 重置 </summary>
    private void OnResetClick(GameObject sender)
    {
        // The purchase limit is checked first, then gold against the stage's buyMoney; only then
        // is the confirmation dialog shown.
        if (CheckStatusHelper.CheckLieZhuanBuyCount(xiaoguanData.buyCount))
        {
            if (SingletonBehaviour<TopWindowContent>.instance.CheckGold(xiaoguanData.buyMoney))
            {
                var l = Localization.instance;
                var count = SingletonBehaviour<HttpWrapper>.instance.SysInfo.CurrentVIPBuyCount.liezhuanGuanQiaCount;

                // The hint shows the purchases left and the limit; for example, a limit of 3 with
                // buyCount 1 gives 2 and 3.
                ShowBuyCountAlertView(l.Get("BuyTitle"),
                                       string.Format(l.Get("LieZhuanBuyHint"), count - xiaoguanData.buyCount, count),
                                       xiaoguanData.buyMoney, l.Get("cancel"), null, l.Get("sure"), () =>
                {
                    TDGAItem.OnPurchase(string.Format("BuyLieZhuanCount_{0}_{1}", xiaoguanData.wuJiang, xiaoguanData.xiaoguanId), 1, xiaoguanData.buyMoney);
                    SingletonBehaviour<HttpWrapper>.instance.BuyLieZhuanCount(wuJiangName, xiaoguanData.xiaoguanId, (bool success) =>
                    {
                        // Only a successful purchase reloads this window and the top bar, so a
                        // failed request leaves the displayed counts unchanged.
                        if (success)
                        {
                            ChangeValue();
                            SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
                        }
                    }, null);
                }, false, "ui_com_yuanbao1");
            }
        }
    }
	
	/// <summary>
	/// Reloads from the stored fields and then calls the update callback supplied when the window
	/// opened, so that callback must be non-null.
	/// </summary>
	private void ChangeValue()
	{
		LoadValue(wuJiangName, xiaoguanData, formation);
		onUpdate();
	}
	
	protected override void DoAfterEnable()
	{
		// Clicking the background shadow closes this window in the same way as the close button.
		SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
	}
}
