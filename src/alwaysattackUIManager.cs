/*
 * Drives the AlwaysAttack screen. It fetches the mode's state from the server, places one item per
 * stage at table-defined positions, and sets the fight and restart buttons from the returned
 * flags. DoInitShow fetches the data and caches assets before LoadValue builds the view, and
 * AfterReloadValue or a successful sweep or restart runs LoadValue again. Every handler reads the
 * shared initResp, so it must be loaded before any click arrives. A fight goes through the
 * formation window: its callback starts the battle request, and the battle window opens when the
 * level-loaded message arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LocalUtils;
using LocalUtils.Animations;
using UnityEngine;

public class alwaysattackUIManager : UIManager
{

    const string groupName = "AlwaysAttack";

    public UILabel leaveCount;
    public UIButton fightBtn;
    public UIButton restartBtn;
    public UILabel fightLabel;
    public UISprite current;
    public UIScrollView scroll;
    public UIGrid grid;
    public GameObject daGuanRoot;


    private AlwaysAttackInitResp initResp;

    private GameObject viewObj;
    private GameObject ruleObj;

    private readonly List<AlwaysAttackDaGuanPropItem> items = new List<AlwaysAttackDaGuanPropItem>();

    private Coroutine hintCor;

    protected override void InitOther()
    {

        resetTopWindow = true;
        var ls = base.GetComponent<UILabelContainer>().labels;
        var sps = base.GetComponent<UISpriteContainer>().sprites;
        var objs = base.GetComponent<GameObjectContainer>().pars;
        var btns = base.GetComponent<UIButtonContainer>().buttons;
        var grs = base.GetComponent<UIGridContainer>().grids;


        // Fields are bound by index from the container components, so the prefab's list order must
        // match. The scroll view component is added to objs[0] here.
        this.leaveCount = ls[0];
        this.fightBtn = btns[0];
        this.restartBtn = btns[1];
        this.fightLabel = ls[1];
        this.current = sps[0];
        this.scroll = objs[0].AddComponent<UIScrollView>();
        this.grid = grs[0];
        this.daGuanRoot = objs[1];
    }

    void LoadValue(AlwaysAttackInitResp initResp)
    {
        var info = initResp.alwaysAttackInfo;

        // Remaining attempts are the VIP allowance minus today's uses, shown over the total. With
        // an allowance of 5, todayCount 2 and totalCount 10, the label reads "3/10".
        leaveCount.text = string.Format("{0}/{1}", SingletonBehaviour<HttpWrapper>.instance.SysInfo.CurrentVIPLevelInfo.alwaysAttackCount - info.todayCount, info.totalCount);

        this.items.Clear();
        ObjectCache oc = SingletonBehaviour<ObjectCache>.instance;
 
        // Only the shortfall is created and existing children are reused. With 2 existing children
        // and 5 stages, three new items are added.
        for (int i = daGuanRoot.transform.childCount; i < initResp.daguans.Count; i++)
        {
            var go = oc.CreateObject("ui_item_alwaysattackdaguan", false) as GameObject;
            LocalUtils.Utils.MakeRelation(go, daGuanRoot);
            go.SetActive(true);
        }
        // Every child becomes an item, so items can be longer than the stage list. Only the first
        // daguans.Count entries are bound below.
        for (int i = 0; i < daGuanRoot.transform.childCount; i++) { 
            GameObject go = daGuanRoot.transform.GetChild(i).gameObject;
            items.Add(go.GetComponent<AlwaysAttackDaGuanPropItem>() ?? go.AddComponent<AlwaysAttackDaGuanPropItem>());
        }


        for (int i = 0; i < initResp.daguans.Count; i++)
        {
            AlwaysAttackDaGuanItem item = initResp.daguans[i];
            // Positions come from the stage's table row, read as integers and used as local
            // coordinates under daGuanRoot.
            float curX = ResTableFullNameWrapper.GetIntItem(AlwaysAttackTbl.tblName, AlwaysAttackTbl.idPre + item.id, AlwaysAttackTbl.posX);
            float curY = ResTableFullNameWrapper.GetIntItem(AlwaysAttackTbl.tblName, AlwaysAttackTbl.idPre + item.id, AlwaysAttackTbl.posY);

            items[i].transform.localPosition = new Vector3(curX, curY, 0);

            // items[i] is paired with daguans[i], so item order follows child order under
            // daGuanRoot.
            items[i].BindValue(item, OnDaGuanDetail, info.currentDaGuan);
        }

        var localiztion = Localization.instance;
        // Sweep takes priority over fighting. When neither is allowed, the button is disabled and
        // its label shows "passed" for status 2 and "challenge" otherwise.
        if (info.CanSaoDang)
        {
            fightLabel.text = localiztion.Get("saodang");
            ButtonHelper.SetButtonActive(fightBtn, true, false);
        }
        else if (info.CanFight)
        {
            fightLabel.text = localiztion.Get("tiaozhan");
            ButtonHelper.SetButtonActive(fightBtn, true, false);
        }
        else
        {
            if (info.status == 2)
            {
                fightLabel.text = localiztion.Get("passed");
            }
            else
            {
                fightLabel.text = localiztion.Get("tiaozhan");
            }
            ButtonHelper.SetButtonActive(fightBtn, false, false);
        }

        ButtonHelper.SetButtonActive(restartBtn, info.CanRestart, false);

        // The hint loop runs until the next load or until this behaviour is disabled.
        if (hintCor != null)
        {
            // Stopping the previous loop first ensures only one animation drives the marker.
            StopCoroutine(hintCor);
        }
        hintCor = StartCoroutine(ShowCurrentHint(info.currentDaGuan));
    }

    IEnumerator ShowCurrentHint(int daGuanID)
    {
        // The stage id is used directly as an index into items, so currentDaGuan must be within
        // the item count. The marker sits 30 units above that stage's item.
        var pos = items[daGuanID].transform.localPosition;

        current.gameObject.transform.localPosition = new Vector3(pos.x, pos.y + 30, pos.z);

        float alp = 1;
        float scale = 0.8f;

        int index = 0;
        float startTime = Time.realtimeSinceStartup;

        while (enabled)
        {
            current.alpha = alp;
            current.transform.localScale = new Vector3(scale, scale, 1);
            yield return null;
            // delta is the number of seconds since the current half began, so each half lasts one
            // second. The first half fades alpha from 1 to 0.8 while scaling from 0.8 to 1.2; the
            // second half reverses both.
            float delta = (Time.realtimeSinceStartup - startTime) / 1;
            if (index == 0)
            {
                alp = MyTween.Linear(1, 0.8f, delta);
                scale = MyTween.Linear(0.8f, 1.2f, delta);
            }
            else
            {
                alp = MyTween.Linear(0.8f, 1, delta);
                scale = MyTween.Linear(1.2f, 0.8f, delta);
            }

            // At the end of each half the timer restarts and the direction flips, producing a
            // continuous pulse.
            if (delta >= 1)
            {
                startTime = Time.realtimeSinceStartup;
                if (index == 0)
                {
                    index = 1;
                }
                else
                {
                    index = 0;
                }
            }
        }
    }

    private void OnDaGuanDetail(AlwaysAttackDaGuanItem data)
    {
        AlwaysAttackInfo info = initResp.alwaysAttackInfo;

        // Stages beyond the current one open nothing. Earlier stages open the detail window
        // without the action button.
        if (data.id > info.currentDaGuan)
        {
            return;
        }
        // The button appears only for the current stage, and only when fighting or sweeping is
        // allowed. The window also receives the stage count.
        bool showBtn = data.id == info.currentDaGuan && (info.CanFight || info.CanSaoDang);
        Action<object[]> onClick = DoFormationFight;
        ShowWindow(this.gameObject, "ui_win_alwaysattackdaguandetail", new object[] { data, showBtn, onClick, initResp.daguans.Count });
    }

    private void CheckAssets(List<string> assets, AlwaysAttackInitResp initResp)
    {
        // The stage item prefab is listed here because LoadValue creates instances of it.
        AddAsset(assets, "ui_item_alwaysattackdaguan");

        AddAsset(assets, "ui_win_receiveditemview", "ui_item_receiveditem");
        AddAsset(assets, "ui_win_rule");
    }


    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // The steps run as fetch, cache, then build: LoadValue runs only in the caching callback,
        // after the listed assets are cached, and onFinished follows it.
        SingletonBehaviour<HttpWrapper>.instance.InitAlwaysAttack(
            resp =>
            {
                initResp = resp;

                List<string> assets = new List<string>();

                CheckAssets(assets, initResp);

                SingletonBehaviour<ObjectCache>.instance.CacheAssets(
                  false,
                   groupName,
                    null,
                     () =>
                     {
                         HuoDongBottomView.Show(gameObject.GetComponentInChildren<UIPanel>().gameObject, EHuoDongType.AlwaysAttack);
                         LoadValue(initResp);
                         onFinished();
                     },
                      assets.ToArray());
            },
             null);
    }

    public override void AfterReloadValue()
    {
        // Refreshes from the server without caching assets again, relying on those cached by
        // DoInitShow.
        SingletonBehaviour<HttpWrapper>.instance.InitAlwaysAttack(
            resp =>
            {
                initResp = resp;
                LoadValue(initResp);
            },
             null);
    }

    protected override void DoShow3D()
    {
        SingletonBehaviour<MainSceneLoader>.instance.ShowScene(true);
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();
        scroll.ResetPosition();
        grid.Reposition();

        AlwaysAttackInfo info = initResp.alwaysAttackInfo;
        // The scroll offset brings the current stage into view and is clamped to the range -224 to
        // 0. With an item at x = 300, the raw value -(410 + 300 - 120) = -590 is clamped to -224.
        // With x = -400, the raw value is 110, which is clamped to 0.
        float curX = -(410 + items[info.currentDaGuan].transform.localPosition.x - 120);

        if (curX > 0)
        {
            curX = 0;
        }
        else if (curX < -224)
        {
            curX = -224;
        }
        scroll.MoveRelative(new Vector3(curX, 0, 0));
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        // The handler is subscribed only while the screen is enabled. DoDisable removes the same
        // handler, so a disabled screen ignores message 116.
        MsgCenterT<int>.instance.Subscribe(116, LevelLoaded);

        SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2f);
    }
    protected override void DoDisable()
    {
        base.DoDisable();
        MsgCenterT<int>.instance.Unsubscribe(116, LevelLoaded);
    }

    private void LevelLoaded(object obj)
    {
        // The payload must be an object array holding the soldier array and a completion action.
        // That action runs, and the loading screen hides, only after the transition to the battle
        // window finishes.
        var parArr = obj as object[];
        Soldier[] soldiers = (Soldier[])parArr[0];
        var action = (Action)parArr[1];

        TransTo(gameObject, "ui_win_battle", new object[] { soldiers, true }, false, () =>
        {
            action();
            SingletonBehaviour<BattleLoading>.instance.Hide();
        });
    }
    private void DoFight(string wuj0, string wuj1, string wuj2, string wuj3)
    {
        AlwaysAttackBattleReq req = new AlwaysAttackBattleReq();
        req.wuJiang0 = wuj0;
        req.wuJiang1 = wuj1;
        req.wuJiang2 = wuj2;
        req.wuJiang3 = wuj3;

        // The mission id records the current stage; for example, stage 4 gives "PVE_Always_4".
        SingletonBehaviour<TalkingData>.instance.MissionId = string.Format("PVE_Always_{0}", initResp.alwaysAttackInfo.currentDaGuan);

        SingletonBehaviour<HttpWrapper>.instance.StartLevel("AlwaysAttackBattle", req);
    }
    private void DoFormationFight(object[] pars)
    {
        // The parameter layout is four hero names followed by the backLevel value passed to
        // ReturnBack.
        string wuj0 = (string)pars[0];
        string wuj1 = (string)pars[1];
        string wuj2 = (string)pars[2];
        string wuj3 = (string)pars[3];
        int backLevel = (int)pars[4];
        // The loading screen is shown first. ReturnBack is then called with backLevel, and DoFight
        // runs in its completion callback.
        SingletonBehaviour<BattleLoading>.instance.ResetShow(() =>
        {
            ReturnBack(SingletonBehaviour<UIController>.instance.uiManager.gameObject, backLevel, () =>
            {
                DoFight(wuj0, wuj1, wuj2, wuj3);
            });
        });
    }
    private void OnFightClick(GameObject sender)
    {
        AlwaysAttackInfo info = initResp.alwaysAttackInfo;
        // Sweep is preferred when both flags are set. On success the view and top bar refresh and
        // the sorted rewards are shown, reusing viewObj across calls.
        if (info.CanSaoDang)
        {
            SingletonBehaviour<HttpWrapper>.instance.AlwaysAttackSaoDang(
                resp =>
                {
                    if (resp.success)
                    {
                        LoadValue(initResp);
                        SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
                        viewObj = ReceivedItemView.ShowReceivedItemView(this.gameObject, viewObj, getRewardItems(resp), true);
                    }
                },
                 null);
        }
        else if (info.CanFight)
        {
            Action<object[]> onClick = DoFormationFight;

            // Fighting goes through the formation window, which receives DoFormationFight as its
            // callback.
            ShowWindow(this.gameObject, "ui_win_alwaysAttackformation", new object[] { onClick, 1 });
        }
    }

    private List<RewardItem> getRewardItems(AlwaysAttackSaoDangResp resp)
    {

        List<RewardItem> rewards = new List<RewardItem>();
        foreach (var item in resp.rewardItems)
        {
            rewards.Add(new RewardItem() { itemName = item.name, count = item.count });
        }
        SortList(rewards);
        return rewards;
    }

    private void SortList(List<RewardItem> rewardItems)
    {
        rewardItems.Sort((x, y) => {
            // money_ items come first, ordered ordinally among themselves. The rest are ordered by
            // higher drop colour first, then by larger count. For example, money_gold, a colour 4
            // item and a colour 2 item with a larger count come out in that order.
            if (x.itemName.StartsWith("money_") && y.itemName.StartsWith("money_")) {
                return string.Compare(x.itemName, y.itemName, StringComparison.Ordinal);
            }
            if (x.itemName.StartsWith("money_")) {
                return -1;
            }
            if (y.itemName.StartsWith("money_")) {
                return 1;
            }
            int a = DropHelper.DropColor(x.itemName);
            int b = DropHelper.DropColor(y.itemName);
            if (b.CompareTo(a) != 0) {
                return b.CompareTo(a);
            }
            return y.count.CompareTo(x.count);
        });
    }

    private void OnRestartClick(GameObject sender)
    {
        if (initResp.alwaysAttackInfo.CanRestart)
        {

            Localization localization = Localization.instance;
            // The restart request is sent only after the player confirms; choosing cancel does
            // nothing.
            ShowAlertView(localization.Get("tip"), localization.Get("alwaysAttackRestart"), localization.Get("cancel"),
                null, localization.Get("sure"), () =>
                {
                    SingletonBehaviour<HttpWrapper>.instance.AlwaysAttackRestart(
                        success =>
                        {
                            if (success)
                            {
                                LoadValue(initResp);
                                SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
                            }
                        },
                        null);
                }, false);
        }
    }

    private void OnstoreClick(GameObject sender) {
        TransTo(sender, "ui_win_store", new object[] { "gcbz" });
    }
    private void OnRulerClick(GameObject sender)
    {
        ruleObj = RuleView.ShowRuleView(gameObject, ruleObj, ERuleType.GCBZ);
    }

    private void OnRulerCloseBtnClick(GameObject sender)
    {
        ruleObj.SetActive(false);
    }

    private void OnRulerStretchClick(GameObject sender)
    {
        // The stretch handler hides the rule view in the same way as the close button.
        OnRulerCloseBtnClick(sender);
    }

    private void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(sender);
    }
}
