/*
 * Battle HUD window: it shows one portrait item per fighting wujiang, a 90-second countdown, an
 * opening icon animation, and per-soldier damage text and blood bars. Events arrive through
 * MsgCenterT: the LevelLoaded and BattleEnd handlers are subscribed while enabled, and AddPerson,
 * PersonDead, PersonVanish and DecreaseBlood while active. When a level loads, LevelLoaded
 * prepends the soldier array to LevelLoadedObj and calls InitShow. DoInitShow caches the item
 * prefabs, resizes the fightWuJiangs pool to the soldier count, binds and lays out the items, and
 * then runs the finish callback, which resets them and hides the loading screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LocalUtils;
using LocalUtils.Animations;
using LocalModels.Bundles;

public class BattleBaseUIManager : UIManager
{
    /// <summary>
    /// Group under which the three item prefabs are cached in ObjectCache.
    /// </summary>
    private const string groupName = "FightWuJiang";
    public GameObject wuJiangParent;
    public UILabel min1;
    public UILabel min2;
    public UILabel sec1;
    public UILabel sec2;

    public UISprite startIcon1;
    public UISprite startIcon2;
    public UI3DFX startFx;

    /// <summary>
    /// Pool of portrait items, index-aligned with the soldier array last passed to DoInitShow; it
    /// is reused across battles and only resized.
    /// </summary>
    private List<FightWuJiang> fightWuJiangs = new List<FightWuJiang>();

    private UnityEngine.Camera battleCamera;
    /// <summary>
    /// Binds the fields from container components by fixed index, so the prefab's container lists
    /// must keep this order.
    /// </summary>
    protected override void InitOther()
    {
        hideTopWindow = true;
        var labels = GetComponent<UILabelContainer>().labels;
        var pars = GetComponent<GameObjectContainer>().pars;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var fxs = GetComponent<UI3DFxContainer>().ui3dFx;

        this.wuJiangParent = pars[0];
        this.min1 = labels[0];
        this.min2 = labels[1];
        this.sec1 = labels[2];
        this.sec2 = labels[3];
        this.startIcon1 = sprites[0];
        this.startIcon2 = sprites[1];
        this.startFx = fxs[0];
    }
    protected virtual void SetAutoRelease(bool autoRelease)
    {
        for (int i = 0; i < fightWuJiangs.Count; i++)
        {
            fightWuJiangs[i].AutoRelease = autoRelease;
        }
    }
    /// <summary>
    /// battleCamera must be set before AddPerson runs, since HUD text and titles are created
    /// against it; DeActive undoes these four subscriptions with the same handlers.
    /// </summary>
    protected override void DoActive()
    {
        battleCamera = SingletonBehaviour<BattleCamera>.instance.gameObject.GetComponent<Camera>();
        MsgCenterT<int>.instance.Subscribe(114, AddPerson);
        MsgCenterT<int>.instance.Subscribe(112, PersonDead);
        MsgCenterT<int>.instance.Subscribe(113, PersonVanish);
        MsgCenterT<int>.instance.Subscribe(115, DecreaseBlood);
    }

    protected override void DeActive()
    {

        MsgCenterT<int>.instance.Unsubscribe(114, AddPerson);
        MsgCenterT<int>.instance.Unsubscribe(112, PersonDead);
        MsgCenterT<int>.instance.Unsubscribe(113, PersonVanish);
        MsgCenterT<int>.instance.Unsubscribe(115, DecreaseBlood);
    }
    //实例化的时候，执行此方法
    protected override void DoInitShow(object[] pars, Action onFinished)
    {

        // pars[0] must be the Soldier array; LevelLoaded puts it there.
        var wujiangs = (Soldier[])pars[0];

        // Stopping first keeps a repeated init from running two countdowns at once.
        StopCoroutine("ShowTime");
        Coroutine cRefresh = StartCoroutine("ShowTime");
        Coroutine cShowStart = StartCoroutine("ShowStart");

        //停止大地图运动
        SingletonBehaviour<BattleCamera>.instance.SetLevelCameraFollow();

		var assetList = new List<string>();
		AddAsset(assetList,"ui_item_battlewujiang");
		AddAsset(assetList,"ui_item_decreasebloodtext");
		AddAsset(assetList,"ui_item_hudblood");

        var cache = SingletonBehaviour<ObjectCache>.instance;
		// The three prefabs are cached under groupName first; all pool work runs in this callback,
		// which also warms up 30 blood-bar and 50 damage-text objects.
		cache.CacheAssets(false,groupName, null,delegate {
            cache.WarmupGameObject("ui_item_hudblood", 30);
            cache.WarmupGameObject("ui_item_decreasebloodtext",50);
            // Resizes the pool to the soldier count: e.g. with 2 items and 5 soldiers, items 2 to
            // 4 are created under wuJiangParent; with 5 items and 2 soldiers, items 4 down to 2
            // are destroyed from the end.
            if (wujiangs.Length > fightWuJiangs.Count)
            {
                for (var i = fightWuJiangs.Count; i < wujiangs.Length; i++)
                {
                    var g = cache.CreateObject("ui_item_battlewujiang") as GameObject;
                    Utils.MakeRelation(g, wuJiangParent);
                    g.SetActive(true);
					// Uses the prefab's own FightWuJiang if present, otherwise adds one.
					var fightWJ = g.GetComponent<FightWuJiang>() ?? g.AddComponent<FightWuJiang>();
					fightWJ.wujiangId = wujiangs[i].name;
                    fightWuJiangs.Add(fightWJ);
                }
            }
            else if (wujiangs.Length < fightWuJiangs.Count)
            {
                for (var i = fightWuJiangs.Count - 1; i >= wujiangs.Length; i--)
                {
                    Destroy(this.fightWuJiangs[i].gameObject);
                    fightWuJiangs.RemoveAt(i);
                }
            }
            // Every item, new or reused, is re-bound to the soldier at the same index.
            for (var i = 0; i < wujiangs.Length; i++)
            {
                var wjItem = wujiangs[i];
                fightWuJiangs[i].Init(wjItem);
            }


            // Items are 120 apart around the centre; e.g. with 3 items the x positions are -120,
            // 0, 120.
            var startItermixX = -(this.fightWuJiangs.Count - 1) * 120f / 2f;

            var position = Vector3.zero;
            for (var i = 0; i < fightWuJiangs.Count; i++)
            {
                position.x = startItermixX + i * 120;
                this.fightWuJiangs[i].transform.localPosition = position;
                // Items take the parent's layer so that they render with it.
                Utils.SetLayer(this.fightWuJiangs[i].gameObject, wuJiangParent.layer);
                this.fightWuJiangs[i].gameObject.SetActive(true);

            }

            // onFinished may be null; when it is given, it is called only after the layout is
            // done.
            if (onFinished != null)
            {
                onFinished();
            }
        }, assetList.ToArray());
    }

    /// <summary>
    /// Stops the countdown and every item and clears all HUD text and titles; ShowStart is left
    /// running.
    /// </summary>
    protected virtual void BattleEnd(object obj)
    {
        StopCoroutine("ShowTime");
        for (var i = 0; i < fightWuJiangs.Count; i++)
        {
            fightWuJiangs[i].Stop();
        }

        SingletonBehaviour<HUDTextManager>.instance.Clear();
        SingletonBehaviour<HudTitleManager>.instance.Clear();
    }

    /// <summary>
    /// Every soldier gets a damage-text anchor at its height plus 0.2. A blood bar is added only
    /// when Type is not 0 and the soldier is a hero or the mode is PVE_LIEZHUAN, PVP or
    /// PVP_TONGTIAN.
    /// </summary>
    protected virtual void AddPerson(object obj)
    {
        var obj2 = (Soldier)obj;
        var soldier = obj2;
        var yOffset = soldier.CurrentHeight + 0.2f;
        SingletonBehaviour<HUDTextManager>.instance.CreateHudText(battleCamera, soldier.gameObject, "ui_item_decreasebloodtext", yOffset, 16f);
        if (soldier.Type != 0)
        {
            if (soldier.IsHero || SingletonBehaviour<LevelBehaviour>.instance.mode == LevelBehaviour.Mode.PVE_LIEZHUAN ||
                SingletonBehaviour<LevelBehaviour>.instance.mode == LevelBehaviour.Mode.PVP ||
                SingletonBehaviour<LevelBehaviour>.instance.mode == LevelBehaviour.Mode.PVP_TONGTIAN)
            {
                SingletonBehaviour<HudTitleManager>.instance.CreateHudTitle(battleCamera, soldier.gameObject, "ui_item_hudblood", new object[] { soldier.MaxLife, soldier.Type, soldier.Life }, yOffset, typeof(HudBloodTitle));
            }
        }
    }

    /// <summary>
    /// Removes only the blood bar; the damage text stays until PersonVanish.
    /// </summary>
    private void PersonDead(object obj)
    {
        var obj2 = (Soldier)obj;
        var soldier = obj2;
        SingletonBehaviour<HudTitleManager>.instance.DestroyHudTitle(soldier.gameObject);
    }

    /// <summary>
    /// Stops the first item bound to this soldier, if any, and then removes the soldier's damage
    /// text.
    /// </summary>
    private void PersonVanish(object obj)
    {
        var obj2 = (Soldier)obj;
        var soldier = obj2;
        for (var i = 0; i < fightWuJiangs.Count; i++)
        {
            if (fightWuJiangs[i].BindSoldier == soldier)
            {
                fightWuJiangs[i].Stop();
                break;
            }
        }
        SingletonBehaviour<HUDTextManager>.instance.DestroyHudText(soldier.gameObject);
    }

    /// <summary>
    /// The payload is an object array with the Soldier at index 0 and the damage as an int at index
    /// 2; index 1 is not read. Only the first matching item is updated, while the blood bar is
    /// updated for any soldier.
    /// </summary>
    protected virtual void DecreaseBlood(object obj)
    {
        var soldier = (Soldier)((object[])obj)[0];
        var realDamage = (int)((object[])obj)[2];
        for (var i = 0; i < fightWuJiangs.Count; i++)
        {
            if (fightWuJiangs[i].BindSoldier == soldier)
            {
                fightWuJiangs[i].DecreaseBlood(realDamage);
                break;
            }
        }
        SingletonBehaviour<HudTitleManager>.instance.UpdateValue(soldier.gameObject, new object[] { realDamage });
    }

    private bool ShowHint(GameObject obj)
    {
        var fightWuJiang = obj.GetComponent<FightWuJiang>();
        return fightWuJiang.isSkillReady();
    }

    /// <summary>
    /// Counts down from 90 seconds by the game time that actually passed between ticks, rounded to
    /// whole seconds, so a slow tick still subtracts its full elapsed time.
    /// </summary>
    IEnumerator ShowTime()
    {
        TimeSpan start = new TimeSpan(0, 0, 0, 90, 0);

        TimeSpan end = new TimeSpan(0, 0, 0, 0, 0);
        var passTime = Time.time;
        var currentTime = 0f;
        TimeSpan interval;

        // The loop ends when the time reaches zero or the component is disabled; in either case
        // TimeOut is then called.
        while (start.CompareTo(end) > 0 && this.enabled)
        {
            currentTime = Time.time;
            interval = new TimeSpan(0, 0, 0, Mathf.RoundToInt(currentTime - passTime), 0);
            start = start.Subtract(interval);

            // Writes the remaining time as four digits; e.g. 90 s is 1 min 30 s, shown as 0, 1, 3,
            // 0.
            this.min1.text = (start.Minutes / 10).ToString();
            this.min2.text = (start.Minutes % 10).ToString();
            this.sec1.text = (start.Seconds / 10).ToString();
            this.sec2.text = (start.Seconds % 10).ToString();

            passTime = currentTime;
            yield return new WaitForSeconds(1f);
        }

        SingletonBehaviour<LevelBehaviour>.instance.TimeOut();
    }

    /// <summary>
    /// Slides two start icons in from 200 units beyond the left and right screen edges, then plays
    /// startFx and fades the icons out.
    /// </summary>
    IEnumerator ShowStart()
    {
        Vector3 startPosition1 = new Vector3(-(Screen.width / 2f + 200), 50, 0);
        Vector3 startPosition2 = new Vector3(Screen.width / 2f + 200, -50, 0);
        Vector3 toPosition1 = new Vector3(0, 25, 0);
        Vector3 toPosition2 = new Vector3(-2f, -24, 0);

        yield return new WaitForSeconds(.5f);
        this.startIcon1.gameObject.transform.localPosition = startPosition1;
        this.startIcon2.gameObject.transform.localPosition = startPosition2;
        this.startIcon1.alpha = this.startIcon2.alpha = 1;

        // The slide and the fade are timed with realtimeSinceStartup, while the pauses between
        // them use WaitForSeconds.
        float passTime = Time.realtimeSinceStartup;
        float realTime = passTime;
        while (realTime - passTime < 0.3f)
        {
            // x runs from 0 to just under 1 over 0.3 s, so the final positions are set explicitly
            // after the loop.
            float x = (realTime - passTime) / 0.3f;
            float toX1 = MyTween.EaseInQuad(startPosition1.x, toPosition1.x, x);
            float toY1 = MyTween.EaseInQuad(startPosition1.y, toPosition1.y, x);
            float toX2 = MyTween.EaseInQuad(startPosition2.x, toPosition2.x, x);
            float toY2 = MyTween.EaseInQuad(startPosition2.y, toPosition2.y, x);
            this.startIcon1.gameObject.transform.localPosition = new Vector3(toX1, toY1, 0);
            this.startIcon2.gameObject.transform.localPosition = new Vector3(toX2, toY2, 0);

            yield return null;
            realTime = Time.realtimeSinceStartup;
        }
        this.startIcon1.gameObject.transform.localPosition = toPosition1;
        this.startIcon2.gameObject.transform.localPosition = toPosition2;
        this.startFx.Play();
        yield return new WaitForSeconds(.5f);
        passTime = Time.realtimeSinceStartup;
        realTime = passTime;
        while (realTime - passTime < 0.5f)
        {
            // Alpha eases from 1 to 0 over 0.5 s; it is set to exactly 0 afterwards because the
            // loop stops short of the end.
            float m = MyTween.EaseOutQuad(1f, 0f, (realTime - passTime) / 0.5f);
            this.startIcon1.alpha = this.startIcon2.alpha = m;
            yield return null;
            realTime = Time.realtimeSinceStartup;
        }
        this.startIcon1.alpha = this.startIcon2.alpha = 0;
    }

    /// <summary>
    /// Hides the main scene and the top window, subscribes the level-loaded and battle-end handlers
    /// until DoDisable, and resets any items kept from the last battle.
    /// </summary>
    protected override void DoEnable()
    {
        SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
        gameObject.SetActive(true);
        MsgCenterT<int>.instance.Subscribe(116, LevelLoaded);
        MsgCenterT<int>.instance.Subscribe(111, BattleEnd);
        SingletonBehaviour<TopWindowContent>.instance.Hide();

        for (var i = 0; i < fightWuJiangs.Count; i++)
        {
            fightWuJiangs[i].Reset();
        }

    }
    /// <summary>
    /// Only the start animation is stopped here; the countdown ends through BattleEnd or its
    /// enabled check.
    /// </summary>
    protected override void DoDisable()
    {
        StopCoroutine("ShowStart");
        this.gameObject.SetActive(false);
        MsgCenterT<int>.instance.Unsubscribe(111, BattleEnd);
        MsgCenterT<int>.instance.Unsubscribe(116, LevelLoaded);
    }

    /// <summary>
    /// Extra InitShow arguments that follow the soldier array; this must be non-null when
    /// LevelLoaded runs, since its Length is read.
    /// </summary>
    protected virtual object[] LevelLoadedObj { get; set; }

    /// <summary>
    /// The payload is an object array with the Soldier array at index 0 and an Action at index 1.
    /// </summary>
    void LevelLoaded(object obj)
    {
        var wujiangs = (Soldier[])((object[])obj)[0];
        var action = (Action)((object[])obj)[1];

        // E.g. with two extra arguments, the array has 3 slots: the soldiers at 0 and the extras
        // at 1 and 2.
        var size = LevelLoadedObj.Length + 1;
        var wjs = new object[size];
        wjs [0] = wujiangs;
        LevelLoadedObj.CopyTo (wjs, 1);
        // Runs after the items are laid out: it resets them, calls the level's action, and only
        // then hides the loading screen.
        InitShow(wjs, delegate
        {
            //添加武将show
            for (var i = 0; i < fightWuJiangs.Count; i++)
            {
                fightWuJiangs[i].Reset();
            }

            action();

            SingletonBehaviour<BattleLoading>.instance.Hide();
        });
    }
}
