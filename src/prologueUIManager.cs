/*
 * Runs the prologue battle screen. DoInitShow deletes the stored dialog keys and records the
 * chosen nickname. DoShowUI waits for the loading screen and starts the prologue level. DoActive
 * subscribes to battle messages. LevelLoaded then caches the UI assets, builds one card per
 * soldier and runs the level's start action. The subscribed handlers keep the cards, HUD texts and
 * boss bar in step. PrologueEnd returns to the main window, and DeActive unsubscribes, frees the
 * cached group and broadcasts the fight end.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using LocalUtils;

public class prologueUIManager : UIManager
{
    /// <summary>
    /// Names the cache group: LevelLoaded loads assets into it and DeActive clears it.
    /// </summary>
    private const string groupName = "prologue";

    public GameObject battleWindow;

    public GameObject wuJiangParent;

    public UILabel bossName;
    public UISprite bossNuqi;
    public UISprite bossXue;
    public UISprite bossIcon;

    public GameObject boss;

    /// <summary>
    /// Divisor for the boss health bar. It is reset in DoInitShow and set from MaxLife in OnBoss.
    /// </summary>
    private int bossTotalHp;

    private Soldier bossSoldier;

    private Camera battleCamera;

	/// <summary>
	/// Each card is bound to one soldier. Battle messages find a soldier's card by a linear search
	/// on BindSoldier.
	/// </summary>
	private List<FightWuJiang> fightWuJiangs = new List<FightWuJiang>();

	private string nickName;

    protected override void InitOther()
    {
        hideTopWindow = true;

        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;

        List<GameObject> gameObjs = GetComponent<GameObjectContainer>().pars;

        battleWindow = gameObjs[0];
        wuJiangParent = gameObjs[1];

        bossName = labels[0];
        bossNuqi = sprites[0];
        bossXue = sprites[1];
        bossIcon = sprites[2];
        boss = gameObjs[2];
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // Each key listed by the dialog manager is removed from local player data before the
        // prologue starts.
        foreach (string coomunication in SingletonScriptable<DialogManager>.instance.keys())
        {
            LocalPlayerData.DeleteKey(coomunication);
        }

        bossTotalHp = 0;
		// pars[0] must be a string. The cast throws on any other type.
		nickName = (string)pars [0];

		SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.nickName  = nickName;

        if (onFinished != null)
        {
            onFinished();
        }
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();

        // The battle starts only after the loading screen's reset callback fires.
        SingletonBehaviour<BattleLoading>.instance.ResetShow(()=>
        {
            StartCoroutine(DoBattle());
        });
    }

    protected override void DoActive()
    {
        // AddPerson creates HUD elements against this camera, so it must be set before battle
        // messages arrive.
        battleCamera = SingletonBehaviour<BattleCamera>.instance.gameObject.GetComponent<Camera>();

        // Each subscription passes the same method that DeActive unsubscribes. Changing one side
        // without the other leaves a handler attached.
        MsgCenterT<int>.instance.Subscribe(GlobalMsgT.Multiple_Rabbit_AddPerson, AddPerson);
        MsgCenterT<int>.instance.Subscribe(GlobalMsgT.Multiple_Rabbit_PersonDead, PersonDead);
        MsgCenterT<int>.instance.Subscribe(GlobalMsgT.Multiple_Rabbit_PersonVanish, PersonVanish);
        MsgCenterT<int>.instance.Subscribe(GlobalMsgT.Multiple_Rabbit_DecreaseBlood, DecreaseBlood);

        MsgCenterT<int>.instance.Subscribe(GlobalMsgT.Battle_Boss_Enter, OnBoss);
        MsgCenterT<int>.instance.Subscribe(GlobalMsgT.Multiple_Rabbit_InitBattle, LevelLoaded);

		MsgCenterT<int>.instance.Subscribe(GlobalMsgT.Prologue_End, PrologueEnd);
		
	}

    protected override void DeActive()
    {
        MsgCenterT<int>.instance.Unsubscribe(GlobalMsgT.Multiple_Rabbit_AddPerson, AddPerson);
        MsgCenterT<int>.instance.Unsubscribe(GlobalMsgT.Multiple_Rabbit_PersonDead, PersonDead);
        MsgCenterT<int>.instance.Unsubscribe(GlobalMsgT.Multiple_Rabbit_PersonVanish, PersonVanish);
        MsgCenterT<int>.instance.Unsubscribe(GlobalMsgT.Multiple_Rabbit_DecreaseBlood, DecreaseBlood);

        MsgCenterT<int>.instance.Unsubscribe(GlobalMsgT.Battle_Boss_Enter, OnBoss);
        MsgCenterT<int>.instance.Unsubscribe(GlobalMsgT.Multiple_Rabbit_InitBattle, LevelLoaded);

		MsgCenterT<int>.instance.Unsubscribe(GlobalMsgT.Prologue_End, PrologueEnd);




        SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName);
        SingletonBehaviour<BattleCamera>.instance.D();

		MsgCenterT<int>.instance.Broadcast(GlobalMsgT.Multiple_Rabbit_FightEnd, null);
    }

    private void AddPerson(object obj)
    {
        Soldier soldier = (Soldier)obj;

		// REFERENCE_ONEWJ soldiers never open the boss panel and never get a health title, but
		// they still get floating damage text.
		if(soldier.soldierType != ESoldierType.REFERENCE_ONEWJ){
			if (soldier.isBoss == true) {
				// The activeSelf check keeps a boss that enters while the panel is already showing
				// from re-running OnBoss.
				if (boss.activeSelf == false) {
					OnBoss (soldier);
				}
			}
		}

		// The HUD is placed 0.2 above the soldier's current height, for example 1.8 gives 2.0.
		float adjusttype = soldier.CurrentHeight + 0.2f;

        SingletonBehaviour<HUDTextManager>.instance.CreateHudText(battleCamera, soldier.gameObject, "ui_item_decreasebloodtext", adjusttype, 16);

		if(soldier.soldierType != ESoldierType.REFERENCE_ONEWJ){
			if (soldier.isBoss == true) {
		        SingletonBehaviour<HudTitleManager>.instance.CreateHudTitle(battleCamera, soldier.gameObject, "ui_item_hudblood", new object[] { soldier.MaxLife, soldier.soldierType ,soldier.Life}, adjusttype, typeof(HudBloodTitle));
			}
		}
    }

    /// <summary>
    /// Only the HUD is removed here. The card is stopped later, in PersonVanish.
    /// </summary>
    private void PersonDead(object obj)
    {
        Soldier soldier = (Soldier)obj;

        SingletonBehaviour<HUDTextManager>.instance.ClearTextQueue(soldier.gameObject);
        SingletonBehaviour<HudTitleManager>.instance.DestroyHudTitle(soldier.gameObject);
    }

    private void PersonVanish(object obj)
    {
        Soldier soldier = (Soldier)obj;

        // Only the first card bound to this soldier is stopped.
        for (int i = 0; i < fightWuJiangs.Count; i++)
        {
            if (fightWuJiangs[i].BindSoldier == soldier)
            {
                fightWuJiangs[i].Stop();
                break;
            }
        }

        SingletonBehaviour<HUDTextManager>.instance.DestroyHudText(soldier.gameObject);
    }

    private void DecreaseBlood(object obj)
    {
        // The payload is an object array: element 0 is the hurt soldier and element 2 is the int
        // amount. Element 1 is not read here.
        Soldier hurt = (Soldier)((object[])obj)[0];
        int cs_adjustType = (int)((object[])obj)[2];

        for (int i = 0; i < fightWuJiangs.Count; i++)
        {
            if (fightWuJiangs[i].BindSoldier == hurt)
            {
                fightWuJiangs[i].DecreaseBlood(cs_adjustType);
                break;
            }
        }

        if (hurt == bossSoldier)
        {
            DecreaseBossBlood();
        }

        SingletonBehaviour<HudTitleManager>.instance.UpdateValue(hurt.gameObject, new object[] { cs_adjustType });
    }

    private void DecreaseBossBlood()
    {
        // The float cast avoids integer division. For example, Life 300 and bossTotalHp 1200 give
        // a fill of 0.25, not 0.
        bossXue.fillAmount = bossSoldier.Life / (float)bossTotalHp;
    }

    private IEnumerator ShowBoss()
    {
        boss.SetActive(true);

        // Refreshes the bar every frame until the boss dies or this component is disabled, then
        // hides the panel.
        while (bossSoldier.IsAlive == true && enabled)
        {
            DecreaseBossBlood();

            yield return null;
        }

        boss.SetActive(false);
    }

    private IEnumerator BossNuqi()
    {
        for (; bossSoldier.IsAlive == true && enabled; )
        {
			// The fill is written only when LocalUtils.Utils.Equals, given the 0.02 argument,
			// returns false for the two values.
			if(!LocalUtils.Utils.Equals(bossNuqi.fillAmount,bossSoldier.CurSkillReqPower,0.02f))
            bossNuqi.fillAmount = bossSoldier.CurSkillReqPower;

            yield return null;
        }
    }

    private void OnBoss(object obj)
    {
        boss.SetActive(true);

        bossSoldier = (Soldier)obj;
        bossTotalHp = bossSoldier.MaxLife;

        bossXue.fillAmount = 1.0f;

        bossNuqi.fillAmount = 0.0f;

        bossName.text = ResTableFullNameWrapper.GetItem("actor", bossSoldier.name, "title");
        AtlasHelper.BindDropSprite(bossIcon, bossSoldier.name);

        // The rage bar is animated only for a boss that has a current skill name.
        if (string.IsNullOrEmpty(bossSoldier.CurSkillName) == false)
        {
            // Coroutines started by name can be stopped by name. Stopping first keeps a second
            // boss from running two loops.
            StopCoroutine("BossNuqi");
            StartCoroutine("BossNuqi");
        }

        StopCoroutine("ShowBoss");
        StartCoroutine("ShowBoss");

        // Replaces the 1.0 set above with the boss's real current life, in case it enters already
        // damaged.
        DecreaseBossBlood();
    }

    private void LevelLoaded(object param)
    {
        SingletonBehaviour<BattleCamera>.instance.E();

		// The payload is an object array: a Soldier array at index 0 and the start action at index
		// 1.
		Soldier[] infos = (Soldier[])((object[])param)[0];
		Action action = (Action)((object[])param)[1];
		
		List<string> pathOfAssets = new List<string>();

        AddAsset(pathOfAssets, "ui_item_battlewujiang");
        AddAsset(pathOfAssets, "ui_item_decreasebloodtext");
        AddAsset(pathOfAssets, "ui_item_hudblood");

        ObjectCache cache = SingletonBehaviour<ObjectCache>.instance;
        // Everything below runs in the cache callback, after the three prefabs listed in
        // pathOfAssets have loaded.
        cache.CacheAssets(false, groupName, null, () =>
        {
            battleWindow.SetActive(true);

            // Pre-creates 30 health titles and 50 damage texts under those prefab names.
            cache.WarmupGameObject("ui_item_hudblood", 30);
            cache.WarmupGameObject("ui_item_decreasebloodtext", 50);
            
            for (int i = 0; i < infos.Length; i++)
            {
                // Every soldier's AtkSpeed is set to 5 before its card is built.
                infos[i].AtkSpeed = 5; 

                GameObject go = cache.CreateObject("ui_item_battlewujiang", false) as GameObject;

                go.MakeRelation(wuJiangParent);

                go.SetActive(true);

                // Reuses a FightWuJiang already on the pooled prefab, or adds one if none exists.
                FightWuJiang fightWuJiang = go.GetComponent<FightWuJiang>() ?? go.AddComponent<FightWuJiang>();
                fightWuJiang.wujiangId = infos[i].name;
                fightWuJiangs.Add(fightWuJiang);

                fightWuJiang.Init(infos[i]);
            }

            // Centres the cards 120 units apart: three cards sit at -120, 0 and 120.
            float begin = - (fightWuJiangs.Count - 1) * 120 / 2f;

            Vector3 pos = Vector3.zero;
            for (int i = 0; i < fightWuJiangs.Count; i++)
            {
                pos.x = begin + i * 120;

                fightWuJiangs[i].transform.localPosition = pos;
                fightWuJiangs[i].gameObject.SetLayer(wuJiangParent.layer);

                fightWuJiangs[i].gameObject.SetActive(true);
            }

            if (NewGuideController.instance != null)
            {
                NewGuideController.instance.ChangeWindow(this);
            }
			

			// The level's start action runs only after the cards are built and placed, and before
			// the loading screen is hidden.
			action();

            SingletonBehaviour<BattleLoading>.instance.Hide();

            for (int i = 0; i < fightWuJiangs.Count; i++)
            {
                fightWuJiangs[i].Reset();
            }

            // Starts with no boss shown. OnBoss, through Battle_Boss_Enter or AddPerson, sets
            // bossSoldier again.
            boss.SetActive(false);
            bossSoldier = null;
        }, pathOfAssets.ToArray());
	}

    private void PrologueEnd(object obj)
    {
        for (int i = 0; i < fightWuJiangs.Count; i++)
        {
            fightWuJiangs[i].Stop();
        }

        SingletonBehaviour<HUDTextManager>.instance.Clear();
        SingletonBehaviour<HudTitleManager>.instance.Clear();

        if(NewGuideController.instance != null)
        {
            // When a guide controller exists, the return to the main window waits for its
            // CheckGuide callback.
            NewGuideController.instance.CheckGuide(() =>
            {
                SingletonBehaviour<UIController>.instance.ResetMain("ui_win_main");
            });
        }
        else
        {
            SingletonBehaviour<UIController>.instance.ResetMain("ui_win_main");
        }
    }

    /// <summary>
    /// Returns true when this card's skill is ready.
    /// </summary>
    private bool ShowZhangfei1(GameObject obj)
    {
		FightWuJiang fightObj = obj.GetComponent<FightWuJiang> ();
		return fightObj.isSkillReady ();
    }

    private bool ShowPersonHint(GameObject obj)
    {
        return false;
    }

    private bool ShowInterrupt(GameObject obj)
    {
        return SingletonBehaviour<LevelBehaviour>.instance.TutorialInterrupt;
    }

    private bool ShowZhangfei2(GameObject obj)
    {
		FightWuJiang fightObj = obj.GetComponent<FightWuJiang> ();

		// Fires only in stage 1, and then moves PrologueStage to 2. This hint therefore appears
		// once, before the Taishici hint.
		bool show = fightObj.isSkillReady () && SingletonBehaviour<LevelBehaviour>.instance.PrologueStage == 1;
        if (show == true)
        {
            SingletonBehaviour<LevelBehaviour>.instance.PrologueStage = 2;
        }

        return show;
    }

    private bool ShowTaishici2(GameObject obj)
    {
		FightWuJiang fightObj = obj.GetComponent<FightWuJiang> ();

		// Fires only in stage 2, after ShowZhangfei2 has advanced the stage, and then moves
		// PrologueStage to 3.
		bool show = fightObj.isSkillReady () && SingletonBehaviour<LevelBehaviour>.instance.PrologueStage == 2;
        if (show == true)
        {
            SingletonBehaviour<LevelBehaviour>.instance.PrologueStage = 3;
        }

        return show;
    }

    private IEnumerator DoBattle()
    {
        // Waits one frame after the loading screen's callback before starting the prologue level.
        yield return null;

        SingletonBehaviour<LevelBehaviour>.instance.StartPrologueLevel();
    }
}
