/*
 * Runs saodang for one of four stage kinds, chosen by pars[0], and shows the results. DoInitShow
 * stores the stage objects and a refresh callback from pars, caches two list assets, then calls
 * InitValue. InitValue sets canBuy and lets SetButtonActive and CalcSaodangCount choose the labels
 * and which buttons show. A click checks power and saodangling, reports usage, then calls
 * HttpWrapper; each BattleEndResp goes through LoadBatttleEnd, which refreshes labels and lists
 * and calls the caller's callback. The reset button buys more attempts for pve and liezhuan only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class dropguidesaodangUIManager : UIManager
{
    private const string groupName = "saodang";
    public BattleEndItemList itemList;
    public BattleEndWuJiangList wujiangList;
    public GameObject goAdd;
    public UILabel expAdd;
    public UILabel moneyAdd;
    public UILabel saodangTitle;
    public UILabel saodang10Title;
    public UIButton saodang;
    public UIButton saodang10;
    public UIButton reset;
    public UILabel oneCount;
    public UILabel tenCount;
    public UILabel saodanglingCount;
    /// <summary>
    /// Selects which stage fields DoInitShow filled; fields for the other kinds stay null, so every
    /// branch must test this first.
    /// </summary>
    private ESaodangType saodangType;
    private XiaoGuan pveXiaoguan;
    private LieZhuanXiaoGuan liezhuanXiaoguan;
    private HengSaoXiaoGuanInfo hengsaoXiaoguan;
    private HengSaoDaGuanInfo hengsaoDaguan;
    private QunXiongXiaoGuanInfo qunxiongXiaoguan;
    private QunXiongDaGuanInfo qunxiongDaguan;
    /// <summary>
    /// Callback taken from pars[2], run after each saodang reply and each successful purchase; it
    /// may be null and is checked before each call.
    /// </summary>
    private System.Action UpdateValue;
    private string liezhuanWujiang;
    /// <summary>
    /// Result of the last CalcSaodangCount, from 0 to 10; shown on the multi-run title and used for
    /// the usage report in OnSaoDang10Click.
    /// </summary>
    private int maxSaoDangCount;
    /// <summary>
    /// Whether the reset button is enabled; stays false for hengsao and qunxiong.
    /// </summary>
    private bool canBuy;

    /// <summary>
    /// Binds widgets by list position, so the order of entries in the label, object and button
    /// containers must match these indexes.
    /// </summary>
    protected override void InitOther()
    {
        base.ShowWindowAni = true;
        base.BackWindowAni = true;
        base.ShowShadow = true;
        base.resetTopWindow = true;
        List<UILabel> labels = base.GetComponent<UILabelContainer>().labels;
        List<GameObject> pars = base.GetComponent<GameObjectContainer>().pars;
        List<UIButton> buttons = base.GetComponent<UIButtonContainer>().buttons;
        this.itemList = pars[0].AddComponent<BattleEndItemList>();
        this.wujiangList = pars[1].AddComponent<BattleEndWuJiangList>();
        this.goAdd = pars[2];
        this.expAdd = labels[0];
        this.moneyAdd = labels[1];
        this.saodangTitle = labels[2];
        this.saodang10Title = labels[3];
        this.saodang = buttons[0];
        this.saodang10 = buttons[1];
        this.reset = buttons[2];
        this.oneCount = labels[4];
        this.tenCount = labels[5];
        this.saodanglingCount = labels[6];
    }

    /// <summary>
    /// pars layout: [0] int ESaodangType, [1] xiaoguan object, [2] System.Action callback, [3]
    /// daguan object for hengsao and qunxiong, or wujiang string for liezhuan; pve does not read
    /// [3].
    /// </summary>
    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        this.saodangType = (ESaodangType) ((int) pars[0]);
        if (this.saodangType == ESaodangType.pve)
        {
            this.pveXiaoguan = (XiaoGuan) pars[1];
        }
        else if (this.saodangType == ESaodangType.hengsao)
        {
            this.hengsaoXiaoguan = (HengSaoXiaoGuanInfo) pars[1];
            this.hengsaoDaguan = (HengSaoDaGuanInfo) pars[3];
        }
        else if (this.saodangType == ESaodangType.qunxiong)
        {
            this.qunxiongXiaoguan = (QunXiongXiaoGuanInfo) pars[1];
            this.qunxiongDaguan = (QunXiongDaGuanInfo) pars[3];
        }
        else if (this.saodangType == ESaodangType.liezhuan)
        {
            this.liezhuanXiaoguan = (LieZhuanXiaoGuan) pars[1];
            this.liezhuanWujiang = (string) pars[3];
        }
        this.UpdateValue = (System.Action) pars[2];
        List<string> list = new List<string>();
        this.AddAsset(list, "ui_win_battleend_itemContent");
        this.AddAsset(list, "ui_win_battleend_wujiangContent");
        // The stage fields are set above before this callback runs, so InitValue can read them;
        // onFinished fires only after the labels and formation list are ready.
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(null, () => {
            this.InitValue();
            this.goAdd.SetActive(false);
            this.InitWujiangList(SingletonBehaviour<HttpWrapper>.instance.BattleFormation.wuJiangs);
            onFinished();
        }, list.ToArray());
    }

    /// <summary>
    /// Recomputes canBuy and the button state from stage data. pve and liezhuan use the xiaoguan
    /// counts; hengsao and qunxiong use the daguan counts. It is also handed to TopWindowContent
    /// and CheckSaodangling so outside changes can re-run it.
    /// </summary>
    private void InitValue()
    {
        BuyCount currentVIPBuyCount = SingletonBehaviour<HttpWrapper>.instance.SysInfo.CurrentVIPBuyCount;
        if (this.saodangType == ESaodangType.pve)
        {
            // canBuy is true while purchases so far are below the VIP limit, e.g. 1 bought of 3
            // allowed.
            this.canBuy = this.pveXiaoguan.buyCount < currentVIPBuyCount.pveGuanQiaCount;
            this.SetButtonActive(this.pveXiaoguan.leaveCount, this.pveXiaoguan.power);
        }
        else if (this.saodangType == ESaodangType.hengsao)
        {
            this.canBuy = false;
            this.SetButtonActive(this.hengsaoDaguan.leaveCount, this.hengsaoDaguan.power);
        }
        else if (this.saodangType == ESaodangType.qunxiong)
        {
            this.canBuy = false;
            this.SetButtonActive(this.qunxiongDaguan.leaveCount, this.qunxiongDaguan.power);
        }
        else if (this.saodangType == ESaodangType.liezhuan)
        {
            this.canBuy = this.liezhuanXiaoguan.buyCount < currentVIPBuyCount.liezhuanGuanQiaCount;
            this.SetButtonActive(this.liezhuanXiaoguan.leaveCount, this.liezhuanXiaoguan.power);
        }
    }

    /// <summary>
    /// Closes the window instead of refreshing it after a value reload.
    /// </summary>
    public override void AfterReloadValue()
    {
        this.OnCloseClick(base.gameObject);
    }

    /// <summary>
    /// DeActive unbinds this again, so InitValue only runs from the top bar while the window is
    /// enabled.
    /// </summary>
    protected override void DoEnable()
    {
        SingletonBehaviour<TopWindowContent>.instance.BindUpdateOther(new System.Action(this.InitValue));
    }

    protected override void DeActive()
    {
        SingletonBehaviour<TopWindowContent>.instance.BindUpdateOther(null);
    }

    /// <summary>
    /// Lays out the formation list that was filled during DoInitShow.
    /// </summary>
    protected override void DoShowUI()
    {
        this.wujiangList.Reposition();
    }

    /// <summary>
    /// Fills the one-run and multi-run titles and costs, then picks the buttons. Example:
    /// leaveCount 5, needPower 6, 3 saodangling, 20 power gives 3 runs, multi cost "18", one cost
    /// "6". With runs left both saodang buttons show. Hengsao with none left shows them disabled.
    /// Other kinds with none left show only reset, enabled by canBuy.
    /// </summary>
    private void SetButtonActive(int leaveCount, int needPower)
    {
        this.maxSaoDangCount = this.CalcSaodangCount(leaveCount, needPower);
        this.saodang10Title.text = string.Format(Localization.instance.Get("saodangTitle"), this.maxSaoDangCount);
        this.tenCount.text = (needPower * this.maxSaoDangCount).ToString();
        if (this.maxSaoDangCount > 0)
        {
            this.saodangTitle.text = string.Format(Localization.instance.Get("saodangTitle"), 1);
            this.oneCount.text = needPower.ToString();
        }
        else
        {
            // When no run is possible the one-run title and cost read 0, even though the button
            // may still be visible.
            this.saodangTitle.text = string.Format(Localization.instance.Get("saodangTitle"), 0);
            this.oneCount.text = "0";
        }
        if (leaveCount > 0)
        {
            this.reset.gameObject.SetActive(false);
            this.saodang.gameObject.SetActive(true);
            this.saodang10.gameObject.SetActive(true);
        }
        else if (this.saodangType == ESaodangType.hengsao)
        {
            this.reset.gameObject.SetActive(false);
            this.saodang.gameObject.SetActive(true);
            this.saodang10.gameObject.SetActive(true);
            ButtonHelper.SetButtonActive(this.saodang, false, true);
            ButtonHelper.SetButtonActive(this.saodang10, false, true);
        }
        else
        {
            this.reset.gameObject.SetActive(true);
            ButtonHelper.SetButtonActive(this.reset, this.canBuy, true);
            this.saodang.gameObject.SetActive(false);
            this.saodang10.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the smallest of four values: saodangling owned, leaveCount, whole runs the player's
    /// power pays for, and 10. It also writes the saodangling count label. A missing or empty
    /// saodangling item returns 0.
    /// </summary>
    private int CalcSaodangCount(int leaveCount, int needPower)
    {
        PackageItemInfo saodangling = CheckStatusHelper.saodangling;
        if ((saodangling == null) || (saodangling.count <= 0))
        {
            this.saodanglingCount.text = "0";
            return 0;
        }
        this.saodanglingCount.text = saodangling.count.ToString();
        // Example: 7 saodangling and leaveCount 4 gives 4.
        int num = (saodangling.count >= leaveCount) ? leaveCount : saodangling.count;
        // Integer division drops any part run, e.g. 20 power at 6 per run gives 3.
        int num2 = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.power / needPower;
        if (num2 < num)
        {
            num = num2;
        }
        // The cap of 10 matches the run count sent by OnSaoDang10Click.
        if (num > 10)
        {
            num = 10;
        }
        return num;
    }

    /// <summary>
    /// Builds the list shown before any run; oldLevel and newLevel are the same, so no level gain
    /// is shown.
    /// </summary>
    private void InitWujiangList(List<FormationPos> formation)
    {
        List<BattleEndWuJiang> wujiangs = new List<BattleEndWuJiang>();
        using (List<FormationPos>.Enumerator enumerator = formation.GetEnumerator())
        {
            BattleEndWuJiang item;
            while (enumerator.MoveNext())
            {
                FormationPos current = enumerator.Current;
                WuJiangBase wuJiang = SingletonBehaviour<HttpWrapper>.instance.GetWuJiang(current.wuJiang);
                item = new BattleEndWuJiang {
                    name = wuJiang.name,
                    newLevel = wuJiang.level,
                    oldLevel = wuJiang.level,
                    star = wuJiang.star
                };
                wujiangs.Add(item);
            }
        }
        this.wujiangList.UpdateList(wujiangs, 0);
    }

    private void LoadWujiangList(BattleEndResp x)
    {
        this.wujiangList.UpdateList(x.wuJiangs, 0);
        this.wujiangList.Reposition();
    }

    private void LoadItemList(BattleEndResp x)
    {
        this.itemList.UpdateList(x.items, 0);
        this.itemList.Reposition();
    }

    /// <summary>
    /// Applies one saodang reply. The rewards panel appears, the buttons are recomputed from
    /// resp.leaveCount and resp.needPower, and both lists reload. Message 0x7a goes out only when
    /// the player level rose. Then the top bar and the caller's callback refresh.
    /// </summary>
    private void LoadBatttleEnd(BattleEndResp resp)
    {
        this.goAdd.SetActive(true);
        this.expAdd.text = resp.playerExpAdd.ToString();
        this.moneyAdd.text = resp.moneyAdd.ToString();
        this.SetButtonActive(resp.leaveCount, resp.needPower);
        this.LoadWujiangList(resp);
        this.LoadItemList(resp);
        if (resp.playerNewLevel > resp.playerOldLevel)
        {
            MsgCenterT<int>.instance.Broadcast(0x7a, null);
        }
        SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
        if (this.UpdateValue != null)
        {
            this.UpdateValue();
        }
    }

    /// <summary>
    /// Only hengsao and qunxiong run this leave count check in the click handlers, and they run it
    /// before the power check.
    /// </summary>
    private bool CheckHengsaoLeaveCount() => 
        CheckStatusHelper.CheckLeaveCount(this.hengsaoDaguan.leaveCount);

    private bool CheckQunXiongLeaveCount() => 
        CheckStatusHelper.CheckLeaveCount(this.qunxiongDaguan.leaveCount);

    /// <summary>
    /// Runs one saodang. Each branch checks power for one run first, then CheckSaodangling, which
    /// gets InitValue so the labels can be recomputed. Only when both pass are usage reported and
    /// the request sent. pve and liezhuan write resp.leaveCount back to their xiaoguan object so
    /// later InitValue calls see it; hengsao and qunxiong leave their daguan counts unchanged here.
    /// </summary>
    private void OnSaoDangClick(GameObject sender)
    {
        if (this.saodangType == ESaodangType.pve)
        {
            if (!SingletonBehaviour<TopWindowContent>.instance.CheckPower(this.pveXiaoguan.power))
            {
                return;
            }
            if (CheckStatusHelper.CheckSaodangling(new Action(this.InitValue)))
            {
                // Usage is reported before the request, so it is recorded whether or not the
                // server call succeeds.
                TDGAItem.OnUse("Power", this.pveXiaoguan.power);
                TDGAItem.OnUse("SaoDangLing", 1);
                SingletonBehaviour<HttpWrapper>.instance.PVESaoDang(this.pveXiaoguan.daguanID, this.pveXiaoguan.id, 1, resp => { this.pveXiaoguan.leaveCount = resp.leaveCount; this.LoadBatttleEnd(resp); }, null);
            }
        }
        else if (this.saodangType == ESaodangType.hengsao)
        {
            if (!this.CheckHengsaoLeaveCount())
            {
                return;
            }
            if (!SingletonBehaviour<TopWindowContent>.instance.CheckPower(this.hengsaoDaguan.power))
            {
                return;
            }
            if (CheckStatusHelper.CheckSaodangling(new Action(this.InitValue)))
            {
                TDGAItem.OnUse("Power", this.hengsaoDaguan.power);
                TDGAItem.OnUse("SaoDangLing", 1);
                SingletonBehaviour<HttpWrapper>.instance.HengSaoSaoDang(this.hengsaoDaguan.id, this.hengsaoXiaoguan.id, 1, resp => this.LoadBatttleEnd(resp), null);
            }
        }
        else if (this.saodangType == ESaodangType.qunxiong)
        {
            if (!this.CheckQunXiongLeaveCount())
            {
                return;
            }
            if (!SingletonBehaviour<TopWindowContent>.instance.CheckPower(this.qunxiongDaguan.power))
            {
                return;
            }
            if (CheckStatusHelper.CheckSaodangling(new Action(this.InitValue)))
            {
                TDGAItem.OnUse("Power", this.qunxiongDaguan.power);
                TDGAItem.OnUse("SaoDangLing", 1);
                SingletonBehaviour<HttpWrapper>.instance.QunXiongSaoDang(this.qunxiongDaguan.id, this.qunxiongXiaoguan.id, 1, resp => this.LoadBatttleEnd(resp), null);
            }
        }
        else if (this.saodangType == ESaodangType.liezhuan)
        {
            if (!SingletonBehaviour<TopWindowContent>.instance.CheckPower(this.liezhuanXiaoguan.power))
            {
                return;
            }
            if (CheckStatusHelper.CheckSaodangling(new Action(this.InitValue)))
            {
                TDGAItem.OnUse("Power", this.liezhuanXiaoguan.power);
                TDGAItem.OnUse("SaoDangLing", 1);
                SingletonBehaviour<HttpWrapper>.instance.LieZhuanSaoDang(this.liezhuanWujiang, this.liezhuanXiaoguan.xiaoguanId, 1, resp => { this.liezhuanXiaoguan.leaveCount = resp.leaveCount; this.LoadBatttleEnd(resp); }, null);
            }
        }
    }

    /// <summary>
    /// Same checks as OnSaoDangClick, but the request always asks for 10 runs. Power is checked for
    /// the cost of one run, and maxSaoDangCount feeds only the reported usage. The float view shows
    /// resp.count, the run count from the reply.
    /// </summary>
    private void OnSaoDang10Click(GameObject sender)
    {
        // Kept in a local so the reply delegates use the same Localization instance.
        Localization loc = Localization.instance;
        if (this.saodangType == ESaodangType.pve)
        {
            if (!SingletonBehaviour<TopWindowContent>.instance.CheckPower(this.pveXiaoguan.power))
            {
                return;
            }
            if (CheckStatusHelper.CheckSaodangling(new Action(this.InitValue)))
            {
                // Example: power 6 with maxSaoDangCount 3 reports 18.
                TDGAItem.OnUse("Power", this.pveXiaoguan.power * this.maxSaoDangCount);
                TDGAItem.OnUse("SaoDangLing", this.maxSaoDangCount);
                SingletonBehaviour<HttpWrapper>.instance.PVESaoDang(this.pveXiaoguan.daguanID, this.pveXiaoguan.id, 10, delegate (BattleEndResp resp) {
                    SingletonBehaviour<FloatView>.instance.Show(string.Format(loc.Get("saodangCount"), resp.count), true, 3f);
                    this.pveXiaoguan.leaveCount = resp.leaveCount;
                    this.LoadBatttleEnd(resp);
                }, null);
            }
        }
        else if (this.saodangType == ESaodangType.hengsao)
        {
            if (!this.CheckHengsaoLeaveCount())
            {
                return;
            }
            if (!SingletonBehaviour<TopWindowContent>.instance.CheckPower(this.hengsaoDaguan.power))
            {
                return;
            }
            if (CheckStatusHelper.CheckSaodangling(new Action(this.InitValue)))
            {
                TDGAItem.OnUse("Power", this.hengsaoDaguan.power * this.maxSaoDangCount);
                TDGAItem.OnUse("SaoDangLing", this.maxSaoDangCount);
                SingletonBehaviour<HttpWrapper>.instance.HengSaoSaoDang(this.hengsaoDaguan.id, this.hengsaoXiaoguan.id, 10, delegate (BattleEndResp resp) {
                    SingletonBehaviour<FloatView>.instance.Show(string.Format(loc.Get("saodangCount"), resp.count), true, 3f);
                    this.LoadBatttleEnd(resp);
                }, null);
            }
        }
        else if (this.saodangType == ESaodangType.qunxiong)
        {
            if (!this.CheckQunXiongLeaveCount())
            {
                return;
            }
            if (!SingletonBehaviour<TopWindowContent>.instance.CheckPower(this.qunxiongDaguan.power))
            {
                return;
            }
            if (CheckStatusHelper.CheckSaodangling(new Action(this.InitValue)))
            {
                TDGAItem.OnUse("Power", this.qunxiongDaguan.power * this.maxSaoDangCount);
                TDGAItem.OnUse("SaoDangLing", this.maxSaoDangCount);
                SingletonBehaviour<HttpWrapper>.instance.QunXiongSaoDang(this.qunxiongDaguan.id, this.qunxiongXiaoguan.id, 10, delegate (BattleEndResp resp) {
                    SingletonBehaviour<FloatView>.instance.Show(string.Format(loc.Get("saodangCount"), resp.count), true, 3f);
                    this.LoadBatttleEnd(resp);
                }, null);
            }
        }
        else if (this.saodangType == ESaodangType.liezhuan)
        {
            if (!SingletonBehaviour<TopWindowContent>.instance.CheckPower(this.liezhuanXiaoguan.power))
            {
                return;
            }
            if (CheckStatusHelper.CheckSaodangling(new Action(this.InitValue)))
            {
                TDGAItem.OnUse("Power", this.liezhuanXiaoguan.power * this.maxSaoDangCount);
                TDGAItem.OnUse("SaoDangLing", this.maxSaoDangCount);
                SingletonBehaviour<HttpWrapper>.instance.LieZhuanSaoDang(this.liezhuanWujiang, this.liezhuanXiaoguan.xiaoguanId, 10, delegate (BattleEndResp resp) {
                    SingletonBehaviour<FloatView>.instance.Show(string.Format(loc.Get("saodangCount"), resp.count), true, 3f);
                    this.liezhuanXiaoguan.leaveCount = resp.leaveCount;
                    this.LoadBatttleEnd(resp);
                }, null);
            }
        }
    }

    /// <summary>
    /// Buys more attempts for pve or liezhuan; other kinds do nothing here. It checks the buy limit
    /// and the gold cost, then shows a confirm dialog. Confirming reports the purchase and calls
    /// the buy request. Only a successful result recomputes canBuy and the buttons, then refreshes
    /// the top bar and the caller's callback.
    /// </summary>
    private void OnResetClick(GameObject sender)
    {
        Localization loc = Localization.instance;
        // Read once at click time; the success delegates compare the new buyCount against this
        // value.
        BuyCount buyCount = SingletonBehaviour<HttpWrapper>.instance.SysInfo.CurrentVIPBuyCount;
        if (this.saodangType == ESaodangType.pve)
        {
            if (!CheckStatusHelper.CheckPVEBuyCount(this.pveXiaoguan.buyCount))
            {
                return;
            }
            if (!SingletonBehaviour<TopWindowContent>.instance.CheckGold(this.pveXiaoguan.gold))
            {
                return;
            }
            int count = SingletonBehaviour<HttpWrapper>.instance.SysInfo.CurrentVIPBuyCount.pveGuanQiaCount;
            // The hint gets remaining purchases and the limit, e.g. limit 3 with 1 bought gives 2
            // and 3.
            this.ShowBuyCountAlertView(loc.Get("BuyTitle"), string.Format(loc.Get("PVEBuyHint"), count - this.pveXiaoguan.buyCount, count), this.pveXiaoguan.gold, loc.Get("cancel"), null, loc.Get("sure"), delegate {
                TDGAItem.OnPurchase(string.Format("BuyPVECount_{0}_{1}", this.pveXiaoguan.daguanID, this.pveXiaoguan.id), 1, this.pveXiaoguan.gold);
                SingletonBehaviour<HttpWrapper>.instance.BuyPVECount(this.pveXiaoguan.daguanID, this.pveXiaoguan.id, delegate (bool success) {
                    if (success)
                    {
                        // buyCount and leaveCount are read from the stage object as they stand
                        // when the success callback runs.
                        this.canBuy = this.pveXiaoguan.buyCount < buyCount.pveGuanQiaCount;
                        this.SetButtonActive(this.pveXiaoguan.leaveCount, this.pveXiaoguan.power);
                        SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
                        if (this.UpdateValue != null)
                        {
                            this.UpdateValue();
                        }
                    }
                }, null);
            }, false, "ui_com_yuanbao1");
        }
        else if (this.saodangType == ESaodangType.liezhuan)
        {
            if (!CheckStatusHelper.CheckLieZhuanBuyCount(this.liezhuanXiaoguan.buyCount))
            {
                return;
            }
            if (!SingletonBehaviour<TopWindowContent>.instance.CheckGold(this.liezhuanXiaoguan.buyMoney))
            {
                return;
            }
            int num2 = SingletonBehaviour<HttpWrapper>.instance.SysInfo.CurrentVIPBuyCount.liezhuanGuanQiaCount;
            this.ShowBuyCountAlertView(loc.Get("BuyTitle"), string.Format(loc.Get("LieZhuanBuyHint"), num2 - this.liezhuanXiaoguan.buyCount, num2), this.liezhuanXiaoguan.buyMoney, loc.Get("cancel"), null, loc.Get("sure"), delegate {
                TDGAItem.OnPurchase(string.Format("BuyLieZhuanCount_{0}_{1}", this.liezhuanXiaoguan.wuJiang, this.liezhuanXiaoguan.xiaoguanId), 1, this.liezhuanXiaoguan.buyMoney);
                SingletonBehaviour<HttpWrapper>.instance.BuyLieZhuanCount(this.liezhuanWujiang, this.liezhuanXiaoguan.xiaoguanId, delegate (bool success) {
                    if (success)
                    {
                        this.canBuy = this.liezhuanXiaoguan.buyCount < buyCount.liezhuanGuanQiaCount;
                        this.SetButtonActive(this.liezhuanXiaoguan.leaveCount, this.liezhuanXiaoguan.power);
                        SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
                        if (this.UpdateValue != null)
                        {
                            this.UpdateValue();
                        }
                    }
                }, null);
            }, false, "ui_com_yuanbao1");
        }
    }

    /// <summary>
    /// Shared close path for AfterReloadValue and clicks on the shadow background.
    /// </summary>
    private void OnCloseClick(GameObject sender)
    {
        base.ReturnBack(sender, null);
    }

    /// <summary>
    /// A click on the shadow behind the window closes it through OnCloseClick.
    /// </summary>
    protected override void DoAfterEnable()
    {
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(new Action<GameObject>(this.OnCloseClick));
    }
}
