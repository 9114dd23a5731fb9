/*
 * Drives the saodang window for one of four stage kinds chosen by ESaodangType: pve, hengsao,
 * qunxiong or liezhuan. DoInitShow stores the stage objects and a caller callback from its
 * parameters, caches two list assets, then fills counts, buttons and the formation's heroes.
 * SetButtonActive, fed by CalcSaodangCount, writes the cost labels and picks which of the single,
 * ten and reset buttons show. The click handlers run checks, send the HTTP request and pass the
 * BattleEndResp to LoadValue, which redraws everything and calls OnBackChange. Buying extra
 * attempts through reset exists only for pve and liezhuan.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LocalUtils;


public class saodangUIManager : UIManager {
    private const string groupName = "saodang";

    public BattleEndItemList itemList = null;
    public BattleEndWuJiangList wujiangList = null;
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
    /// Selects which stage fields below are in use; DoInitShow assigns only the ones for this type,
    /// so the others stay null and every branch must test the type first.
    /// </summary>
    private ESaodangType saodangType;
    private XiaoGuan pveXiaoguan = null;
    private LieZhuanXiaoGuan liezhuanXiaoguan = null;
    private HengSaoXiaoGuanInfo hengsaoXiaoguan = null;
    private HengSaoDaGuanInfo hengsaoDaguan = null;
    private QunXiongXiaoGuanInfo qunxiongXiaoguan = null;
    private QunXiongDaGuanInfo qunxiongDaguan = null;

    private BattleEndResp battleEndResp = null;
    private string wujiangName;
    private Action OnBackChange = null;

    /// <summary>
    /// Set by each SetButtonActive call; the ten-run handlers use it for the usage counts they
    /// record, so it must be current before those clicks.
    /// </summary>
    int maxSaoDangCount;
    /// <summary>
    /// Enables the reset button; InitValue and the reset success callbacks refresh it, and it stays
    /// false for hengsao and qunxiong.
    /// </summary>
    bool canBuy;

  
    /// <summary>
    /// Widgets are bound by index from the container components, so these indices must match the
    /// order in which the prefab lists its labels, objects and buttons.
    /// </summary>
    protected override void InitOther() {
        ShowWindowAni = true;
        BackWindowAni = true;
        ShowShadow = true;
        resetTopWindow = true;

        var labels = GetComponent<UILabelContainer>().labels;
        var pars = GetComponent<GameObjectContainer>().pars;
        var buttons = GetComponent<UIButtonContainer>().buttons;

        itemList = pars[0].AddComponent<BattleEndItemList>();
        wujiangList = pars[1].AddComponent<BattleEndWuJiangList>();
        goAdd = pars[2];
        expAdd = labels[0];
        moneyAdd = labels[1];
        saodangTitle = labels[2];
        saodang10Title = labels[3];
        saodang = buttons[0];
        saodang10 = buttons[1];
        reset = buttons[2];
        oneCount = labels[4];
        tenCount = labels[5];
        saodanglingCount = labels[6];
    }

    
    /// <summary>
    /// Parameter layout: [0] a boxed int for the type, [1] the stage object, [2] the Action
    /// callback, [3] the daguan info for hengsao and qunxiong or the wujiang name for liezhuan; pve
    /// reads only [0] to [2].
    /// </summary>
    protected override void DoInitShow(object[] pars, Action onFinished) {
        saodangType = (ESaodangType)(int)pars[0];
        if(saodangType == ESaodangType.pve){
            pveXiaoguan = (XiaoGuan)pars[1];
        }else if(saodangType == ESaodangType.hengsao){
            hengsaoXiaoguan = (HengSaoXiaoGuanInfo)pars[1];
            hengsaoDaguan = (HengSaoDaGuanInfo)pars[3];
        }else if(saodangType == ESaodangType.qunxiong){
            qunxiongXiaoguan = (QunXiongXiaoGuanInfo)pars[1];
            qunxiongDaguan = (QunXiongDaGuanInfo)pars[3];
        }else if(saodangType == ESaodangType.liezhuan){
            liezhuanXiaoguan = (LieZhuanXiaoGuan)pars[1];
            wujiangName = (string)pars[3];
        }

        OnBackChange = (Action)pars[2];

        var assets = new List<string>();
        AddAsset(assets, "ui_win_battleend_itemContent");
        AddAsset(assets, "ui_win_battleend_wujiangContent");
        
        // Filling the window waits for the two content assets to be cached, and onFinished is
        // called last so the show continues only after the lists are built.
        ObjectCache.instance.CacheAssets(null, () => {
            InitValue();
            goAdd.SetActive(false);
            InitWujiangList(HttpWrapper.instance.BattleFormation.wuJiangs);

            onFinished();
        }, assets.ToArray());
    }

    /// <summary>
    /// Recomputes canBuy and the buttons from the stored stage data; it is also bound to
    /// TopWindowContent updates and handed to CheckSaodangling as a callback, so it runs again
    /// whenever those fire.
    /// </summary>
    void InitValue() {
        var buyCount = HttpWrapper.instance.SysInfo.CurrentVIPBuyCount;

        if(saodangType == ESaodangType.pve){
            // Reset can be bought while the bought count is below the VIP allowance, e.g. buyCount
            // 1 with pveGuanQiaCount 2 gives true, and 2 with 2 gives false.
            canBuy = pveXiaoguan.buyCount < buyCount.pveGuanQiaCount;
            SetButtonActive(pveXiaoguan.leaveCount, pveXiaoguan.power);
        }else if(saodangType == ESaodangType.hengsao){
            canBuy = false;
            SetButtonActive(hengsaoDaguan.leaveCount, hengsaoDaguan.power);
        }else if(saodangType == ESaodangType.qunxiong){
            canBuy = false;
            SetButtonActive(qunxiongDaguan.leaveCount, qunxiongDaguan.power);
        }else if(saodangType == ESaodangType.liezhuan){
            canBuy = liezhuanXiaoguan.buyCount < buyCount.liezhuanGuanQiaCount;
            SetButtonActive(liezhuanXiaoguan.leaveCount, liezhuanXiaoguan.power);
        }
    }
    /// <summary>
    /// A reload of values closes the window instead of refreshing it in place.
    /// </summary>
    public override void AfterReloadValue()
    {
        OnCloseClick(this.gameObject);
    }
    /// <summary>
    /// While enabled, top window refreshes call InitValue so counts and buttons follow changes in
    /// power or items.
    /// </summary>
    protected override void DoEnable() {
        TopWindowContent.instance.BindUpdateOther(InitValue);
    }

    /// <summary>
    /// Clears the binding so a hidden window no longer receives those updates.
    /// </summary>
    protected override void DeActive() {
        TopWindowContent.instance.BindUpdateOther(null);
    }
    

    protected override void DoShowUI() {
        wujiangList.Reposition();
    }

    #region 按钮

    /// <summary>
    /// The ten-run label shows maxSaoDangCount and its total power, e.g. a max of 4 at 6 power each
    /// shows 24; when the max is 0 the single-run label and cost also show 0.
    /// </summary>
    private void SetButtonActive(int leaveCount, int needPower) {
        maxSaoDangCount = CalcSaodangCount(leaveCount, needPower);

        saodang10Title.text = string.Format(Localization.instance.Get("saodangTitle"), maxSaoDangCount);
        tenCount.text = (needPower * maxSaoDangCount).ToString();

        if (maxSaoDangCount > 0) {
            saodangTitle.text = string.Format(Localization.instance.Get("saodangTitle"), 1);
            oneCount.text = needPower.ToString();
        } else {
            saodangTitle.text = string.Format(Localization.instance.Get("saodangTitle"), 0);
            oneCount.text = "0";
        }

        // With attempts left both run buttons show; hengsao with none keeps them visible but
        // passes false to ButtonHelper and shows no reset; other types with none hide both and
        // show reset, passing canBuy to ButtonHelper.
        if (leaveCount > 0) {
            reset.gameObject.SetActive(false);
            saodang.gameObject.SetActive(true);
            saodang10.gameObject.SetActive(true);
        } else if(saodangType == ESaodangType.hengsao) {
            reset.gameObject.SetActive(false);
            saodang.gameObject.SetActive(true);
            saodang10.gameObject.SetActive(true);

            ButtonHelper.SetButtonActive(saodang, false, true);
            ButtonHelper.SetButtonActive(saodang10, false, true);
        }else{
            reset.gameObject.SetActive(true);
            ButtonHelper.SetButtonActive(reset, canBuy, true);
            saodang.gameObject.SetActive(false);
            saodang10.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 计算扫荡次数
    /// </summary>
    /// <param name="leaveCount">关卡剩余数</param>
    /// <param name="needPower">每次消耗体力</param>
    /// <returns>可扫荡次数</returns>
    private int CalcSaodangCount(int leaveCount, int needPower) {
        // Takes the smallest of the saodangling count, leaveCount, whole runs affordable with
        // current power, and 10. Example: 7 saodangling, 5 left, power 24 at 6 each gives min(7,
        // 5) = 5, then 24 / 6 = 4, so 4. It also writes the saodangling label as a side effect.
        var saodanglingInfo = CheckStatusHelper.saodangling;

        // A missing or non-positive saodangling count returns 0 at once and shows 0.
        if (saodanglingInfo == null || saodanglingInfo.count <= 0) {
            saodanglingCount.text = "0";
            return 0;
        } else {
            saodanglingCount.text = saodanglingInfo.count.ToString();
        }

        var count = saodanglingInfo.count >= leaveCount ? leaveCount : saodanglingInfo.count;

        int validCount = HttpWrapper.instance.PlayerInfo.power / needPower;
        if (validCount < count) {
            count = validCount;
        }

        // Caps the result at 10, the most the ten-run request asks for.
        if (count > 10) {
            count = 10;
        }
        return count;
    }

    #endregion


    #region 武将、道具

    /// <summary>
    /// Builds display entries from the current formation with old and new level equal, so the list
    /// shows the heroes before any run without a level change.
    /// </summary>
    private void InitWujiangList(List<FormationPos> formation) {
        List<BattleEndWuJiang> hero = new List<BattleEndWuJiang>();
        foreach (var f in formation) {
            var wujiang = HttpWrapper.instance.GetWuJiang(f.wuJiang);
            BattleEndWuJiang temp = new BattleEndWuJiang
            {
                name = wujiang.name,
                newLevel = wujiang.level,
                oldLevel = wujiang.level,
                star = wujiang.star
            };
            hero.Add(temp);
        }

        wujiangList.UpdateList(hero, 0);
    }

    private void LoadWujiangList(BattleEndResp x) {
        wujiangList.UpdateList(x.wuJiangs, 0);
        wujiangList.Reposition();
    }

    private void LoadItemList(BattleEndResp x) {
        itemList.UpdateList(x.items, 0);
        itemList.Reposition();
    }

    #endregion


    #region 操作
    
    /// <summary>
    /// Stores the response, shows experience and money gains, and recomputes the buttons from the
    /// response's leaveCount and needPower rather than from the stage object.
    /// </summary>
    private void LoadValue(BattleEndResp resp) {
        battleEndResp = resp;
        goAdd.SetActive(true);
        expAdd.text = battleEndResp.playerExpAdd.ToString();
        moneyAdd.text = battleEndResp.moneyAdd.ToString();

        SetButtonActive(battleEndResp.leaveCount, battleEndResp.needPower);

        LoadWujiangList(battleEndResp);
        LoadItemList(battleEndResp);

        // The level effect is broadcast only when the player's level went up in this run.
        if (resp.playerNewLevel > resp.playerOldLevel) {
            MsgCenterT<int>.instance.Broadcast((int)TopwindowMSG.PlayLevelEffect, null);
        }

        TopWindowContent.instance.UpdateValue();

        // Lets the opener refresh its own view after each run.
        if(OnBackChange != null){
            OnBackChange();
        }
    }

    
  
    /// <summary>
    /// Hengsao and qunxiong check attempts left on the daguan info, not on the xiaoguan.
    /// </summary>
    private bool CheckHengsaoLeaveCount() {
        return CheckStatusHelper.CheckLeaveCount(hengsaoDaguan.leaveCount);
    }
    private bool CheckQunXiongLeaveCount() {
        return CheckStatusHelper.CheckLeaveCount(qunxiongDaguan.leaveCount);
    }
    /// <summary>
    /// Checks run in order and stop at the first failure: leave count (hengsao and qunxiong only),
    /// power for one run, then saodangling with InitValue as its callback; only then are one run's
    /// power and one saodangling recorded and a request for 1 sent.
    /// </summary>
    private void OnSaoDangClick(GameObject sender){
        if(saodangType ==ESaodangType.pve){
            if (TopWindowContent.instance.CheckPower(pveXiaoguan.power)) {
                if (CheckStatusHelper.CheckSaodangling(InitValue)) {
                    TDGAItem.OnUse("Power", pveXiaoguan.power);
                    TDGAItem.OnUse("SaoDangLing", 1);

                    HttpWrapper.instance.PVESaoDang(pveXiaoguan.daguanID, pveXiaoguan.id, 1, delegate(BattleEndResp resp) {
                        LoadValue(resp);
                    });
                }
            }
        }else if(saodangType == ESaodangType.hengsao){
            if (CheckHengsaoLeaveCount()) {
                if (TopWindowContent.instance.CheckPower(hengsaoDaguan.power)) {
                    if (CheckStatusHelper.CheckSaodangling(InitValue)) {

                        TDGAItem.OnUse("Power", hengsaoDaguan.power);
                        TDGAItem.OnUse("SaoDangLing", 1);
                     
                        HttpWrapper.instance.HengSaoSaoDang(hengsaoDaguan.id, hengsaoXiaoguan.id, 1, delegate(BattleEndResp resp)
                        {
                            LoadValue(resp);
                        });
                    }
                }
            }
        }else if(saodangType == ESaodangType.qunxiong){
            if (CheckQunXiongLeaveCount()) {
                if (TopWindowContent.instance.CheckPower(qunxiongDaguan.power)) {
                    if (CheckStatusHelper.CheckSaodangling(InitValue)) {

                        TDGAItem.OnUse("Power", qunxiongDaguan.power);
                        TDGAItem.OnUse("SaoDangLing", 1);

                        HttpWrapper.instance.QunXiongSaoDang(qunxiongDaguan.id, qunxiongXiaoguan.id, 1, delegate(BattleEndResp resp) {
                            LoadValue(resp);
                        });
                    }
                }
            }
        }else if(saodangType == ESaodangType.liezhuan){
            if (TopWindowContent.instance.CheckPower(liezhuanXiaoguan.power)) {
                if (CheckStatusHelper.CheckSaodangling(InitValue)) {

                    TDGAItem.OnUse("Power", liezhuanXiaoguan.power);
                    TDGAItem.OnUse("SaoDangLing", 1);

                    HttpWrapper.instance.LieZhuanSaoDang(wujiangName, liezhuanXiaoguan.xiaoguanId, 1, delegate(BattleEndResp resp) {
                        LoadValue(resp);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Requests 10 runs but records power and saodangling usage for maxSaoDangCount, and gates on
    /// the single-run power cost; each success shows resp.count from the response in a floating
    /// message for 3 seconds before LoadValue.
    /// </summary>
    private void OnSaoDang10Click(GameObject sender) {
        var loc = Localization.instance;

        if(saodangType == ESaodangType.pve){
            if (TopWindowContent.instance.CheckPower(pveXiaoguan.power)) {
                if (CheckStatusHelper.CheckSaodangling(InitValue)) {

                    TDGAItem.OnUse("Power", pveXiaoguan.power*maxSaoDangCount);
                    TDGAItem.OnUse("SaoDangLing", maxSaoDangCount);

                    HttpWrapper.instance.PVESaoDang(pveXiaoguan.daguanID, pveXiaoguan.id, 10, delegate(BattleEndResp resp) {
                        FloatView.instance.Show(string.Format(loc.Get("saodangCount"), resp.count), true, 3f);
                        LoadValue(resp);
                    });
                }
            }
        }else if(saodangType == ESaodangType.hengsao){
            if (CheckHengsaoLeaveCount()) {
                if (TopWindowContent.instance.CheckPower(hengsaoDaguan.power)) {
                    if (CheckStatusHelper.CheckSaodangling(InitValue)) {

                        TDGAItem.OnUse("Power", hengsaoDaguan.power * maxSaoDangCount);
                        TDGAItem.OnUse("SaoDangLing", maxSaoDangCount);

                        HttpWrapper.instance.HengSaoSaoDang(hengsaoDaguan.id, hengsaoXiaoguan.id, 10, delegate(BattleEndResp resp)
                        {
                            FloatView.instance.Show(string.Format(loc.Get("saodangCount"), resp.count), true, 3f);
                            LoadValue(resp);
                        });
                    }
                }
            }
        }else if(saodangType == ESaodangType.qunxiong){
            if (CheckQunXiongLeaveCount()) {
                if (TopWindowContent.instance.CheckPower(qunxiongDaguan.power)) {
                    if (CheckStatusHelper.CheckSaodangling(InitValue)) {

                        TDGAItem.OnUse("Power", qunxiongDaguan.power * maxSaoDangCount);
                        TDGAItem.OnUse("SaoDangLing", maxSaoDangCount);

                        HttpWrapper.instance.QunXiongSaoDang(qunxiongDaguan.id, qunxiongXiaoguan.id, 10, delegate(BattleEndResp resp) {
                            FloatView.instance.Show(string.Format(loc.Get("saodangCount"), resp.count), true, 3f);
                            LoadValue(resp);
                        });
                    }
                }
            }
        }else if(saodangType == ESaodangType.liezhuan){
            if (TopWindowContent.instance.CheckPower(liezhuanXiaoguan.power)) {
                if (CheckStatusHelper.CheckSaodangling(InitValue)) {

                    TDGAItem.OnUse("Power", liezhuanXiaoguan.power * maxSaoDangCount);
                    TDGAItem.OnUse("SaoDangLing", maxSaoDangCount);

                    HttpWrapper.instance.LieZhuanSaoDang(wujiangName, liezhuanXiaoguan.xiaoguanId, 10, delegate(BattleEndResp resp) {
                        FloatView.instance.Show(string.Format(loc.Get("saodangCount"), resp.count), true, 3f);
                        LoadValue(resp);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Only pve and liezhuan are handled; other types do nothing. After the buy-count and gold
    /// checks, a confirmation shows remaining buys, e.g. an allowance of 3 with 1 bought shows 2 of
    /// 3.
    /// </summary>
    private void OnResetClick(GameObject sender) {
        var loc = Localization.instance;
        var buyCount = HttpWrapper.instance.SysInfo.CurrentVIPBuyCount;
        if(saodangType == ESaodangType.pve){
            if (CheckStatusHelper.CheckPVEBuyCount(pveXiaoguan.buyCount)) {
                if (TopWindowContent.instance.CheckGold(pveXiaoguan.gold)) {
                    var _count = buyCount.pveGuanQiaCount;

                    ShowBuyCountAlertView(loc.Get("BuyTitle"), string.Format(loc.Get("PVEBuyHint"), _count - pveXiaoguan.buyCount, _count), pveXiaoguan.gold, loc.Get("cancel"), null, loc.Get("sure"), delegate {
                        TDGAItem.OnPurchase(string.Format("BuyPVECount_{0}_{1}",pveXiaoguan.daguanID, pveXiaoguan.id), 1, pveXiaoguan.gold);

                        // On success canBuy and the buttons are recomputed from the stored stage
                        // object, then the top window and the opener are refreshed; on failure
                        // nothing changes.
                        HttpWrapper.instance.BuyPVECount(pveXiaoguan.daguanID, pveXiaoguan.id, delegate(bool success) {
                            if (success) {
                                canBuy = pveXiaoguan.buyCount < buyCount.pveGuanQiaCount;
                                SetButtonActive(pveXiaoguan.leaveCount, pveXiaoguan.power);

                                TopWindowContent.instance.UpdateValue();

                                if(OnBackChange != null){
                                    OnBackChange();
                                }
                            }
                        });
                    }, false, "ui_com_yuanbao1");
                }
            }
        }else if(saodangType == ESaodangType.liezhuan){
            if (CheckStatusHelper.CheckLieZhuanBuyCount(liezhuanXiaoguan.buyCount)) {
                if (TopWindowContent.instance.CheckGold(liezhuanXiaoguan.buyMoney)) {
                    var _count = buyCount.liezhuanGuanQiaCount;

                    ShowBuyCountAlertView(loc.Get("BuyTitle"), string.Format(loc.Get("LieZhuanBuyHint"), _count - liezhuanXiaoguan.buyCount, _count), liezhuanXiaoguan.buyMoney, loc.Get("cancel"), null, loc.Get("sure"), delegate {
                        TDGAItem.OnPurchase(string.Format("BuyLieZhuanCount_{0}_{1}", liezhuanXiaoguan.wuJiang, liezhuanXiaoguan.xiaoguanId), 1, liezhuanXiaoguan.buyMoney);

                        HttpWrapper.instance.BuyLieZhuanCount(wujiangName, liezhuanXiaoguan.xiaoguanId, delegate(bool success) {
                            if (success) {
                                canBuy = liezhuanXiaoguan.buyCount < buyCount.liezhuanGuanQiaCount;
                                SetButtonActive(liezhuanXiaoguan.leaveCount, liezhuanXiaoguan.power);

                                TopWindowContent.instance.UpdateValue();

                                if(OnBackChange != null){
                                    OnBackChange();
                                }
                            }
                        });
                    }, false, "ui_com_yuanbao1");
                }
            }
        }
    }

    /// <summary>
    /// Shared by AfterReloadValue and the shadow background click, so any of them returns from the
    /// window.
    /// </summary>
    private void OnCloseClick(GameObject sender) {
        ReturnBack(sender);
    }

    #endregion


    /// <summary>
    /// Clicking the shadow behind the window closes it.
    /// </summary>
    protected override void DoAfterEnable() {
        Shadow.instance.BindBackgroundClickAction(OnCloseClick);
    }
}
