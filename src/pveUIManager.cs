/*
 * Runs the campaign map window: after the server returns the campaign state, it caches the chapter
 * logos, fills the chapter list, the chapter header with its reward box, and up to ten stage
 * markers. Two statics, currentDaGuan and currentXiaoGuan, hold the chosen chapter and stage
 * across windows. They are set from the window parameters and from clicks, used to build the fight
 * request, advanced when the player wins at the frontier, and stepped back by BackXiaoGuan.
 * Swipes, chapter clicks and stage clicks all go through pveInfo, so they depend on DoInitShow's
 * server reply having arrived.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class pveUIManager : BaseUIManager {
    private const string groupName = "pve";

    public PVEDaGuanList daguanList;
    public List<PVEXiaoGuanItem> xiaoguanList;
    public UILabel title;
    public UISprite copperBox;
    public UIButton copperBoxBtn;
    public UILabel currentStar;
    public UITexture ditu;
    public FingerMove fingerMove;
    public UI3DFX leftFX;
    public UI3DFX rightFX;
    public UI3DFX boxFx;

    public UILabel rewardStatus;
    public GameObject rewardPanel;
    public List<RewardItemProp> rewardProps;

    /// <summary>
    /// Static, so the selection survives the window closing and is shared with the static
    /// BackXiaoGuan.
    /// </summary>
    static int currentDaGuan;
    static int currentXiaoGuan;

    InitPVEResp pveInfo;
    List<DaGuanReward> daGuanRewards;
    GameObject viewObj;

    /// <summary>
    /// The component containers must list their objects in the prefab's order; pars 5 to 14 become
    /// the ten stage markers and pars 17 to 20 the four reward slots.
    /// </summary>
    protected override void InitOther() {
        resetTopWindow = true;

        List<UILabel> labels = this.GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = this.GetComponent<UISpriteContainer>().sprites;
        List<GameObject> pars = this.GetComponent<GameObjectContainer>().pars;
        List<ButtonList> buttonLists = this.GetComponent<ButtonListContainer>().buttonLists;
        List<UIButton> buttons = this.GetComponent<UIButtonContainer>().buttons;
        List<UI3DFX> ui3dFxs = this.GetComponent<UI3DFxContainer>().ui3dFx;
        List<UITexture> textures = this.GetComponent<UITextureContainer>().textures;
            

        mainFx = ui3dFxs[0];
        bottomList = buttonLists[0];
        zhaoXiangHint = pars[0];
        pvpHint = pars[1];
        freeLookForHint = pars[2];
        huoDongHint = pars[3];
        daguanList = pars[4].AddComponent<PVEDaGuanList>();
        xiaoguanList = new List<PVEXiaoGuanItem>(){pars[5].AddComponent<PVEXiaoGuanItem>(),pars[6].AddComponent<PVEXiaoGuanItem>(),
            pars[7].AddComponent<PVEXiaoGuanItem>(),pars[8].AddComponent<PVEXiaoGuanItem>(),
            pars[9].AddComponent<PVEXiaoGuanItem>(),pars[10].AddComponent<PVEXiaoGuanItem>(),
            pars[11].AddComponent<PVEXiaoGuanItem>(),pars[12].AddComponent<PVEXiaoGuanItem>(),
            pars[13].AddComponent<PVEXiaoGuanItem>(),pars[14].AddComponent<PVEXiaoGuanItem>()};
        title = labels[0];
        copperBox = sprites[0];
        copperBoxBtn = buttons[0];
        currentStar = labels[1];
        ditu = textures[0];
        fingerMove = pars[15].AddComponent<FingerMove>();
        leftFX = ui3dFxs[1];
        rightFX = ui3dFxs[2];
        boxFx = ui3dFxs[3];

        rewardStatus = labels[2];
        rewardPanel = pars[16];
        rewardProps = new List<RewardItemProp>(){pars[17].AddComponent<RewardItemProp>(),pars[18].AddComponent<RewardItemProp>(),
            pars[19].AddComponent<RewardItemProp>(),pars[20].AddComponent<RewardItemProp>()};

        daguanList.OnDetailClick = OnDaGuanDetailClick;

        for(int i = 0; i < xiaoguanList.Count; i++)
        {
            xiaoguanList[i].onDetailClick = OnXiaoGuanClick;
        }

        // The mapping is crossed: swiping left moves to the next chapter and swiping right to the
        // previous one.
        fingerMove.onSlideLeft = MoveRight;
        fingerMove.onSlideRight = MoveLeft;
    }

	/// <summary>
	/// Steps to the previous chapter unless already at id 1 or that chapter is locked; setting
	/// CheckedValue on the list selects it.
	/// </summary>
	void MoveLeft() {
		int daguanId = pveInfo.currentDaGuan.info.id;
		if (daguanId <= 1)
			return;

		DaGuanIndex daguan = pveInfo.FindDaGuanIndex(daguanId - 1);
		if (daguan.locked)
			return;

		daguanList.CheckedValue = daguan;
	}

	/// <summary>
	/// Steps to the next chapter, up to id 16, and only if that chapter is unlocked.
	/// </summary>
	void MoveRight() {
		int daguanId = pveInfo.currentDaGuan.info.id;
		if (daguanId >= 16)
			return;

		DaGuanIndex daguan = pveInfo.FindDaGuanIndex(daguanId + 1);
		if (daguan.locked)
			return;

		daguanList.CheckedValue = daguan;
	}

	void OnLeftBtnClick(GameObject sender) {
		MoveLeft();
	}

	void OnRightBtnClick(GameObject sender) {
		MoveRight();
	}

    /// <summary>
    /// The arrows mirror MoveLeft and MoveRight: left plays above chapter 1, right below 16 when
    /// the next chapter is unlocked. The box effect is only started here, for status 1; LoadBox
    /// stops it for the other statuses.
    /// </summary>
    void PlayFX()
    {
        if (currentDaGuan > 1)
        {
            if (!leftFX.IsPlaying)
                leftFX.Play();
        }
        else
            leftFX.Stop();

        // Looks up the chapter after the one now shown.
        var nextDaGuan = pveInfo.FindDaGuanIndex(pveInfo.currentDaGuan.info.id + 1);
        if (currentDaGuan < 16 && !nextDaGuan.locked)
        {
            if(!rightFX.IsPlaying)
                rightFX.Play();
        }
        else
            rightFX.Stop();

        if(pveInfo.currentDaGuan.info.boxStatus == 1)
        {
            if (!boxFx.IsPlaying)
                boxFx.Play();
        }

    }

    /// <summary>
    /// Listens for messages 116 and 125 only while enabled; DoDisable must remove the same pairs.
    /// </summary>
    protected override void DoEnable()
    {
        base.DoEnable();
        MsgCenterT<int>.instance.Subscribe(116, LevelLoaded);
        MsgCenterT<int>.instance.Subscribe(125, StartFightClick);
        SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2);
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        MsgCenterT<int>.instance.Unsubscribe(116, LevelLoaded);
        MsgCenterT<int>.instance.Unsubscribe(125, StartFightClick);
    }

    /// <summary>
    /// The message carries an object array of the spawned soldiers and a continuation action. The
    /// battle window also gets whether this stage already has at least one star.
    /// </summary>
    private void LevelLoaded(object obj)
    {
        var soldiers = (Soldier[])((object[])obj)[0];
        var action = (Action)((object[])obj)[1];
        battleUIManager.star = 0;
        TransTo(gameObject,"ui_win_battle",new object[]{soldiers, SingletonBehaviour<HttpWrapper>.instance.GetXiaoGuan(currentDaGuan,currentXiaoGuan).star >= 1}, true, ()=>{
            // Advances the selection only when the played stage is the frontier stage from
            // pveInfo; for example chapter 3 stage 10 becomes chapter 4 stage 1 if 3 is below
            // DaGuanCount, and stage 4 becomes 5. Replays of older stages leave it unchanged.
            if(currentDaGuan == pveInfo.currentDaGuanIndex && currentXiaoGuan == pveInfo.currentXiaoGuanIndex)
            {
                if(currentXiaoGuan == 10 )
                {
                    if(currentDaGuan < SingletonBehaviour<HttpWrapper>.instance.DaGuanCount)
                    {
                        currentDaGuan++;
                        currentXiaoGuan = 1;
                    }
                }
                else
                    currentXiaoGuan++;
            }
            // The continuation runs before the loading screen is hidden.
            action();
            SingletonBehaviour<BattleLoading>.instance.Hide();
        });
    }

    /// <summary>
    /// Undoes one step against the server's chapter index: with server index 3, chapter 4 stage 1
    /// goes back to chapter 3 stage 10, and chapter 3 stage 6 goes to 5. Any other selection stays
    /// as it is.
    /// </summary>
    public static void BackXiaoGuan()
    {
        if(currentDaGuan == SingletonBehaviour<HttpWrapper>.instance.CurrentDaGuanIndex + 1 && currentXiaoGuan == 1)
        {
            currentDaGuan --;
            currentXiaoGuan = 10;
        }
        else if (currentDaGuan == SingletonBehaviour<HttpWrapper>.instance.CurrentDaGuanIndex && currentXiaoGuan > 1)
        {
            currentXiaoGuan --;
        }
    }

    /// <summary>
    /// While the battle loading screen is up, the base handling is skipped.
    /// </summary>
    protected override void DoAfterChangeWindow ()
    {
        if ( !SingletonBehaviour<BattleLoading>.instance.isShowing )
        {
            base.DoAfterChangeWindow();
        }
    }

    /// <summary>
    /// Expects exactly four strings, the chosen generals in slot order. Hides the main scene, then
    /// sends the fight request for the stored chapter and stage.
    /// </summary>
    void DoStartFightClick(object[] obj)
    {
        SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);

        var startPB = new StartPVEPB();
        startPB.daguanID = currentDaGuan;
        startPB.xiaoguanID = currentXiaoGuan;
        startPB.wuJiang1 = (string)obj[0];
        startPB.wuJiang2 = (string)obj[1];
        startPB.wuJiang3 = (string)obj[2];
        startPB.wuJiang4 = (string)obj[3];

        // Yields, for example, "PVE_Main_3_5" for chapter 3 stage 5.
        SingletonBehaviour<TalkingData>.instance.MissionId = string.Format("PVE_Main_{0}_{1}", startPB.daguanID, startPB.xiaoguanID);
        SingletonBehaviour<HttpWrapper>.instance.StartLevel<StartPVEPB>("PVEBattle", startPB);
    }

    private void StartFightClick(object obj)
    {
        DoStartFightClick((object[])obj);
    }
   
    /// <summary>
    /// Clicking the chapter already shown does nothing; any other chapter is fetched from the
    /// server, and the header, stage markers and effects are rebuilt in the callback.
    /// </summary>
    private void OnDaGuanDetailClick(DaGuanIndex daguan)
    {
        if(daguan.id != pveInfo.currentDaGuan.info.id)
        {
            SingletonBehaviour<HttpWrapper>.instance.LoadPVEDaGuanDetail(daguan.id, resp=>{
                pveInfo.currentDaGuan = resp;
                LoadDaGuanDetail(pveInfo.currentDaGuan);
                LoadXiaoGuan();
                PlayFX();
            });
        }
    }

    /// <summary>
    /// The lock flag is checked before the level limit, so a locked stage never shows the level
    /// message. Only a playable stage changes currentXiaoGuan and opens the detail window with the
    /// stage and the player's formation.
    /// </summary>
    private void OnXiaoGuanClick(XiaoGuan xiaoguan)
    {
        if(xiaoguan.locked)
        {
            SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("pvexiaoguanlocked"));
        }
        else if(SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < xiaoguan.level)
        {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("UnLockLevel"), xiaoguan.level));
        }
        else
        {
            currentXiaoGuan = xiaoguan.id;
            ShowWindow(gameObject,"ui_win_pvexiaoguandetail", new object[]{xiaoguan,
                SingletonBehaviour<HttpWrapper>.instance.BattleFormation});
        }
    }

    /// <summary>
    /// Searches the loaded chapter's stages for the stored chapter and stage ids; if none matches,
    /// for example stage 0 right after a chapter-only open, nothing happens.
    /// </summary>
    public void ClickCurrent()
    {
        var xiaoguanList = pveInfo.currentDaGuan.xiaoGuans;
        XiaoGuan xiaoguan = null;
        for(int i = 0; i < xiaoguanList.Count; i++)
        {
            if (xiaoguanList[i].daguanID == currentDaGuan)
            {
                if(xiaoguanList[i].id == currentXiaoGuan)
                {
                    xiaoguan = xiaoguanList[i];
                    break;
                }
            }
        }
        if(xiaoguan != null)
        {
            OnXiaoGuanClick(xiaoguan);
        }
    }

    #region Init

    /// <summary>
    /// Queues the chapter list item and the logo of every unlocked chapter; LoadDaGuanDetail later
    /// reads that logo from the cache.
    /// </summary>
    void CheckAssets(InitPVEResp pveInfo, List<string> assets)
    {
        AddAsset(assets, "ui_item_pvedaguan");
        for(int i = 0; i < pveInfo.daguans.Count; i++)
        {
            var daguan = pveInfo.daguans[i];
            if(!daguan.locked)
            {
                AddAsset(assets, ResTableFullNameWrapper.GetItem("pve_daguan", PVEHelper.GetDaGuanKey(daguan.id), "logo"));
            }
        }
    }

    /// <summary>
    /// Selects the entry whose id matches the server's current chapter, falling back to the first
    /// entry when none does.
    /// </summary>
    void LoadDaGuan(InitPVEResp pveInfo)
    {
        var daguanSelectedIndex = 0;
        for(int i = 0; i < pveInfo.daguans.Count; i++)
        {
            if(pveInfo.daguans[i].id == pveInfo.currentDaGuan.info.id)
            {
                daguanSelectedIndex = i;
                break;
            }
        }
        daguanList.UpdateList(pveInfo.daguans, daguanSelectedIndex);
        daguanList.CheckedValue = pveInfo.daguans[daguanSelectedIndex];
    }

    /// <summary>
    /// Status 0 is closed, 1 ready to open with a green label, 2 already opened with a red label;
    /// any other value leaves the sprite and label as they were. Setting playBoxFx to false keeps a
    /// ready box from starting its effect.
    /// </summary>
    void LoadBox(UISprite box, UIButton boxBtn, UI3DFX fx, int boxStatus,string cannotOpenName,string canOpenName,string openedName, bool playBoxFx = true)
    {
        if (boxStatus == 0)
        {
            box.spriteName = cannotOpenName;
            rewardStatus.text = string.Empty;
            fx.Stop();
        }
        else if (boxStatus == 1)
        {
            box.spriteName = canOpenName;
            rewardStatus.text = Localization.instance.Get("daguanrewardcanreceive");
            rewardStatus.color = Color.green;
            if (playBoxFx)
            {
                if (!fx.IsPlaying)
                    fx.Play();
            }
        }
        else if (boxStatus == 2)
        {
            box.spriteName = openedName;
            rewardStatus.text = Localization.instance.Get("daguanrewardreceived");
            rewardStatus.color = Color.red;
            fx.Stop();
        }
    }

    /// <summary>
    /// Only a ready box requests the reward. On success the shared reward view is shown, reusing
    /// viewObj, with this chapter's items, and the header is reloaded.
    /// </summary>
    private void OnBoxClick(GameObject sender)
    {

        if (pveInfo.currentDaGuan.info.boxStatus == 1)
            SingletonBehaviour<HttpWrapper>.instance.GetDaguanReward(currentDaGuan, success =>
                {
                    if (success)
                    {
                        viewObj = ReceivedItemView.ShowReceivedItemView(gameObject, viewObj, daGuanRewards.Find(d => d.id == currentDaGuan).rewardItems);

                        LoadDaGuanDetail(pveInfo.currentDaGuan);
                    }
                });
    }

    /// <summary>
    /// The reward preview is visible only while the box is held down.
    /// </summary>
    private void OnBoxPress(GameObject sender)
    {
        rewardPanel.SetActive(true);
    }

    private void OnBoxRelease(GameObject sender)
    {
        rewardPanel.SetActive(false);
    }

    /// <summary>
    /// Also sets the static currentDaGuan to this chapter's id. The chapter must have an entry in
    /// daGuanRewards. Reward slots past the item count are hidden; with two items, slots 0 and 1
    /// are shown and slots 2 and 3 hidden.
    /// </summary>
    void LoadDaGuanDetail(DaGuanDetail daguan, bool playBoxFx = true)
    {
        currentDaGuan = daguan.info.id;
        string key = PVEHelper.GetDaGuanKey(currentDaGuan);
        title.text = ResTableFullNameWrapper.GetItem("pve_daguan",key,"title");
        LoadBox(copperBox, copperBoxBtn, boxFx, daguan.info.boxStatus, "ui_com_baoxiang1", "ui_com_baoxiang1_2", "ui_com_baoxiang1_3",playBoxFx);

        currentStar.text = daguan.info.star.ToString();
        ditu.mainTexture = SingletonBehaviour<ObjectCache>.instance.SharedObject(ResTableFullNameWrapper.GetItem("pve_daguan",PVEHelper.GetDaGuanKey(currentDaGuan),"logo")) as Texture;

        var rewardItems = daGuanRewards.Find(d => d.id == currentDaGuan).rewardItems;
        for (int i = 0; i < rewardProps.Count; i++)
        {
            if (i < rewardItems.Count)
            {
                rewardProps[i].gameObject.SetActive(true);
                rewardProps[i].BindValue(rewardItems[i]);
            }
            else
                rewardProps[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the list first, then the header without starting the box effect, then the stage
    /// markers.
    /// </summary>
    void LoadValue(InitPVEResp pveInfo)
    {
        LoadDaGuan(pveInfo);
        LoadDaGuanDetail(pveInfo.currentDaGuan, false);
        LoadXiaoGuan();
    }

    protected override void DoShow3D()
    {
        SingletonBehaviour<MainSceneLoader>.instance.ShowScene(true);
    }

    /// <summary>
    /// pars[0] picks a chapter and resets the stage to 0; pars[1], if present, picks a stage. With
    /// both, the stage detail opens once loading is done.
    /// </summary>
    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        pveInfo = null;

        if(pars != null)
        {
            if (pars.Length >= 1)
            {
                currentDaGuan = (int)pars[0];
                currentXiaoGuan = 0;
            }
            if (pars.Length >= 2)
                currentXiaoGuan = (int)pars[1];    
        }

        // Taken before the server call, since LoadDaGuanDetail needs it to look up chapter
        // rewards.
        daGuanRewards = SingletonBehaviour<HttpWrapper>.instance.SysInfo.daGuanRewards;

        SingletonBehaviour<HttpWrapper>.instance.InitPVE(currentDaGuan, currentXiaoGuan,resp=>{
            pveInfo = resp;

            var assets = new List<string>();
            CheckAssets(pveInfo, assets);
            // UI filling waits until the queued assets are in the cache.
            SingletonBehaviour<ObjectCache>.instance.CacheAssets(false,groupName,null,() =>{
                LoadHint();
                LoadValue(pveInfo);
                rewardPanel.SetActive(false);
                if (onFinished != null)
                {
                    onFinished();
                    // Only runs when onFinished was given.
                    if (pars != null && pars.Length >= 2)
                    {
                        ClickCurrent();
                    }
                }     
            },assets.ToArray());
        });
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();
        daguanList.Reposition();
        PlayFX();
    }

	/// <summary>
	/// Item i is bound to list entry i, so the list can hold no more entries than the ten markers.
	/// Position comes from the table's x and y columns. The current marker is the one where
	/// curDaGuan equals daguanID and curXiaoGuan equals the stage id.
	/// </summary>
	void LoadXiaoGuan(int daguanID, int curDaGuan, int curXiaoGuan, List<XiaoGuan> list)
	{
		for (int i = 0; i < list.Count; i++) {
			PVEXiaoGuanItem item = xiaoguanList [i];
			XiaoGuan data = list [i];
			string key = PVEHelper.GetXiaoGuanKey (data.daguanID, data.id);
			float x = ResTableFullNameWrapper.GetIntItem ("pve_xiaoguan", key, "x");
			float y = ResTableFullNameWrapper.GetIntItem ("pve_xiaoguan", key, "y");
			item.transform.localPosition = new Vector3 (x, y, 0);
			item.BindValue (curDaGuan == daguanID && curXiaoGuan == data.id, data);
		}
	}

    void LoadXiaoGuan()
    {
        LoadXiaoGuan(pveInfo.currentDaGuan.info.id,pveInfo.currentDaGuanIndex, pveInfo.currentXiaoGuanIndex, pveInfo.currentDaGuan.xiaoGuans);
    }

    #endregion
}
