/*
 * Runs a screen where the player picks a character from a list, views its 3D model in a day or
 * night scene, and claims power through a dialog attached above the model. DoInitShow fetches the
 * response and character list, caches the UI and scene assets under the freepower group, then
 * loads the scene and selects the first character. Each selection goes through LoadWuJiangDetail,
 * which caches the model and animation assets and starts LoadWuJiang; the dialog's button leads to
 * OnSleepBtnClick, whose success path plays the visit animation and then reports the added power.
 * DeActive frees the model, the cached group and the camera built in DoEnable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;
using UnityEngine;

public class freepowerUIManager : UIManager {
    private const string groupName = "freepower";
    /// <summary>
    /// Animation slots bound in LoadWuJiang: slot 1 holds the playing action, slot 2 the visit
    /// action.
    /// </summary>
    private const int Playing = 1;
    private const int Visit = 2;

    public LieZhuanWuJiangList wuJiangList;
    public UILabel power;

    public FingerMove fingerMove;

    public GameObject goCollider;
    public GameObject successPanel;
    public GameObject powerObj;
    public UILabel addPower;
    public UI3DFX fx;

    public GameObject stretch;
    public UI3DFX leftFX;
    public UI3DFX rightFX;

    private FreePowerResp myResp;
    private List<WuJiangBase> wujiangs = new List<WuJiangBase>();
    private GameObject currentObj;
    private GameObject cfwCam;

    private Camera main3DCamera;

    private WuJiangBase currentWuJiang;
    private int checkIndex;
    private bool showDialog = true;

    protected override void InitOther()
    {
        resetTopWindow = true;

        var labels = GetComponent<UILabelContainer>().labels;
        var gameObjs = GetComponent<GameObjectContainer>().pars;
        var ui3DFx = GetComponent<UI3DFxContainer>().ui3dFx;

        // Children are taken by container index, so the prefab's order must match; the list and
        // swipe components are added at runtime.
        wuJiangList = gameObjs[0].AddComponent<LieZhuanWuJiangList>();
        power = labels[0];

        fingerMove = gameObjs[1].AddComponent<FingerMove>();
        goCollider = gameObjs[2];

        successPanel = gameObjs[3];
        powerObj = gameObjs[4];
        addPower = labels[1];
        fx = ui3DFx[0];

        stretch = gameObjs[5];
        leftFX = ui3DFx[1];
        rightFX = ui3DFx[2];

        wuJiangList.OnDetailClick = LoadWuJiangDetail;
        // A left swipe steps to the next character and a right swipe to the previous one.
        fingerMove.onSlideLeft = MoveNext;
        fingerMove.onSlideRight = MoveBefore;
    }

    private string SceneName
    {
        get
        {
            // Local hours 7 through 18 count as day, e.g. 18:59 is day and 19:00 night; LightTime
            // applies the same hour rule.
            if (DateTime.Now.Hour >= 7 && DateTime.Now.Hour < 19)
            {
                return "cs_chat_day";
            }
            return "cs_chat_night";
        }
    }

    private LightmapTime LightTime
    {
        get
        {
            if (DateTime.Now.Hour >= 7 && DateTime.Now.Hour < 19)
            {
                return LightmapTime.Day;
            }
            return LightmapTime.Night;
        }
    }

    private void MoveBefore()
    {
        // Steps stop at the list ends, so the index stays within 0..Count-1.
        if (checkIndex <= 0) return;

        checkIndex--;

        wuJiangList.CheckedValue = wujiangs[checkIndex];
    }

    private void MoveNext()
    {
        if (checkIndex >= wujiangs.Count - 1) return;

        checkIndex++;

        wuJiangList.CheckedValue = wujiangs[checkIndex];
    }

    private void LoadWuJiangDetail(WuJiangBase wuJ)
    {
        currentWuJiang = wuJ;
        // The previous model and its HUD title are released before the new assets load, so the old
        // model does not stay in the scene meanwhile.
        if (currentObj)
        {
            HudTitleManager.instance.DestroyHudTitle(currentObj);
            currentObj.Free();
        }

        power.text = AssetHelper.FreePowerCount(currentWuJiang).ToString();

        var list = new List<string>();
        ModelWrapper.PrepareResOfModel(currentWuJiang.name, list, false);
        AniAsset(currentWuJiang.name, list);
        // The model is built only after its model and animation assets are cached under the
        // screen's group.
        ObjectCache.instance.CacheAssets(false, groupName, null, () =>
            {
                StartCoroutine(LoadWuJiang(new Vector3(-3f, 0f, 7.5f),new Vector3(0f, 120f,0f), Vector3.one));
            }, list.ToArray());
    }

    private IEnumerator LoadWuJiang(Vector3 pos, Vector3 rotate, Vector3 scale)
    {
        // The model is first placed at x = -100 with pos's y and z, and moved to pos only after
        // one frame.
        var fromPos = new Vector3(-100, pos.y, pos.z);
        var wuJiang = currentWuJiang;
        var gameObj = ModelWrapper.CreateModel3D(wuJiang.name,Soldier.CampType.A);
        gameObj.name = wuJiang.name;
        PlaneShadow.Decorate(gameObj);
        InitObj(gameObj, fromPos, rotate, scale);
        var aniName = LoadAni(wuJiang.name);
        var standby = ModelWrapper.BindAni(gameObj, 1, aniName[0]);
        var visit = ModelWrapper.BindAni(gameObj, 2, aniName[2]);
        standby.Play(1, true);
        yield return null;
        // If another character was selected during that frame, this model is freed and the newer
        // coroutine takes over.
        if (wuJiang != currentWuJiang)
        {
            gameObj.Free();
            yield break;
        }
        gameObj.transform.localPosition = pos;
        SingletonBehaviour<UI3DHelper>.instance.LoadWuJiangFx(gameObj, wuJiang.name, wuJiang.star, groupName);
        // Another coroutine may have set currentObj since LoadWuJiangDetail freed it, so that
        // model is released here too.
        if (currentObj && currentObj != gameObj)
        {
            HudTitleManager.instance.DestroyHudTitle(currentObj);
            currentObj.Free();
        }
        currentObj = gameObj;
        Action<GameObject> callback = OnSleepBtnClick;
        // The dialog is attached only until a claim succeeds, and only when
        // HttpWrapper.ShowFreePower returns true; its button calls OnSleepBtnClick.
        if (showDialog)
        {
            if (SingletonBehaviour<HttpWrapper>.instance.ShowFreePower())
            {
                var hud = HudTitleManager.instance.CreateHudTitle(main3DCamera, currentObj, "ui_item_freepowerdialog",
                                                                  new object[] { callback, myResp, currentWuJiang.name, LightTime },
                                                                  currentWuJiang.height, typeof(FreePowerDialog));
                HudTitleManager.instance.UpdateValue(currentObj, null);
            }
        }
    }

    private void InitObj(GameObject gameObj, Vector3 pos, Vector3 rotate, Vector3 scale)
    {
        gameObj.transform.parent = UI3DHelper.instance.Root.transform;
        gameObj.transform.position = pos;
        gameObj.transform.localRotation = Quaternion.Euler(rotate);
        gameObj.transform.localScale = scale;
        gameObj.SetActive(true);
    }

    private string[] LoadAni(string characterName)
    {
        var loader = ResTableContainer.Get("mainAni");
        // Columns come back in the requested order: actions 0 and 2 get full names, sounds 1 and 3
        // stay as read.
        var row = loader.GetRow(characterName,
                               new[] { "playing", "playingsound", "visit", "visitsound" });
        row[0] = ResTableFullNameWrapper.AjustActionFullName(row[0]);
        row[2] = ResTableFullNameWrapper.AjustActionFullName(row[2]);
        return row;
    }

    private void LoadValue()
    {
        // FindIndex with the first entry's name returns 0 and makes that entry current, so the
        // list always opens on its first character; this needs a non-empty list.
        checkIndex = FindIndex(wujiangs[0].name);
        wuJiangList.UpdateList(wujiangs, checkIndex);
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        SingletonBehaviour<HttpWrapper>.instance.InitFreePower(resp =>
            {
                myResp = resp;
                wujiangs = SingletonBehaviour<HttpWrapper>.instance.GetFreePowerWuJiangs();

                var assets = new List<string>
                                 {
                                     "ui_item_liezhuanwujiang",
                                     "ui_item_freepowerdialog",
                                 };

                var fullSceneName = ResTableFullNameWrapper.GetSceneFullName(SceneName);
                var fullLightmapName = ResTableFullNameWrapper.GetLightmapFullName(fullSceneName, LightTime);
                AddAsset(assets, fullSceneName);
                AddAsset(assets, fullLightmapName);

                ObjectCache.instance.CacheAssets(false, groupName, null, () =>
                    {
                        successPanel.SetActive(false);
                        SingletonBehaviour<UI3DHelper>.instance.Load3DSence(SceneName, LightTime);
                        LoadValue();
                        StartCoroutine(Refresh());
                        onFinished();
                    }, assets.ToArray());
            }, null);
    }

    private IEnumerator Refresh()
    {
        // Waits frame by frame while the response's timesup flag stays true, then removes all HUD
        // titles.
        while (myResp.timesup)
        {
            yield return null;
        }
        HudTitleManager.instance.Clear();
    }

    public override void AfterReloadValue()
    {
        SingletonBehaviour<HttpWrapper>.instance.InitFreePower(resp =>
            {
                myResp = resp;
                LoadValue();
            }, null);
    }

    protected override void DoAfterEnable()
    {
        goCollider.SetLayer(LayerManager.After3DUILayer);
    }

    private void AniAsset(string characterName, List<string> assets)
    {
        var aniNames = LoadAni(characterName);
        AddAsset(aniNames[0],null ,aniNames[1], assets);
        AddAsset(aniNames[2],null, aniNames[3], assets);
    }

    private void AddAsset(string actionName, string fxName, string soundName, List<string> assets)
    {
        // An empty action name skips its effect and sound as well.
        if (!string.IsNullOrEmpty(actionName))
        {
            AddAsset(assets, actionName);
            AddAsset(assets, fxName);
            AddAsset(assets, soundName);
        }
    }

    protected override void DoShow3D()
    {
        MainSceneLoader.instance.ShowScene(false);
        UI3DHelper.instance.ShowScene(SceneName,Vector3.zero,Vector3.zero, LightTime);
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();
        if (wujiangs.Count > 0)
        {
            wuJiangList.Reposition();

            wuJiangList.CheckedValue = wujiangs[checkIndex];

            // The left and right effects play only when the list has more than seven characters.
            if (wujiangs.Count > 7)
            {
                leftFX.Play(null);
                rightFX.Play(null);
            }
        }
    }

    private int FindIndex(string wuJiangName)
    {
        for (var i = 0; i < wujiangs.Count; i++)
        {
            // Also makes the match current; a name not found returns 0 without changing
            // currentWuJiang.
            if (wujiangs[i].name.Equals(wuJiangName))
            {
                currentWuJiang = wujiangs[i];
                return i;
            }
        }

        return 0;
    }

    protected override void DeActive()
    {
        // Releases everything the screen built; the camera is destroyed and nulled so DoEnable
        // builds a fresh one.
        if (currentObj != null)
        {
            Destroy(currentObj);
            currentObj = null;
        }
        ObjectCache.instance.ClearGroup(groupName);
        Destroy(cfwCam);
        cfwCam = null;
        UI3DHelper.instance.RecycleAll();
    }

    protected override void DoEnable()
    {
        // The camera is built once per activation, clears only depth at depth 2 so it draws over
        // lower-depth cameras, and renders the Default, Body and Weapon layers.
        if (cfwCam == null)
        {
            cfwCam = new GameObject("cfwWuJiangDetailCam");
            main3DCamera = cfwCam.AddComponent<Camera>();
            main3DCamera.clearFlags = CameraClearFlags.Depth;
            main3DCamera.depth = 2;
            main3DCamera.cullingMask = 1 << LayerManager.Default | 1 << LayerManager.Body | 1 << LayerManager.Weapon;
            main3DCamera.fieldOfView = 30.0f;
            main3DCamera.nearClipPlane = 0.01f;
            main3DCamera.farClipPlane = 300f;
            main3DCamera.transform.localPosition = new Vector3(2.6f, 1.2f, 3.6f);
            main3DCamera.transform.localRotation = Quaternion.Euler(0, -49f, 0);
            main3DCamera.orthographic = false;
        }

        SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2f);
    }

    protected override void DoActive()
    {
        SingletonBehaviour<BattleCamera>.instance.D();
    }

    private void OnCloseBtnClick(GameObject sender)
    {
        HudTitleManager.instance.DestroyHudTitle(currentObj);
        ReturnBack(sender);
    }

    private void OnSleepBtnClick(GameObject sender)
    {
        // The claim is keyed by the response id and the current character's name; a failed
        // response changes nothing.
        SingletonBehaviour<HttpWrapper>.instance.GetFreePower(myResp.id, currentWuJiang.name, resp =>
            {
                if (resp.success)
                {
                    stretch.SetActive(true);
                    powerObj.SetActive(false);
                    successPanel.SetActive(true);

                    var ab = currentObj.GetComponent<AnimationBehaviour>();
                    // Plays the visit slot, and in its completion callback switches to the playing
                    // slot, removes the dialog, stops it from being attached again and starts
                    // Success.
                    ab.Play(Visit, null, null, () =>
                        {
                            ab.Play(Playing, true);

                            HudTitleManager.instance.DestroyHudTitle(currentObj);
                            showDialog = false;

                            StartCoroutine(Success(resp.addPower));
                        }, true, 1f);
                }
            }, null);
    }

    private IEnumerator Success(int power)
    {
        // One second after the visit animation ends, shows the added power with the localized
        // format, plays the effect and refreshes the top window.
        yield return new WaitForSeconds(1f);
        powerObj.SetActive(true);
        addPower.text = string.Format(Localization.instance.Get("freepower_addpower"), power);
        fx.Play(null);
        SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
        wuJiangList.CheckedValue = currentWuJiang;
    }

    private void OnSureClick(GameObject sender)
    {
        successPanel.SetActive(false);
    }
}
