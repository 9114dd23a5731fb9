/*
 * DoInitShow caches the MoWang asset group, adds the bottom activity view, fills the labels from
 * HttpWrapper's MoWang response and loads the rank list before calling onFinished. A fight runs in
 * steps: the fight click checks time and attempts and opens the team window with OnFormationFight
 * as its callback. That callback closes the team window under the loading screen and sends
 * StartMoWangReq. The loaded level then arrives as message 116, which LevelLoaded turns into the
 * battle window. Buff purchases and reloads re-read the same response through LoadValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// World boss screen: the event time, attempts and rank, the two paid buffs, the damage ranking
/// (a row opens mowangrankdetail) and the fight, whose team comes from pveformation.
/// </summary>
public class mowangUIManager : UIManager
{
    /// <summary>
    /// This is the ObjectCache group filled in DoInitShow and cleared in DeActive, so the screen's
    /// cached assets are held only between those two calls.
    /// </summary>
    private const string groupName = "MoWang";

    public UILabel time;
    public UILabel myRank;
    public UILabel leaveCount;
    public UILabel buff;
    public UILabel attackMoney;
    public UILabel lifeMoney;
    public MoWangRankList rankList;

    private GameObject ruleObj;

    protected override void InitOther()
    {
        resetTopWindow = true;

        var labels = GetComponent<UILabelContainer>().labels;
        var pars = GetComponent<GameObjectContainer>().pars;

        time = labels[0];
        myRank = labels[1];
        leaveCount = labels[2];
        buff = labels[3];
        attackMoney = labels[4];
        lifeMoney = labels[5];
        rankList = pars[0].AddComponent<MoWangRankList>();
        rankList.OnDetailClick = OnRankDetail;
    }

    /// <summary>
    /// Read from HttpWrapper on every access, so LoadValue and the checks use whatever response
    /// HttpWrapper holds at that moment.
    /// </summary>
    MoWangResp moWangResp
    {
        get { return SingletonBehaviour<HttpWrapper>.instance.GetMoWangResp(); }
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // The bottom view, the labels and the rank list are set up only after the group's assets
        // are cached, including ui_item_mowangrank for the rank rows. onFinished then waits for
        // the rank reply as well.
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, delegate
        {
            HuoDongBottomView.Show(gameObject.GetComponentInChildren<UIPanel>().gameObject, EHuoDongType.MoWang);
            LoadValue();
            // 排行榜显示前十名
            SingletonBehaviour<HttpWrapper>.instance.GetMoWangRank(0, 10, delegate(MoWangRankResp resp)
            {
                rankList.UpdateList(resp.first10);
                if (onFinished != null)
                {
                    onFinished();
                }
            }, null);
        }, "ui_item_mowangrank");
    }

    public override void AfterReloadValue()
    {
        LoadValue();
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();
        rankList.Reposition();
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        // Subscribed in DoEnable and removed in DoDisable, so only an enabled screen turns a
        // loaded level into a battle.
        MsgCenterT<int>.instance.Subscribe(116, LevelLoaded);
        SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2f);
    }

    protected override void DoDisable()
    {
        MsgCenterT<int>.instance.Unsubscribe(116, LevelLoaded);
    }

    protected override void DeActive()
    {
        SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName, false);
    }

    void LoadValue()
    {
        MoWangResp resp = moWangResp;
        time.text = string.Format("{0}-{1}", resp.startTimeStr, resp.endTimeStr);
        // A rank of 0 or below shows as a dash.
        myRank.text = resp.myRank > 0 ? resp.myRank.ToString() : "-";
        leaveCount.text = string.Format("{0}/{1}", resp.leaveCount, resp.totalCount);
        // Example: buffValue 20 with any buff type other than None shows "+20%"; None leaves the
        // label empty.
        buff.text = resp.buffType == (int)EMoWangBuffType.None ? string.Empty : string.Format("+{0}%", resp.buffValue);
        attackMoney.text = resp.attackMoney.ToString();
        lifeMoney.text = resp.lifeMoney.ToString();
    }

    /// <summary>
    /// The payload is object[] { Soldier[], Action }; the battle opens in place of this screen.
    /// </summary>
    private void LevelLoaded(object obj)
    {
        var parArr = obj as object[];
        Soldier[] soldiers = (Soldier[])parArr[0];
        var action = (Action)parArr[1];
        // The soldiers and true are passed to ui_win_battle. Only after that transition completes
        // does the level's own action run, and then BattleLoading hides.
        TransTo(gameObject, "ui_win_battle", new object[] { soldiers, true }, true, () =>
        {
            action();
            SingletonBehaviour<BattleLoading>.instance.Hide();
        });
    }

    private void DoFight(object[] wuJiangs)
    {
        StartMoWangReq req = new StartMoWangReq();
        // The team window hands back names in slot order, and index 0 goes to wuJiang1. Fewer than
        // four entries throws here.
        req.wuJiang1 = (string)wuJiangs[0];
        req.wuJiang2 = (string)wuJiangs[1];
        req.wuJiang3 = (string)wuJiangs[2];
        req.wuJiang4 = (string)wuJiangs[3];
        SingletonBehaviour<TalkingData>.instance.MissionId = "PVE_MoWang_Zhangjiao";
        SingletonBehaviour<HttpWrapper>.instance.StartLevel<StartMoWangReq>("startMoWang", req);
    }

    /// <summary>
    /// Called by the team window; it closes before the level starts.
    /// </summary>
    private void OnFormationFight(object[] wuJiangs)
    {
        // The order is: the loading screen shows, then the window UIController currently holds
        // returns, then the level request goes out. The battle itself opens later in LevelLoaded.
        SingletonBehaviour<BattleLoading>.instance.ResetShow(delegate
        {
            ReturnBack(SingletonBehaviour<UIController>.instance.uiManager.gameObject, delegate
            {
                DoFight(wuJiangs);
            });
        });
    }

    /// <summary>
    /// When the event is closed, this shows the localized mowangtime text through FloatView and
    /// refuses the fight.
    /// </summary>
    bool InTheBattleTime()
    {
        // timesup true means the event is open.
        if (!moWangResp.timesup)
        {
            SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("mowangtime"), true, 3);
            return false;
        }
        return true;
    }

    private void OnFightClick(GameObject sender)
    {
        // InTheBattleTime runs first, so a closed event shows its notice even when no attempts are
        // left. The team window opens only when both checks pass.
        if (InTheBattleTime() && CheckStatusHelper.CheckLeaveCount(moWangResp.leaveCount))
        {
            Action<object[]> act = OnFormationFight;
            // The team window gets the boss formation, this callback, the button text and a filter
            // that accepts only entries whose isWuJiang is true.
            Func<WuJiangBase, bool> isSelected = wuJ => wuJ.isWuJiang;
            ShowWindow(gameObject, "ui_win_pveformation", new object[] { SingletonBehaviour<HttpWrapper>.instance.MoWangFormation, act, Localization.instance.Get("fight"), isSelected }, true);
        }
    }

    private void BuyBuff(EMoWangBuffType buffType)
    {
        // On success the labels are re-read from HttpWrapper and the top bar is refreshed. A
        // failed purchase changes nothing on this screen.
        SingletonBehaviour<HttpWrapper>.instance.MoWangBuff((int)buffType, delegate(bool success)
        {
            if (success)
            {
                LoadValue();
                SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
            }
        }, null);
    }

    private void OnAttackBuffClick(GameObject sender)
    {
        BuyBuff(EMoWangBuffType.Attack);
    }

    private void OnLifeBuffClick(GameObject sender)
    {
        BuyBuff(EMoWangBuffType.Life);
    }

    private void OnRankDetail(MoWangRankPlayerInfo info)
    {
        // Only the row's wuJiangs list is passed to the detail window.
        ShowWindow(gameObject, "ui_win_mowangrankdetail", new object[] { info.wuJiangs }, true);
    }

    private void OnRankRewardClick(GameObject sender)
    {
        ShowWindow(gameObject, "ui_win_rankreward", new object[] { SingletonBehaviour<HttpWrapper>.instance.GetMoWangReward() }, true);
    }

    private void OnRuleClick(GameObject sender)
    {
        // The previous rule object is passed in and the returned one is stored, so
        // OnRuleCloseClick can hide it. ruleObj stays null until the first rule click.
        ruleObj = RuleView.ShowRuleView(gameObject, ruleObj, ERuleType.MoWang);
    }

    private void OnRuleCloseClick(GameObject sender)
    {
        ruleObj.SetActive(false);
    }

    private void OnCloseBtnClick(GameObject sender)
    {
        // Passes the clicked button, not this screen's object, to ReturnBack.
        ReturnBack(sender, null);
    }
}
