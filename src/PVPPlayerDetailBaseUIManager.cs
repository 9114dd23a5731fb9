/*
 * Shared base for PVP player detail screens. InitOther binds the fight label, the effect and four
 * wuJiang panels, and DoEnable creates the camera the head titles use. Subclasses set pvpInfo and
 * oppInfo and then call LoadWuJiangs, which places the models in the pvp scene and fills the
 * panels. The challenge and formation buttons check the remaining count, close this screen behind
 * the battle loading view and send StartPVPReq; DeActive removes the camera, the models and their
 * titles.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class PVPPlayerDetailBaseUIManager : UIManager
{
    public UILabel fight;
    public UI3DFX fightFX;
    public List<PVPOpponentWuJiangItem> wujiangs;

    protected PlayerBaseInfo oppInfo;
    protected PVPInfo pvpInfo;
    private GameObject cfwCam;
    private Camera PVPPlayerCamera;
    /// <summary>
    /// Adds a PVPOpponentWuJiangItem to each of the first four container objects, so the number of
    /// panels, and the number of models LoadWuJiangs shows, is fixed at four.
    /// </summary>
    protected override void InitOther()
    {
        hideTopWindow = true;
        List<UILabel> lbs = GetComponent<UILabelContainer>().labels;
        List<GameObject> gos = GetComponent<GameObjectContainer>().pars;
        List<UI3DFX> fxs = GetComponent<UI3DFxContainer>().ui3dFx;

        fight = lbs[0];
        fightFX = fxs[0];
        wujiangs = new List<PVPOpponentWuJiangItem>()
        {
            gos[0].AddComponent<PVPOpponentWuJiangItem>(),
            gos[1].AddComponent<PVPOpponentWuJiangItem>(),
            gos[2].AddComponent<PVPOpponentWuJiangItem>(),
            gos[3].AddComponent<PVPOpponentWuJiangItem>()
        };
    }

    /// <summary>
    /// Builds the camera once per activation; DeActive destroys it, so the next enable creates a
    /// new one. Its mask covers only the Default, Body and Weapon layers, and depth 2 with
    /// depth-only clearing draws it over lower cameras without wiping their color.
    /// </summary>
    protected override void DoEnable()
    {
        if (cfwCam == null)
        {
            cfwCam = new GameObject("PVPPlayer");
            PVPPlayerCamera = cfwCam.AddComponent<Camera>();
            PVPPlayerCamera.clearFlags = CameraClearFlags.Depth;
            PVPPlayerCamera.depth = 2f;
            PVPPlayerCamera.cullingMask = (1 << LayerManager.Default) | (1 << LayerManager.Body) | (1 << LayerManager.Weapon);
            PVPPlayerCamera.fieldOfView = 30f;
            PVPPlayerCamera.nearClipPlane = 0.01f;
            PVPPlayerCamera.farClipPlane = 150f;
            PVPPlayerCamera.transform.localPosition = new Vector3(1.071f, 0.861f, 0f);
            PVPPlayerCamera.transform.localRotation = Quaternion.Euler(358.3f, 270f, 0f);
            PVPPlayerCamera.rect = new Rect(0f, 0f, 1f, 1f);
            PVPPlayerCamera.orthographic = false;
        }
    }

    protected string SceneName
    {
        get
        {
            return "pvp";
        }
    }

    protected LightmapTime LightMapTime
    {
        get
        {
            return LightmapTime.Day;
        }
    }

    /// <summary>
    /// Collects the scene, its Day lightmap and the head title prefab so subclasses can cache them
    /// before the 3D view is shown. The lightmap name is derived from the scene's full name.
    /// </summary>
    protected virtual void CheckAssets(List<string> assets)
    {
        string sfullname = ResTableFullNameWrapper.GetSceneFullName(SceneName);
        string lfullname = ResTableFullNameWrapper.GetLightmapFullName(sfullname, LightMapTime);
        AddAsset(assets, sfullname);
        AddAsset(assets, lfullname);
        AddAsset(assets, "ui_hud_pvpwuJianginfo");
    }

    /// <summary>
    /// Shows the pvp scene at the origin and hides the main scene.
    /// </summary>
    protected override void DoShow3D()
    {
        SingletonBehaviour<UI3DHelper>.instance.ShowScene(SceneName, Vector3.zero, Vector3.zero, LightMapTime);
        SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
    }

    /// <summary>
    /// Starts the fight effect only when it is not already playing, so showing the screen again
    /// does not restart it.
    /// </summary>
    protected override void DoShowUI()
    {
        if (!fightFX.IsPlaying)
        {
            fightFX.Play(null);
        }
    }

    /// <summary>
    /// Tears down what DoEnable and LoadWuJiangs created: the camera, the wuJiang models with their
    /// titles, and then whatever UI3DHelper still holds.
    /// </summary>
    protected override void DeActive()
    {
        if (cfwCam != null)
        {
            Destroy(cfwCam);
        }
        ClearWuJiangs();
        SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
    }

    /// <summary>
    /// Walks the 3D root from the last child to the first. It removes each child whose name does
    /// not start with scene_, destroying its head title first, and keeps the scene objects.
    /// </summary>
    protected void ClearWuJiangs()
    {
        Transform root = SingletonBehaviour<UI3DHelper>.instance.Root.transform;
        for (int i = root.childCount - 1; i >= 0; i--)
        {
            Transform t = root.GetChild(i);
            if (!t.gameObject.name.StartsWith("scene_"))
            {
                SingletonBehaviour<HudTitleManager>.instance.DestroyHudTitle(t.gameObject);
                Destroy(t.gameObject);
            }
        }
    }

    /// <summary>
    /// The layout is fixed per count. Slots 0 and 1 stand at x -6 with z -1.8 and 1.8, facing 75
    /// and 105 degrees. Slots 2 and 3 stand further back at x -7.5 with z -0.8 and 0.8, at scale
    /// 1.1. With three entries, for example, the third stands at (-7.5, 0, -0.8), turned 85
    /// degrees.
    /// </summary>
    protected void LoadWuJiangs(List<PlayerWuJiangInfo> wuJiangs)
    {
        Vector3[] poss = new Vector3[wuJiangs.Count];
        Vector3[] rotates = new Vector3[wuJiangs.Count];
        Vector3[] sizes = new Vector3[wuJiangs.Count];
        switch (wuJiangs.Count)
        {
            case 1:
                poss[0] = new Vector3(-6f, 0f, -1.8f);
                rotates[0] = new Vector3(0f, 75f, 0f);
                sizes[0] = Vector3.one;
                break;
            case 2:
                poss[0] = new Vector3(-6f, 0f, -1.8f);
                rotates[0] = new Vector3(0f, 75f, 0f);
                sizes[0] = Vector3.one;
                poss[1] = new Vector3(-6f, 0f, 1.8f);
                rotates[1] = new Vector3(0f, 105f, 0f);
                sizes[1] = Vector3.one;
                break;
            case 3:
                poss[0] = new Vector3(-6f, 0f, -1.8f);
                rotates[0] = new Vector3(0f, 75f, 0f);
                sizes[0] = Vector3.one;
                poss[1] = new Vector3(-6f, 0f, 1.8f);
                rotates[1] = new Vector3(0f, 105f, 0f);
                sizes[1] = Vector3.one;
                poss[2] = new Vector3(-7.5f, 0f, -0.8f);
                rotates[2] = new Vector3(0f, 85f, 0f);
                sizes[2] = new Vector3(1.1f, 1.1f, 1.1f);
                break;
            case 4:
                poss[0] = new Vector3(-6f, 0f, -1.8f);
                rotates[0] = new Vector3(0f, 75f, 0f);
                sizes[0] = Vector3.one;
                poss[1] = new Vector3(-6f, 0f, 1.8f);
                rotates[1] = new Vector3(0f, 105f, 0f);
                sizes[1] = Vector3.one;
                poss[2] = new Vector3(-7.5f, 0f, -0.8f);
                rotates[2] = new Vector3(0f, 85f, 0f);
                sizes[2] = new Vector3(1.1f, 1.1f, 1.1f);
                poss[3] = new Vector3(-7.5f, 0f, 0.8f);
                rotates[3] = new Vector3(0f, 95f, 0f);
                sizes[3] = new Vector3(1.1f, 1.1f, 1.1f);
                break;
        }

        // Earlier models are recycled before the new ones load. Each of the four panels is then
        // shown and bound when an entry exists for it and hidden otherwise; two entries, for
        // example, leave panels 2 and 3 hidden.
        SingletonBehaviour<UI3DHelper>.instance.RecycleAll3DModel();
        for (int i = 0; i < wujiangs.Count; i++)
        {
            if (i < wuJiangs.Count)
            {
                var wuJiang = wuJiangs[i];
                Load3D(wuJiang, poss[i], rotates[i], sizes[i]);
                wujiangs[i].gameObject.SetActive(true);
                wujiangs[i].BindValue(wuJiangs[i]);
            }
            else
            {
                wujiangs[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Binds and plays the first name in actions, so the row must contain at least one element.
    /// </summary>
    private void DoAni(GameObject obj, string[] actions)
    {
        string aniFullName = ResTableFullNameWrapper.AjustActionFullName(actions[0]);
        AnimationBehaviour ani = ModelWrapper.BindAni(obj, 1, aniFullName, 0.1f);
        ani.A(1, false, true);
    }

    /// <summary>
    /// Reads the mainAni row named stand for this wuJiang and passes it to the loader, which
    /// creates the model at x -100 instead of at pos. Once the model loads, the callback adds a
    /// head title drawn through PVPPlayerCamera, plays the first action and attaches the effects
    /// for the star level. Only then does it move the model to pos, through a coroutine on this
    /// manager that stops if this object is deactivated first.
    /// </summary>
    private void Load3D(PlayerWuJiangInfo wuJiang, Vector3 pos, Vector3 rotate, Vector3 size)
    {
        IResTable anis = ResTableContainer.GetTable("mainAni");
        string[] infos = anis.GetRow(wuJiang.wuJiangName, "stand");
        Vector3 cfsPos = new Vector3(-100f, 0f, 0f);
        var uiManager = SingletonBehaviour<UI3DHelper>.instance;
        uiManager.DoLoad3DModel(uiManager.UI3DGroup,
            wuJiang.wuJiangName, wuJiang.weaponHandType, wuJiang.weaponModelName, wuJiang.weaponAssistName,
            cfsPos, rotate, size,
            false, infos, uiManager.ActionAniAsset,
            delegate(GameObject obj)
            {
                // When the loader returns null, the title, the animation and the positioning are
                // all skipped.
                if (obj != null)
                {
                    var hudTitle = SingletonBehaviour<HudTitleManager>.instance.CreateHudTitle(PVPPlayerCamera, obj, "ui_hud_pvpwuJianginfo", new object[] { DropHelper.DropTitle(wuJiang.wuJiangName), wuJiang.level, wuJiang.star }, 2.2f, typeof(HudWuJiangTitle));
                    SingletonBehaviour<HudTitleManager>.instance.UpdateValue(obj);

                    DoAni(obj, infos);
                    SingletonBehaviour<UI3DHelper>.instance.LoadWuJiangFx(obj, wuJiang.wuJiangName, wuJiang.star, string.Empty);
                    StartCoroutine(SingletonBehaviour<UI3DHelper>.instance.SetPosition(obj, pos));
                }
            });
    }

    /// <summary>
    /// Broadcasts oppInfo to MsgCenterT listeners and then builds the request from the opponent's
    /// playerID and the four wuJiang names. It sets the TalkingData mission id to PVP before
    /// HttpWrapper starts the PVPBattle level.
    /// </summary>
    private void StartFightClick(string wuJiang1, string wuJiang2, string wuJiang3, string wuJiang4)
    {
        //这行代码很违背软件设计，但是为了省事
        MsgCenterT<int>.instance.Broadcast(28, oppInfo);

        StartPVPReq req = new StartPVPReq();
        req.oppId = oppInfo.playerID;
        req.wuJiang1 = wuJiang1;
        req.wuJiang2 = wuJiang2;
        req.wuJiang3 = wuJiang3;
        req.wuJiang4 = wuJiang4;
        SingletonBehaviour<TalkingData>.instance.MissionId = "PVP";
        SingletonBehaviour<HttpWrapper>.instance.StartLevel<StartPVPReq>("PVPBattle", req);
    }

    /// <summary>
    /// Blocks a challenge when leaveCount is 0 or below and shows the localized
    /// pvpleavecountnotenough text for 3 seconds.
    /// </summary>
    private bool CheckLeaveCount()
    {
        Localization local = Localization.instance;

        if (pvpInfo.leaveCount <= 0)
        {
            SingletonBehaviour<FloatView>.instance.Show(local.Get("pvpleavecountnotenough"), true, 3.0f);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Order matters here. The loading view appears first, this screen closes behind it, and the
    /// fight request is sent only after the close finishes, with all four wuJiang names empty.
    /// </summary>
    protected void OnTiaoZhanClick(GameObject sender)
    {
        if (CheckLeaveCount())
        {
            SingletonBehaviour<BattleLoading>.instance.ResetShow(delegate()
            {
                ReturnBack(gameObject, delegate()
                {
                    StartFightClick(string.Empty, string.Empty, string.Empty, string.Empty);
                });
            });
        }
    }

    /// <summary>
    /// Callback from the formation window; obj must hold four strings at indices 0 to 3. It closes
    /// the screen UIController currently holds, not this one, and then starts the fight with those
    /// names.
    /// </summary>
    protected void OnFormationFight(object[] obj)
    {
        SingletonBehaviour<BattleLoading>.instance.ResetShow(delegate()
        {
            ReturnBack(SingletonBehaviour<UIController>.instance.uiManager.gameObject, 2, delegate()
            {
                StartFightClick((string)obj[0], (string)obj[1], (string)obj[2], (string)obj[3]);
            });
        });
    }

    /// <summary>
    /// Opens ui_win_pveformation with HttpWrapper's PVPBattleFormation, OnFormationFight as the
    /// handler and the localized fight label. The remaining count is checked here and not again in
    /// OnFormationFight.
    /// </summary>
    protected void OnFormationClick(GameObject sender)
    {
        if (CheckLeaveCount())
        {
            Action<object[]> OnFormationHandler = OnFormationFight;
            string action = Localization.instance.Get("fight");
            Formation f = SingletonBehaviour<HttpWrapper>.instance.PVPBattleFormation;
            ShowWindow(gameObject, "ui_win_pveformation", new object[] { f, OnFormationHandler, action, null }, true, null);
        }
    }

    protected void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(gameObject);
    }
}
