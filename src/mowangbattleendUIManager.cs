/*
 * Battle-end screen for this mode. DoInitShow reads the first enemy's bloodLoss, sends it through
 * HttpWrapper.MoWangBattleEnd, and the reply callback runs LoadValue, which fills the shared
 * result panel, plays a win or failure sound and shows the damage total. The fight button starts
 * another round only when the cached MoWangResp passes the time and remaining-count checks, then
 * shows a loading screen, returns to the main UI and sends the four formation slots as a
 * StartMoWangReq.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class mowangbattleendUIManager : BattleEndManager
{
    public UILabel hurt;

    private MoWangBattleEndResp battleResp;

    protected override void InitOther()
    {
        base.InitOther();

        List<UILabel> labels = GetComponent<UILabelContainer>().labels;

        // Needs at least one label in the container; index 0 becomes the damage label.
        hurt = labels[0];
    }

    private void LoadValue(MoWangBattleEndResp battleResp,Action onFinished)
    {
        // Result info comes from the reply's formation wuJiang names; onFinished goes to the base
        // loader and is not called here directly.
        battleEndRespInfo = GetBattleEndResp(true, battleResp.moWangResp.formation.wuJiangs.ConvertAll<string>(f => f.wuJiang));

        base.LoadBattleEndValue(battleEndRespInfo, onFinished);

        // Only a successful reply shows totalHurt; a failed one shows 0 whatever value was sent.
        if (battleResp.success)
        {
            SingletonBehaviour<AudioManager>.instance.PlayUI("music_win");

            hurt.text = battleResp.totalHurt.ToString();
        }
        else
        {
            SingletonBehaviour<AudioManager>.instance.PlayUI("music_failure");

            hurt.text = "0";
        }
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        info = (BattleEndInfo)pars[0];

        // Only the first enemy's bloodLoss is sent, so enemyInfo needs at least one entry.
        int totalHurt = info.enemyInfo[0].bloodLoss;

        SingletonBehaviour<HttpWrapper>.instance.MoWangBattleEnd(totalHurt, (resp) =>
        {
            battleResp = resp;

            LoadValue(battleResp, onFinished);
        });
    }

    /// <summary>
    /// Expects four entries in slot order; fewer throws IndexOutOfRangeException and a non-string
    /// entry fails the cast.
    /// </summary>
    private void DoFight(object[] wuJiangs)
    {

        string wj1 = (string)wuJiangs[0];
        string wj2 = (string)wuJiangs[1];
        string wj3 = (string)wuJiangs[2];
        string wj4 = (string)wuJiangs[3];

        StartMoWangReq req = new StartMoWangReq();
        req.wuJiang1 = wj1;
        req.wuJiang2 = wj2;
        req.wuJiang3 = wj3;
        req.wuJiang4 = wj4;
		SingletonBehaviour<TalkingData>.instance.MissionId = "PVE_MoWang_Zhangjiao";
		SingletonBehaviour<HttpWrapper>.instance.StartLevel<StartMoWangReq>("startMoWang", req);
    }

    private void DoFormationFight(object[] wuJiangs)
    {
        // Order matters: loading screen first, then ReturnBack with argument 2, and the fight
        // request is sent only from that callback.
        SingletonBehaviour<BattleLoading>.instance.ResetShow(delegate
        {
            ReturnBack(SingletonBehaviour<UIController>.instance.uiManager.gameObject, 2, delegate
            {
                DoFight(wuJiangs);
            });
        });
    }

    void OnFightClick(GameObject sender)
    {
        // Short-circuit: when InTheBattleTime fails, CheckLeaveCount is never evaluated.
        if (InTheBattleTime() && CheckLeaveCount())
        {
            var formation = SingletonBehaviour<HttpWrapper>.instance.MoWangFormation;

            DoFormationFight(new object[] { formation.checkWuJiangName(1), formation.checkWuJiangName(2), formation.checkWuJiangName(3), formation.checkWuJiangName(4) });
        }
    }

    MoWangResp moWangResp
    {
        // Fetched from HttpWrapper on every access rather than stored, so each check reads the
        // current cached reply.
        get { return SingletonBehaviour<HttpWrapper>.instance.GetMoWangResp(); }
    }

    bool CheckLeaveCount()
    {
        return CheckStatusHelper.CheckLeaveCount(moWangResp.leaveCount);
    }

    bool InTheBattleTime()
    {
        // A false timesup blocks the fight and shows the localized mowangtime message; only a true
        // timesup returns true.
        if (!moWangResp.timesup)
        {
            SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("mowangtime"), true, 3);

            return false;
        }

        return true;
    }
}
