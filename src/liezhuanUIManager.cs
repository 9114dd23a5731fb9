using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;
using System;

/// <summary>
/// Drives a screen that lists WuJiangBase entries and, for the selected one, shows its stages
/// alongside a 3D model in a loaded scene. DoInitShow requests the init data, caches the scene and
/// then the item prefabs, fills the list and selects the entry named by liezhuanDetail.wuJiang.
/// Tapping or sliding to an entry fetches its detail and reloads the labels, the stage list and the
/// model. Tapping a stage gates on the previous stage and the player level, then opens a detail
/// window or offers to buy more count. Messages 116 and 125 carry the flow into battle.
/// liezhuanResp is shared by every handler and is set in the init callback.
/// </summary>
public class liezhuanUIManager : UIManager
{
	/// <summary>
	/// Both caching passes in DoInitShow use this group, so DeActive's ClearGroup releases both of
	/// them together.
	/// </summary>
	private const string groupName = "WuJiangLieZhuanDetail";

    public UILabel wuJiangName;
    public List<GameObject> stars;
    public UILabel level;
    public UISprite country;

    public LieZhuanXiaoGuanList xiaoGuanList;
    public LieZhuanWuJiangList wuJiangList;

    public FingerMove fingerMove;

    public UI3DFX jiantoushang;
    public UI3DFX jiantouxia;
    public UI3DFX leftFX;
    public UI3DFX rightFX;

    private LieZhuanInitResp liezhuanResp;

    private GameObject obj;
    private int currentXiaoGuan;
    private GameObject cfwCam;
    private int checkIndex;
    private bool hintable;

    private string wujiangName;

	/// <summary>
	/// Widgets are taken by fixed container index, so the prefab order must match. pars[0] to
	/// pars[4] are the five star objects, so at most five stars can show. The list and FingerMove
	/// components are added at runtime to pars[5], pars[6] and pars[7], and the callbacks are wired
	/// here.
	/// </summary>
	protected override void InitOther()
	{
		resetTopWindow = true;
        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
        List<UI3DFX> ui3dfx = GetComponent<UI3DFxContainer>().ui3dFx;

        wuJiangName = labels[0];
        stars = new List<GameObject>() { pars[0], pars[1], pars[2], pars[3], pars[4] };
        level = labels[1];
        country = sprites[0];

        xiaoGuanList = pars[5].AddComponent<LieZhuanXiaoGuanList>();
        wuJiangList = pars[6].AddComponent<LieZhuanWuJiangList>();

        fingerMove = pars[7].AddComponent<FingerMove>();

        jiantoushang = ui3dfx[0];
        jiantouxia = ui3dfx[1];
        leftFX = ui3dfx[2];
        rightFX = ui3dfx[3];

        xiaoGuanList.OnBtnClick = OnXiaoGuanDetail;
        wuJiangList.OnDetailClick = OnLieZhuanDetail;

        // A left swipe moves to the next entry and a right swipe to the previous one.
        fingerMove.onSlideLeft = MoveNext;
        fingerMove.onSlideRight = MoveBefore;
	}

	#region 滑动
	private string SceneName { get { return "lzjm"; } }
	private LightmapTime LightTime { get { return LightmapTime.None; } }

	/// <summary>
	/// Clamped at index 0: at the first entry the swipe is ignored; otherwise that entry is made
	/// the list's checked value.
	/// </summary>
	private void MoveBefore()
	{
        if (checkIndex <= 0)
        {
            return;
        }
        --checkIndex;
        wuJiangList.CheckedValue = liezhuanResp.wuJiangs[checkIndex];
    }

	/// <summary>
	/// Clamped at the last index: with 5 entries, index 4 stays at 4.
	/// </summary>
	private void MoveNext()
	{
        if (checkIndex >= liezhuanResp.wuJiangs.Count - 1)
        {
            return;
        }
        ++checkIndex;
        wuJiangList.CheckedValue = liezhuanResp.wuJiangs[checkIndex];
    }
	#endregion

    /// <summary>
    /// The reply replaces liezhuanDetail and redraws the panel and model. checkIndex is then
    /// resynced, so later swipes continue from the tapped entry; FindIndex falls back to 0 for an
    /// unknown name.
    /// </summary>
    private void DoOnLieZhuanDetail(WuJiangBase info)
    {
        SingletonBehaviour<HttpWrapper>.instance.LieZhuanDetail(info.name, (LieZhuanItem resp) =>
        {
            liezhuanResp.liezhuanDetail = resp;
            LoadWuJiangDetail(liezhuanResp.liezhuanDetail);
            Load3DModel(liezhuanResp.liezhuanDetail);
            checkIndex = FindIndex(liezhuanResp.liezhuanDetail.wuJiang);
        });
    }

    //点击武将事件
    private void OnLieZhuanDetail(WuJiangBase info)
    {
		DoOnLieZhuanDetail(info);
    }

	/// <summary>
	/// Ids that are not in the current detail are ignored without a message.
	/// </summary>
	public void ClickXiaoGuan(int xiaoguanID)
	{
        LieZhuanXiaoGuan xiaoGuan = null;
        for (int i = 0; i < liezhuanResp.liezhuanDetail.xiaoGuans.Count; ++i)
        {
            LieZhuanXiaoGuan val = liezhuanResp.liezhuanDetail.xiaoGuans[i];
            if (val.xiaoguanId == xiaoguanID)
            {
                xiaoGuan = val;
                break;
            }
        }
        if (xiaoGuan != null)
        {
            OnXiaoGuanDetail(xiaoGuan);
        }
	}

    //点击小关事件
    private void OnXiaoGuanDetail(LieZhuanXiaoGuan xiaoGuan)
    {
        // The previous stage is looked up as id minus one. When none exists, as for id 1 looking
        // up 0, the passed check is skipped; otherwise that stage must be passed.
        var preXiaoGuan = SingletonBehaviour<HttpWrapper>.instance.FindLieZhuanXiaoGuan(xiaoGuan.wuJiang, xiaoGuan.xiaoguanId - 1);
        if (preXiaoGuan != null)
        {
            if (!preXiaoGuan.isPassed)
            {
                SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("liezhuanxiaoguanlocked"));
                return;
            }
        }
        // The level check comes first. A positive leaveCount then opens the detail window, and
        // zero offers a purchase; negative counts fall through with no action.
        if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < xiaoGuan.unlockLevel)
        {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("UnLockLevel"), xiaoGuan.unlockLevel));
        }
        else if (xiaoGuan.leaveCount > 0)
        {
            // currentXiaoGuan is recorded here for StartFight and LevelLoaded. The window receives
            // ChangeValue so it can refresh this screen's stage list.
            Action changeHandler = ChangeValue;
            currentXiaoGuan = xiaoGuan.xiaoguanId;

            ShowWindow(gameObject, "ui_win_liezhuanxiaoguandetail", new object[] { xiaoGuan.wuJiang, xiaoGuan, SingletonBehaviour<HttpWrapper>.instance.BattleFormation, changeHandler }, true, null);
        }
        else if (xiaoGuan.leaveCount == 0)
        {
            // The purchase dialog appears only when the buy count check passes and CheckGold
            // accepts buyMoney.
            if (CheckStatusHelper.CheckLieZhuanBuyCount(xiaoGuan.buyCount))
            {
                if (SingletonBehaviour<TopWindowContent>.instance.CheckGold(xiaoGuan.buyMoney))
                {
                    var loc = Localization.instance;
                    // The text shows the remaining and the maximum purchases; for example, with a
                    // maximum of 5 and buyCount 2 it shows 3 of 5.
                    var maxCount = SingletonBehaviour<HttpWrapper>.instance.SysInfo.CurrentVIPBuyCount.liezhuanGuanQiaCount;
                    var content = string.Format(loc.Get("LieZhuanBuyHint"), maxCount - xiaoGuan.buyCount, maxCount);
                    ShowBuyCountAlertView(loc.Get("BuyTitle"), content, xiaoGuan.buyMoney, loc.Get("cancel"), null, loc.Get("sure"), () =>
                    {
                        // The purchase is logged to analytics before the request. On success the
                        // top bar refreshes and the current liezhuanResp.liezhuanDetail is
                        // redrawn.
                        TDGAItem.OnPurchase("BuyLieZhuanCount_" + xiaoGuan.wuJiang + "_" + xiaoGuan.xiaoguanId, 1, xiaoGuan.buyMoney);
                        SingletonBehaviour<HttpWrapper>.instance.BuyLieZhuanCount(xiaoGuan.wuJiang, xiaoGuan.xiaoguanId, success =>
                        {
                            if (success)
                            {
                                SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
                                LoadWuJiangDetail(liezhuanResp.liezhuanDetail);
                            }
                        });
                    }, false, "ui_com_yuanbao1");
                }
            }
        }
    }

   	/// <summary>
   	/// Destroys the model and camera and recycles the 3D helpers, but keeps the cache group, unlike
   	/// DeActive, so doUnhide can show the screen again.
   	/// </summary>
   	public override void doHide ()
	{
	    if (obj != null) 
        {
            UnityEngine.Object.Destroy(obj);
            obj = null;
        }
		UnityEngine.Object.Destroy(cfwCam);
		cfwCam = null;
		SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
	}

    /// <summary>
    /// The model was destroyed in doHide, so the detail for the current name is fetched again to
    /// rebuild it. If that name is not in the list, no reload happens, but the effects still play.
    /// </summary>
    public override void doUnhide()
    {
		DoShow3D();

		string defaultName = liezhuanResp.liezhuanDetail.wuJiang;
		WuJiangBase binfo = null;
		for (int i = 0; i < liezhuanResp.wuJiangs.Count; i++)
		{
		    WuJiangBase info = liezhuanResp.wuJiangs[i];
		    if (info.name.Equals(defaultName))
		    {
		        binfo = info;
		        break;
		    }
		}
		if (binfo != null)
		{
			DoOnLieZhuanDetail(binfo);
		}
		PlayFX();
	}

    //加载 武将列表
    private void LoadWuJiangs(List<WuJiangBase> infos, string currentName)
    {
		// pos stays 0 when currentName matches no entry, so the list then starts at the first
		// entry.
		var pos = 0;
		for (var i = 0; i < infos.Count; i++)
		{
		    if (infos[i].name.Equals(currentName))
		    {
				pos = i;
		        break;
		    }
		}
		wuJiangList.UpdateList(infos, pos);
    }

    //加载 武将详情
    private void LoadWuJiangDetail(LieZhuanItem detail)
    {
        // Data comes from HttpWrapper.GetWuJiang by name. The first star-count star objects are
        // shown: star 3 turns on stars[0] to stars[2] and hides the other two, and any value above
        // 5 shows all five.
        WuJiangBase wuJiang = SingletonBehaviour<HttpWrapper>.instance.GetWuJiang(detail.wuJiang);
        wuJiangName.text = ResTableFullNameWrapper.GetItem("actor", wuJiang.name, "title");
        level.text = "Lv." + wuJiang.level;
        int starNum = wuJiang.star;
        for (var i = 0; i < stars.Count; i++)
        {
            if (i < starNum)
            {
                stars[i].SetActive(true);
            }
            else
            {
                stars[i].SetActive(false);
            }
        }
        // Only values 0 to 3 set a sprite; any other value keeps the previous sprite.
        var county = wuJiang.county;
        if (county == 0)
        {
            country.spriteName = "ui_com_wei1";
        }
        else if (county == 1)
        {
            country.spriteName = "ui_com_shu1";
        }
        else if (county == 2)
        {
            country.spriteName = "ui_com_wu1";
        }
        else if (county == 3)
        {
            country.spriteName = "ui_com_qun1";
        }
        country.MakePixelPerfect();

        // The stage list is rebuilt from index 0 and repositioned before DoAfterChangeWindow runs.
        xiaoGuanList.UpdateList(detail.xiaoGuans, 0);
        xiaoGuanList.Reposition();

        DoAfterChangeWindow();
    }
    private void Load3DModel(LieZhuanItem detail)
    {
        // Earlier models are recycled first. obj is assigned in the load callback, so it holds the
        // latest model, which doHide and DeActive destroy.
        var wuJ = SingletonBehaviour<HttpWrapper>.instance.GetWuJiang(detail.wuJiang);
        SingletonBehaviour<UI3DHelper>.instance.RecycleAll3DModel();
        SingletonBehaviour<UI3DHelper>.instance.Load3DAniModel(wuJ.name, wuJ.weaponHandType, wuJ.weapon, wuJ.assistWeapon, "stand", Vector3.zero, new Vector3(0, -15, 0), Vector3.one, (person) => {
            obj = person;
            SingletonBehaviour<UI3DHelper>.instance.LoadWuJiangFx(person, wuJ.name, wuJ.star);
        }, false);

    }


    /// <summary>
    /// Fills only the entry list; the detail panel is loaded through selection and
    /// DoOnLieZhuanDetail.
    /// </summary>
    private void LoadValue(LieZhuanInitResp resp)
    {
        LoadWuJiangs(resp.wuJiangs, resp.liezhuanDetail.wuJiang);
    }

	/// <summary>
	/// pars[0] is an optional name to open on, and pars[1] an optional stage id to open
	/// automatically. onFinished runs after the list is filled but before the selection and scene
	/// are shown.
	/// </summary>
	protected override void DoInitShow (object[] pars, Action onFinished)
	{
        hintable = false;
        // Null or empty pars send an empty name to InitLieZhuan.
        if (pars == null || pars.Length == 0)
        {
            wujiangName = string.Empty;
        }
        else if (pars.Length >= 1)
        {
            wujiangName = (string)pars[0];
        }

        SingletonBehaviour<HttpWrapper>.instance.InitLieZhuan(wujiangName, resp =>
        {
            liezhuanResp = resp;

            var assets = new List<string>();

            var sceneName = ResTableFullNameWrapper.GetSceneFullName(SceneName);
            AddAsset(assets, sceneName);

            SingletonBehaviour<ObjectCache>.instance.CacheAssets(true, groupName, null, delegate
            {
                SingletonBehaviour<UI3DHelper>.instance.Load3DSence(SceneName, LightTime);

                var assets2 = new List<string>();

                AddAsset(assets2, new string[] { "ui_item_liezhuanwujiang", "ui_item_liezhuanxiaoguan" });

                SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, delegate
                {
                    LoadValue(liezhuanResp);

                    onFinished();

                    // Indexing wuJiangs needs a non-empty list; FindIndex returns 0 when the
                    // detail name is absent.
                    checkIndex = FindIndex(liezhuanResp.liezhuanDetail.wuJiang);
                    wuJiangList.CheckedValue = liezhuanResp.wuJiangs[checkIndex];
                    SingletonBehaviour<UI3DHelper>.instance.ShowScene(this.SceneName, Vector3.zero, Vector3.zero, this.LightTime);

                    // A second parameter must be an int stage id; ClickXiaoGuan then runs the same
                    // gates as a tap.
                    if (pars != null)
                    {
                        if (pars.Length >= 2)
                        {
                            ClickXiaoGuan((int)pars[1]);
                        }
                    }


                }, assets2.ToArray());

            }, assets.ToArray());
        });
	}

    /// <summary>
    /// Re-requests with the same wujiangName and refills only the entry list.
    /// </summary>
    public override void AfterReloadValue()
    {
        SingletonBehaviour<HttpWrapper>.instance.InitLieZhuan(wujiangName, resp => {
            liezhuanResp = resp;
            LoadValue(liezhuanResp);
        });
    }

    protected override void DoShow3D()
    {
		SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
		SingletonBehaviour<UI3DHelper>.instance.ShowScene(SceneName, Vector3.zero, Vector3.zero, LightTime);
    }

    /// <summary>
    /// hintable is false from DoInitShow until one frame after DoShowUI starts doHint.
    /// </summary>
    private bool showHint(GameObject obj)
    {
        return hintable;
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();

        wuJiangList.Reposition();

        StartCoroutine(doHint());

		PlayFX();
    }

	/// <summary>
	/// Effects that are already playing are not restarted. The side effects play only with more
	/// than 7 entries: 8 entries play them, 7 do not.
	/// </summary>
	private void PlayFX()
	{
		if (!jiantoushang.IsPlaying)
		{
			jiantoushang.Play();
		}
		if (!jiantouxia.IsPlaying)
		{
			jiantouxia.Play();
		}
		if (liezhuanResp.wuJiangs.Count > 7)
		{
			if (!leftFX.IsPlaying)
			{
				leftFX.Play();
			}
			if (!rightFX.IsPlaying)
			{
				rightFX.Play();
			}
		}
	}

    /// <summary>
    /// Yields one frame before setting hintable.
    /// </summary>
    IEnumerator doHint()
    {
        yield return null;
        hintable = true;
    }

    /// <summary>
    /// Returns the first index whose name matches, or 0 when none does.
    /// </summary>
    private int FindIndex(string detailName)
    {
        for (var i = 0; i < liezhuanResp.wuJiangs.Count; i++)
        {
            if (liezhuanResp.wuJiangs[i].name.Equals(detailName))
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Also clears the asset group cached by DoInitShow, which doHide leaves in place.
    /// </summary>
    protected override void DeActive()
    {
        if (obj != null)
        {
            UnityEngine.Object.Destroy(obj);
            obj = null;
        }
        SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName, false);

        UnityEngine.Object.Destroy(cfwCam);
        cfwCam = null;
        SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
    }

    /// <summary>
    /// The camera is created only when absent and lasts until doHide or DeActive destroys it. Depth
    /// 2 with depth-only clearing draws the Default, Body and Weapon layers over lower cameras.
    /// </summary>
    protected override void DoEnable()
    {
        if (cfwCam == null)
        {
            cfwCam = new GameObject("cfwWuJiangDetailCam");
            var cam = cfwCam.AddComponent<Camera>();
            cam.clearFlags = CameraClearFlags.Depth;
            cam.depth = 2;
            cam.cullingMask = 1 << LayerManager.Default | 1 << LayerManager.Body | 1 << LayerManager.Weapon;
            cam.fieldOfView = 30;
            cam.nearClipPlane = 0.01f;
            cam.farClipPlane = 300f;

            cam.transform.localPosition = new Vector3(-0.9f, 1.05f, 5.1f);
            cam.transform.localRotation = Quaternion.Euler(0, 180, 0f);

            cam.orthographic = false;

        }

        // These subscriptions are undone in DoDisable, so the handlers run only while the screen
        // is enabled.
        MsgCenterT<int>.instance.Subscribe(116, LevelLoaded);
        MsgCenterT<int>.instance.Subscribe(125, StartFightClick);
        SingletonBehaviour<AudioManager>.instance.PlayBg("music_main");
    }

    protected override void DoDisable()
    {
        MsgCenterT<int>.instance.Unsubscribe(116, LevelLoaded);
        MsgCenterT<int>.instance.Unsubscribe(125, StartFightClick);
    }

    /// <summary>
    /// The payload is an object[] of a Soldier[] and an Action. The battle window receives whether
    /// the current stage has at least one star, and the Action runs in the window callback before
    /// the loading screen is hidden.
    /// </summary>
    private void LevelLoaded(object obj)
    {
        var pars = (object[])obj;
        var dingXiang = (Soldier[])pars[0];
        var action = (Action)pars[1];
        battleUIManager.star = 0;

        ShowWindowWithOthersHide(gameObject, "ui_win_battle", new object[] { dingXiang, SingletonBehaviour<HttpWrapper>.instance.FindLieZhuanXiaoGuan(liezhuanResp.liezhuanDetail.wuJiang, currentXiaoGuan).star >= 1 }, true, () => {
            action.Invoke();
            SingletonBehaviour<BattleLoading>.instance.Hide();
        });
    }

    /// <summary>
    /// Builds the request from the current detail name and currentXiaoGuan, so a stage must have
    /// been opened first. MissionId becomes, for example, "PVE_LieZhuan_name_3" for stage 3.
    /// </summary>
    private void StartFight(string wuJiang1, string wuJiang2, string wuJiang3, string wuJiang4)
    {
        StartLieZhuanReq req = new StartLieZhuanReq();
        req.wuJiangName = liezhuanResp.liezhuanDetail.wuJiang;
        req.xiaoguanId = currentXiaoGuan;
        req.wuJiang1 = wuJiang1;
        req.wuJiang2 = wuJiang2;
        req.wuJiang3 = wuJiang3;
        req.wuJiang4 = wuJiang4;
        SingletonBehaviour<TalkingData>.instance.MissionId = string.Format("PVE_LieZhuan_{0}_{1}", req.wuJiangName, req.xiaoguanId);
        SingletonBehaviour<HttpWrapper>.instance.StartLevel<StartLieZhuanReq>("LieZhuanBattle", req);
    }

    /// <summary>
    /// The payload is four strings. The main scene is hidden and this window deactivated before the
    /// battle request is sent.
    /// </summary>
    private void StartFightClick(object obj)
    {
		SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
        var parms = (object[])obj;
        gameObject.SetActive(false);
        StartFight((string)parms[0], (string)parms[1], (string)parms[2], (string)parms[3]);
    }


	protected override void DoActive ()
	{
		SingletonBehaviour<BattleCamera>.instance.D();
	}

    //关闭
    void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(sender);
    }

    /// <summary>
    /// Passed to the stage detail window, so changes made there redraw the stage list from the
    /// current detail.
    /// </summary>
    void ChangeValue()
    {

        LoadWuJiangDetail(liezhuanResp.liezhuanDetail);    
    }
}
