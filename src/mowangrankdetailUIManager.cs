/*
 * Detail view for one rank entry's wuJiang list, drawn as 3D models in the pvp scene with their
 * summed fight value. DoInitShow stores the list, gathers scene, lightmap and HUD asset names and
 * caches them; the cache callback loads the scene, sets the fight label and calls onFinished.
 * DoShow3D then shows the scene, hides the main scene and spawns up to four models whose HUD
 * titles render through the camera DoEnable creates. DeActive destroys that camera and the spawned
 * models and recycles UI3DHelper objects. wuJiangs is shared state that TotalFight and
 * LoadWuJiangs both read, so DoInitShow must run before either.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class mowangrankdetailUIManager : UIManager
{
    /// <summary>
    /// Cache group under which DoInitShow's assets are loaded.
    /// </summary>
    private const string groupName = "MoWangRankDetail";

    public UILabel fight;

    public UI3DFX fightFX;

    /// <summary>
    /// One row widget per slot; LoadWuJiangs binds or hides each by index.
    /// </summary>
    public List<PVPOpponentWuJiangItem> wujiangs;

    /// <summary>
    /// Built in DoEnable and destroyed in DeActive; HUD titles for spawned models are created
    /// against this camera.
    /// </summary>
    private GameObject cfwCam;
    private Camera MoWangPlayerCamera;

    /// <summary>
    /// Null until DoInitShow sets it from pars[0].
    /// </summary>
    private List<PlayerWuJiangInfo> wuJiangs;

    protected override void InitOther()
    {
        hideTopWindow = true;

        List<UILabel> labels = GetComponent<UILabelContainer>().labels;

        List<GameObject> gameobjects = GetComponent<GameObjectContainer>().pars;

        List<UI3DFX> ui3dfxs = GetComponent<UI3DFxContainer>().ui3dFx;

        fight = labels[0];

        fightFX = ui3dfxs[0];

        wujiangs = new List<PVPOpponentWuJiangItem>();

        // The container needs at least four game objects; fewer throws
        // ArgumentOutOfRangeException.
        wujiangs.Add(gameobjects[0].AddComponent<PVPOpponentWuJiangItem>());
        wujiangs.Add(gameobjects[1].AddComponent<PVPOpponentWuJiangItem>());
        wujiangs.Add(gameobjects[2].AddComponent<PVPOpponentWuJiangItem>());
        wujiangs.Add(gameobjects[3].AddComponent<PVPOpponentWuJiangItem>());
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // pars[0] must be a non-null List<PlayerWuJiangInfo>; a null list makes TotalFight and
        // LoadWuJiangs throw later.
        wuJiangs = (List<PlayerWuJiangInfo>)pars[0];

        List<string> assets = new List<string>();

        // Virtual, so a subclass can add its own names to the same list before caching.
        CheckAssets(assets);

        // Scene loading, the fight label and onFinished all sit in this delegate, so they wait on
        // CacheAssets invoking it.
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, delegate
        {
            SingletonBehaviour<UI3DHelper>.instance.Load3DSence(SceneName, LightMapTime);

            fight.text = TotalFight.ToString();

            if (onFinished != null)
            {
                onFinished();
            }
        }, assets.ToArray());
    }

    int TotalFight
    {
        get
        {
            // Sum of every wuJiang's fight: 1200, 800 and 1500 give 3500; an empty list gives 0.
            int result = 0;

            foreach (var wuJiang in wuJiangs)
            {
                result += wuJiang.fight;
            }

            return result;
        }
    }

    protected override void DoEnable()
    {
        // Unity reports a destroyed object as null, so after DeActive the next enable builds a
        // fresh camera.
        if (cfwCam == null)
        {
            cfwCam = new GameObject("MoWangPlayer");
            MoWangPlayerCamera = cfwCam.AddComponent<Camera>();
            // Depth-only clear at depth 2 draws over lower-depth cameras without erasing their
            // image.
            MoWangPlayerCamera.clearFlags = CameraClearFlags.Depth;
            MoWangPlayerCamera.depth = 2f;
            // Each 1 << layer sets one bit, so only Default, Body and Weapon layer objects are
            // drawn.
            MoWangPlayerCamera.cullingMask = (1 << LayerManager.Default) | (1 << LayerManager.Body) | (1 << LayerManager.Weapon);
            MoWangPlayerCamera.fieldOfView = 30f;
            MoWangPlayerCamera.nearClipPlane = 0.01f;
            MoWangPlayerCamera.farClipPlane = 150f;
            MoWangPlayerCamera.transform.localPosition = new Vector3(1.071f, 0.861f, 0f);
            MoWangPlayerCamera.transform.localRotation = Quaternion.Euler(358.3f, 270, 0f);
            MoWangPlayerCamera.rect = new Rect(0, 0, 1, 1);
            MoWangPlayerCamera.orthographic = false;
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

    protected virtual void CheckAssets(List<string> assets)
    {

        // The lightmap name is derived from the scene's full name, so the scene lookup must come
        // first.
        string sceneFullName = ResTableFullNameWrapper.GetSceneFullName(SceneName);

        string lightMapFullName = ResTableFullNameWrapper.GetLightmapFullName(sceneFullName, LightMapTime);

        AddAsset(assets, sceneFullName);

        AddAsset(assets, lightMapFullName);

        AddAsset(assets, "ui_hud_pvpwuJianginfo");
    }

    protected override void DoShow3D()
    {
        // Scene shown at origin, main scene hidden, and only then are models spawned.
        SingletonBehaviour<UI3DHelper>.instance.ShowScene(SceneName, Vector3.zero, Vector3.zero, LightMapTime);

        SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);

        LoadWuJiangs();
    }

    protected override void DoShowUI()
    {
        // Guard keeps repeated DoShowUI calls from restarting an effect already playing.
        if (!fightFX.IsPlaying)
        {
            fightFX.Play();
        }
    }

    protected override void DeActive()
    {
        if (cfwCam != null)
        {
            Destroy(cfwCam);
        }
        // Spawned models are removed first, then UI3DHelper recycles its remaining objects.
        ClearWuJiangs();
         SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
    }

    protected void ClearWuJiangs()
    {
        Transform trans = SingletonBehaviour<UI3DHelper>.instance.Root.transform;
        for (int i = trans.childCount - 1; i >= 0; i--)
        {
            Transform child = trans.GetChild(i);
            // Children named with the scene_ prefix are kept; every other child loses its HUD
            // title and is destroyed.
            if (!child.gameObject.name.StartsWith("scene_"))
            {
                SingletonBehaviour<HudTitleManager>.instance.DestroyHudTitle(child.gameObject);
                Destroy(child.gameObject);
            }
        }
    }

    protected void LoadWuJiangs()
    {
        // Counts 1 to 4 each get a fixed layout that extends the previous one by one slot; e.g.
        // count 3 puts slots 0 and 1 at z -1.8 and 1.8 and slot 2 behind at x -7.5, scaled 1.1.
        Vector3[] position = new Vector3[wuJiangs.Count];
        Vector3[] rotation = new Vector3[wuJiangs.Count];
        Vector3[] scale = new Vector3[wuJiangs.Count];

        if (wuJiangs.Count == 1)
        {
            position[0] = new Vector3(-6f, 0f, -1.8f);
            rotation[0] = new Vector3(0, 75f, 0);
            scale[0] = Vector3.one;
        }
        else if (wuJiangs.Count == 2)
        {
            position[0] = new Vector3(-6f, 0f, -1.8f);
            rotation[0] = new Vector3(0, 75f, 0);
            scale[0] = Vector3.one;
            position[1] = new Vector3(-6f, 0f, 1.8f);
            rotation[1] = new Vector3(0, 105f, 0);
            scale[1] = Vector3.one;
        }
        else if (wuJiangs.Count == 3)
        {
            position[0] = new Vector3(-6f, 0f, -1.8f);
            rotation[0] = new Vector3(0, 75f, 0);
            scale[0] = Vector3.one;
            position[1] = new Vector3(-6f, 0f, 1.8f);
            rotation[1] = new Vector3(0, 105f, 0);
            scale[1] = Vector3.one;
            position[2] = new Vector3(-7.5f, 0f, -0.8f);
            rotation[2] = new Vector3(0, 85f, 0);
            scale[2] = new Vector3(1.1f, 1.1f, 1.1f);
        }
        else if (wuJiangs.Count == 4)
        {
            position[0] = new Vector3(-6f, 0f, -1.8f);
            rotation[0] = new Vector3(0, 75f, 0);
            scale[0] = Vector3.one;

            position[1] = new Vector3(-6f, 0f, 1.8f);
            rotation[1] = new Vector3(0, 105f, 0);
            scale[1] = Vector3.one;

            position[2] = new Vector3(-7.5f, 0f, -0.8f);
            rotation[2] = new Vector3(0, 85f, 0);
            scale[2] = new Vector3(1.1f, 1.1f, 1.1f);

            position[3] = new Vector3(-7.5f, 0f, 0.8f);
            rotation[3] = new Vector3(0, 95f, 0);
            scale[3] = new Vector3(1.1f, 1.1f, 1.1f);
        }

        // Loops over the four row widgets, not the data: rows past wuJiangs.Count are hidden.
        for (int i = 0; i < wujiangs.Count; i++)
        {
            if (i < wuJiangs.Count)
            {
                var wuJ = wuJiangs[i];

                // HUD title, its value update and effects are attached only in the callback that
                // receives the loaded model.
                SingletonBehaviour<UI3DHelper>.instance.Load3DAniModel(wuJ.wuJiangName, wuJ.weaponHandType, wuJ.weaponModelName, wuJ.weaponAssistName, "stand", position[i], rotation[i], scale[i], delegate(GameObject obj)
                {
                    // Uses MoWangPlayerCamera, so DoEnable must have created it before models
                    // finish loading.
                    HudTitle hudTitle = SingletonBehaviour<HudTitleManager>.instance.CreateHudTitle(MoWangPlayerCamera, obj, "ui_hud_pvpwuJianginfo", new object[] { DropHelper.DropTitle(wuJ.wuJiangName), wuJ.level, wuJ.star }, 2.2f, typeof(HudWuJiangTitle));
                    SingletonBehaviour<HudTitleManager>.instance.UpdateValue(obj);
                    SingletonBehaviour<UI3DHelper>.instance.LoadWuJiangFx(obj, wuJ.wuJiangName, wuJ.star, string.Empty);
                }, false);
                // The row is shown and bound immediately, without waiting for the model callback.
                wujiangs[i].gameObject.SetActive(true);
                wujiangs[i].BindValue(wuJiangs[i]);
            }
            else
            {
                wujiangs[i].gameObject.SetActive(false);
            }
        }
    }

    protected void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(gameObject);
    }
}
