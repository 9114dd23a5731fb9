/*
 * Loads the arena state before the screen shows, in three nested steps. The wrapper's PVP info
 * comes first, then the ladder reply with the top ranks and rivals, then the "PVP" group of item
 * prefabs is cached. Only after all three does the screen fill both lists and the labels and call
 * onFinished. The PVPInfo kept from the first reply is read by the label refresh, the cooldown
 * coroutine and the challenge, reset and purchase handlers. While enabled, message 28 stores the
 * opponent and message 116 moves to the battle window with it, so 28 has to come first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arena ladder: the player's rank, challenges left and cooldown, the top twenty and the recent
/// rivals (each opens its detail), the opponent picker, the arena team and the rank rewards. The
/// battle a detail screen starts opens from here (messages 28 and 116), as on the HuBao screen.
/// </summary>
public class pvpUIManager : BaseUIManager
{
    /// <summary>
    /// The same name is used by CacheAssets in DoInitShow and ClearGroup in DeActive, so DeActive
    /// names exactly the group this screen cached into.
    /// </summary>
    private const string groupName = "PVP";
    // 排行榜显示前二十名
    private const int rankCount = 20;

    /// <summary>
    /// This and the fields below are public, but InitOther overwrites each one from the containers,
    /// so values set in the inspector do not survive.
    /// </summary>
    public PVPLadderRankList rankList;
    public PVPHostilityList hostilityList;
    public UILabel rank;
    public UILabel leaveCount;
    public UILabel fight;
    public UILabel cdTime;
    public UILabel resetCDMoney;
    public GameObject cdObj;

    /// <summary>
    /// Null until GetPVPInfo replies; LoadValue, ShowCD and every click handler dereference it, so
    /// they throw if used before DoInitShow's first step.
    /// </summary>
    private PVPInfo pvpInfo;
    /// <summary>
    /// Set only by message 28 and kept afterwards; LevelLoaded reads its id, name and head texture,
    /// so a 116 with no earlier 28 throws NullReferenceException.
    /// </summary>
    private PlayerBaseInfo oppInfo;

    protected override void InitOther()
    {
        resetTopWindow = true;

        // The indexes follow the prefab's container order: labels 0 to 4, pars 0 to 6, and the
        // first button list and 3D effect; a container with fewer entries makes these lookups
        // throw.
        var labels = GetComponent<UILabelContainer>().labels;
        var pars = GetComponent<GameObjectContainer>().pars;
        var buttonLists = GetComponent<ButtonListContainer>().buttonLists;
        var ui3dFxs = GetComponent<UI3DFxContainer>().ui3dFx;

        mainFx = ui3dFxs[0];
        bottomList = buttonLists[0];
        zhaoXiangHint = pars[0];
        pvpHint = pars[1];
        freeLookForHint = pars[2];
        huoDongHint = pars[3];
        rankList = pars[4].AddComponent<PVPLadderRankList>();
        hostilityList = pars[5].AddComponent<PVPHostilityList>();
        cdObj = pars[6];

        rank = labels[0];
        leaveCount = labels[1];
        fight = labels[2];
        cdTime = labels[3];
        resetCDMoney = labels[4];

        // Both lists hand the tapped row back here, and each detail window then gets the shared
        // pvpInfo together with that row.
        rankList.OnDetailClick = OnRankDetail;
        hostilityList.OnDetailClick = OnHostilityDetail;
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // The reply is the cached arena info, so buying counts and resetting the cooldown update
        // the same object.
        SingletonBehaviour<HttpWrapper>.instance.GetPVPInfo(delegate(PVPInfo info)
        {
            pvpInfo = info;
            // Passes 0 and rankCount; of the reply only first20 and hostilities are used.
            SingletonBehaviour<HttpWrapper>.instance.InitPVPLadder(0, rankCount, delegate(PVPInitResp resp)
            {
                // The lists are filled only inside this callback, after "ui_item_pvpladderrank"
                // and "ui_item_pvphositility" were requested for the group.
                SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, delegate
                {
                    rankList.UpdateList(resp.first20);
                    hostilityList.UpdateList(resp.hostilities);
                    LoadValue();
                    // onFinished may be null here; when given, it runs only after the info, ladder
                    // and cache callbacks have all arrived.
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                }, "ui_item_pvpladderrank", "ui_item_pvphositility");
            }, null);
        });
    }

    public override void AfterReloadValue()
    {
        // Refreshes from the pvpInfo already held, without a new request.
        LoadValue();
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();
        // The lists are laid out after the base show.
        rankList.Reposition();
        hostilityList.Reposition();
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        // Each Subscribe has an Unsubscribe in DoDisable with the same id and method; delegates
        // over the same method and instance compare equal, which lets the removal match.
        MsgCenterT<int>.instance.Subscribe(28, SetOppInfo);
        MsgCenterT<int>.instance.Subscribe(116, LevelLoaded);
        SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2f);
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        MsgCenterT<int>.instance.Unsubscribe(28, SetOppInfo);
        MsgCenterT<int>.instance.Unsubscribe(116, LevelLoaded);
    }

    protected override void DeActive()
    {
        SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName, false);
    }

    void LoadValue()
    {
        rank.text = pvpInfo.rank.ToString();
        // For example, leaveCount 3 and totalCount 5 give "3/5".
        leaveCount.text = string.Format("{0}/{1}", pvpInfo.leaveCount, pvpInfo.totalCount);
        // Shows the fight value of the arena team (PVPBattleFormation), so it changes after
        // OnFormationClick saves a new team.
        fight.text = SingletonBehaviour<HttpWrapper>.instance.GetFormationFight(SingletonBehaviour<HttpWrapper>.instance.PVPBattleFormation).ToString();
        resetCDMoney.text = pvpInfo.resetCDMoney.ToString();
        // Unity's string form of StopCoroutine stops only coroutines started by name, which is how
        // ShowCD is started; without it each refresh would add another loop writing the same
        // label.
        StopCoroutine("ShowCD");
        StartCoroutine("ShowCD");
    }

    /// <summary>
    /// nextFightTime is the cooldown left in milliseconds; the wrapper's timer counts it down.
    /// </summary>
    IEnumerator ShowCD()
    {
        // The value is re-read every second and never lowered here; if it is already 0 or less,
        // the loop is skipped and the timer is hidden at once.
        while (pvpInfo.nextFightTime > 0)
        {
            cdObj.SetActive(true);
            TimeSpan time = TimeSpan.FromMilliseconds(pvpInfo.nextFightTime);
            // TotalMinutes is not wrapped at an hour: 125000 ms gives "02:05", and 3900000 ms
            // gives "65:00".
            cdTime.text = string.Format("{0:D2}:{1:D2}", (int)time.TotalMinutes, time.Seconds);
            yield return new WaitForSeconds(1);
        }
        cdObj.SetActive(false);
    }

    private void SetOppInfo(object obj)
    {
        oppInfo = obj as PlayerBaseInfo;
    }

    private void LevelLoaded(object obj)
    {
        // obj has to be an object[] holding the Soldier[] at 0 and the Action at 1; any other
        // shape makes the casts throw.
        Soldier[] soldiers = (Soldier[])((object[])obj)[0];
        Action action = (Action)((object[])obj)[1];
        TransTo(gameObject, "ui_win_pvpbattle", new object[] { soldiers, oppInfo.playerID, oppInfo.playerName, oppInfo.headTexture }, true, () =>
        {
            // The action runs before the loading screen is hidden.
            action();
            SingletonBehaviour<BattleLoading>.instance.Hide();
        });
    }

    private void OnRankDetail(PlayerBaseInfo info)
    {
        ShowWindow(gameObject, "ui_win_pvprankdetail", new object[] { pvpInfo, info }, true);
    }

    private void OnHostilityDetail(Hostility hostility)
    {
        ShowWindow(gameObject, "ui_win_pvphostilitydetail", new object[] { pvpInfo, hostility }, true);
    }

    /// <summary>
    /// With no challenge left a purchase is offered while the server allows one; during the
    /// cooldown the challenge resets it first.
    /// </summary>
    private void OnTiaoZhanClick(GameObject sender)
    {
        // The count is checked before the cooldown: leaveCount 0 with 30000 ms left takes the
        // purchase path, leaveCount 2 with 30000 ms left resets the cooldown, and leaveCount 2
        // with 0 ms opens the detail window.
        if (pvpInfo.leaveCount <= 0)
        {
            if (pvpInfo.canBuy)
            {
                // When CheckGold returns false, nothing more is done here.
                if (SingletonBehaviour<TopWindowContent>.instance.CheckGold(pvpInfo.buyMoney))
                {
                    // The success flag is ignored; the labels and top bar refresh either way.
                    SingletonBehaviour<HttpWrapper>.instance.BuyPvpCount(delegate(bool success)
                    {
                        LoadValue();
                        SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
                    }, null);
                }
            }
            else
            {
                // No purchase is allowed, so only the localized "pvpleavecountnotenough" text is
                // shown.
                SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("pvpleavecountnotenough"), true, 3f);
            }
        }
        else if (pvpInfo.nextFightTime > 0)
        {
            // The tap pays for the reset instead of starting a fight; a further tap is needed to
            // open the detail window.
            OnResetCDClick(sender);
        }
        else
        {
            ShowWindow(gameObject, "ui_win_pvpdetail", new object[] { pvpInfo }, true);
        }
    }

    private void OnResetCDClick(GameObject sender)
    {
        if (SingletonBehaviour<TopWindowContent>.instance.CheckGold(pvpInfo.resetCDMoney))
        {
            SingletonBehaviour<HttpWrapper>.instance.PVPResetCD(delegate(bool success)
            {
                // LoadValue restarts ShowCD, which hides the timer once nextFightTime has reached
                // 0.
                LoadValue();
                SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
            }, null);
        }
    }

    /// <summary>
    /// The team window saves the arena team (not the campaign one) and closes.
    /// </summary>
    private void OnFormationClick(GameObject sender)
    {
        // wuJiangs has to hold four strings at indexes 0 to 3; the casts throw on anything else.
        Action<object[]> onSave = delegate(object[] wuJiangs)
        {
            SingletonBehaviour<HttpWrapper>.instance.PVPChangeFormation((string)wuJiangs[0], (string)wuJiangs[1], (string)wuJiangs[2], (string)wuJiangs[3], delegate
            {
                // After the server call returns, ReturnBack is given the current uiManager's
                // object, then the labels are refreshed so the fight value follows the new team.
                ReturnBack(SingletonBehaviour<UIController>.instance.uiManager.gameObject, delegate
                {
                    LoadValue();
                });
            }, null);
        };
        // Passes the current arena formation, the save action, the localized "sure" text and null.
        ShowWindow(gameObject, "ui_win_pveformation", new object[] { SingletonBehaviour<HttpWrapper>.instance.PVPBattleFormation, onSave, Localization.instance.Get("sure"), null }, true);
    }

    private void OnRewardClick(GameObject sender)
    {
        // The window gets this value as pars[0]; rankrewardUIManager casts its pars[0] to
        // RankRewardListResp.
        ShowWindow(gameObject, "ui_win_rankreward", new object[] { SingletonBehaviour<HttpWrapper>.instance.GetPVPReward() }, true);
    }
}
