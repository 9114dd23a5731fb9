/*
 * Shows a timed hero-soul reward. It reads the cached init reply, caches the day or night chat
 * scene bundles, then fills the detail panel with the name, rule text, stars, country, skills and
 * claim button state. When the 3D view shows, it hides the main scene, shows the chat scene and
 * loads the hero model, whose animations are cycled by a coroutine. A successful claim plays a
 * scale-up result popup, and a background click hides the popup and refills the panel. A
 * depth-only camera is created on enable and destroyed on deactivation, together with the cached
 * asset group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class rewardwujiangUIManager : UIManager
{
    private const string groupName = "rewardwujiang";
    private const int Playing = 1;

    public UILabel wuJiangName;
    public UILabel tip;
    public List<GameObject> stars;
    public UISprite talent;
    public UISprite pos;
    public UISprite country;
    public List<SummonSkillProp> skills;
    public UIButton rewardBtn;
    public GameObject goDetail;

    public UISprite icon;
    public UISprite frame;
    public UILabel count;
    public GameObject result;
    public GameObject goContinue;
    public GameObject goContinueHint;

    public UI3DFX uiFx;
    public GameObject stretch;

    private RewardWuJiangInitResp myResp;
    private GameObject cfwCam;
    private Camera main3DCamera;
    private IResTable resTable;

    private string WuJiangName
    {
        get
        {
            // Drops the first five characters of soulName and uses the rest as the actor table
            // key; a soulName with fewer than five characters throws ArgumentOutOfRangeException.
            return myResp.soulName.Substring(5);
        }
    }

    protected override void InitOther()
    {
        resetTopWindow = true;

        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
        List<UI3DFX> fxs = GetComponent<UI3DFxContainer>().ui3dFx;
        List<UIButton> btns = GetComponent<UIButtonContainer>().buttons;

        this.wuJiangName = labels[0];
        this.tip = labels[1];
        this.count = labels[2];
        // Five star objects, 0 to 4; LoadWuJiangDetail shows only the first initialstar of them.
        this.stars = new List<GameObject> {
            pars[0],
            pars[1],
            pars[2],
            pars[3],
            pars[4],
        };
        this.talent = sprites[0];
        this.pos = sprites[1];
        this.country = sprites[2];
        // Three skill slots from objects 5 to 7, matching the fixed three-pass skill loop.
        this.skills = new List<SummonSkillProp>(){
            pars[5].AddComponent<SummonSkillProp>(),
            pars[6].AddComponent<SummonSkillProp>(),
            pars[7].AddComponent<SummonSkillProp>()
        };
        this.rewardBtn = btns[0];
        this.goDetail = pars[8];

        this.icon = sprites[3];
        this.frame = sprites[4];
        this.result = pars[9];
        this.goContinue = pars[10];
        this.goContinueHint = pars[11];

        this.uiFx = fxs[0];
        this.stretch = pars[12];
    }

    private string SceneName
    {
        get{
            DateTime now = DateTime.Now;
            // Day runs from 7:00 up to, but not including, 19:00 local time. For example, 18:59
            // gives the day scene and 19:00 gives the night scene.
            if(now.Hour >= 7 && System.DateTime.Now.Hour < 19)
                return "cs_chat_day";
            else
                return "cs_chat_night";
        }
    }

    private LightmapTime LightTime
    {
        get
        {
            DateTime now = DateTime.Now;
            // Uses the same hour window as SceneName, so the lightmap matches the chosen scene;
            // for example, 6:59 gives Night.
            if(now.Hour >= 7 && System.DateTime.Now.Hour < 19)
                return LightmapTime.Day;
            else
                return LightmapTime.Night;
        }
    }

    private void LoadWuJiangDetail()
    {
        // Every actor lookup below uses the trimmed name from WuJiangName as its row key.
        string wuJiangName = this.WuJiangName;
        this.wuJiangName.text = ResTableFullNameWrapper.GetItem("actor", wuJiangName, "title");
        // The content of rule row 8 is a format string filled, as {0} to {4}, with remaining days,
        // total days, displayed name, daily count and the actor description.
        this.tip.text = string.Format(ResTableFullNameWrapper.GetItem("Rule", 8.ToString(), "content"), 
                                      this.myResp.validity,
                                      this.myResp.totalDay,
                                      this.wuJiangName.text,
                                      this.myResp.dailyCount,
                                      ResTableFullNameWrapper.GetItem("actor", wuJiangName, "desp"));

        talent.gameObject.SetActive(false);
        // posType 0 selects the first sprite name and any other value selects the second.
        this.pos.spriteName = ResTableFullNameWrapper.GetIntItem("actor", wuJiangName, "posType") == 0 ? "ui_com_qian1" : "ui_com_hou1";

        // For example, initialstar 3 activates stars 0 to 2 and hides stars 3 and 4; a value of 5
        // or more shows all five.
        int star = ResTableFullNameWrapper.GetIntItem("actor", wuJiangName, "initialstar");
        for(int i = 0; i < this.stars.Count; i++)
        {
            if(i < star)
                this.stars[i].SetActive(true);
            else
                this.stars[i].SetActive(false);
        }

        // Values 0 to 3 map to four country sprites; any other value leaves the previous
        // spriteName in place.
        int countryInt = ResTableFullNameWrapper.GetIntItem("actor", wuJiangName, "country");
        if(countryInt == 0)
            this.country.spriteName = "ui_com_wei1";
        else if(countryInt == 1)
            this.country.spriteName = "ui_com_shu1";
        else if(countryInt == 2)
            this.country.spriteName = "ui_com_wu1";
        else if(countryInt == 3)
            this.country.spriteName = "ui_com_qun1";

        // Each skill key is the name from its ninth character onward plus the digit 0, 1 or 2; a
        // name with fewer than eight characters throws.
        string skillName = wuJiangName.Substring(8);
        for(int i = 0; i < 3; i++)
        {
            skills[i].BindValue(skillName + i);
        }

        this.country.MakePixelPerfect();

        Localization lc = Localization.instance;
        UILabel rewardLabel = this.rewardBtn.GetComponentsInChildren<UILabel>()[0];
        // Status 0 enables the button with the claim label; any other value disables it and shows
        // the already-claimed label.
        if (myResp.rewardWuJiangStatus == 0)
        {
            ButtonHelper.SetButtonActive(rewardBtn, true, false);
            rewardLabel.text = lc.Get("monthCard_lingqu");
        }
        else
        {
            ButtonHelper.SetButtonActive(rewardBtn, false, false);
            rewardLabel.text = lc.Get("MailAttach_Rewarded");
        }
    }
    
    private IEnumerator DoAni(GameObject obj, string[] actions)
    {
        // Rewrites the caller's array in place; Load3DWuJiang passes a fresh ToArray copy, so its
        // list stays unchanged.
        for (int i = 0; i < actions.Length; i++)
        {
            actions[i] = ResTableFullNameWrapper.AjustActionFullName(actions[i]);
        }

        // Action i is bound to animation slot i, and the behaviour returned for slot 0 plays every
        // later slot; an empty actions array throws here.
        AnimationBehaviour aniBehaviour = ModelWrapper.BindAni(obj, 0, actions[0], 0.1f);
        for (int i = 1; i < actions.Length; i++)
        {
            ModelWrapper.BindAni(obj, 0 + i, actions[i], 0.1f);
        }

        int aniIndex = 0;
        aniBehaviour.A(aniIndex, true, true);
        // The coroutine ends once obj is destroyed or inactive in the hierarchy.
        while(obj != null && obj.activeInHierarchy)
        {
            // With a single action the loop only yields each frame, so slot 0 keeps playing.
            if (aniIndex == 0 && actions.Length > 1)
            {
                yield return new WaitForSeconds(3);
                // Integer Range(0, 2) returns 0 or 1, so slot 1 starts on about half of the
                // 3-second checks.
                int randomPlay = UnityEngine.Random.Range(0, 2);
                if (randomPlay == 0)
                {
                    if (obj != null)
                    {
                        if (obj.activeInHierarchy)
                        {
                            aniIndex += 1;
                            // When this callback runs, two actions send play back to slot 0, while
                            // three actions set aniIndex to 2 so the next loop pass handles slot
                            // 2.
                            aniBehaviour.A(aniIndex, null, null, () => {
                                if (obj != null)
                                {
                                    if (obj.activeInHierarchy)
                                    {
                                        if (actions.Length == 2)
                                        {
                                            aniIndex = 0;
                                            aniBehaviour.A(aniIndex, false, true);
                                        }
                                        else {
                                            aniIndex += 1;
                                        }
                                    }
                                }
                            }, true, 1f);
                        }
                    }
                }
            }
            else if (aniIndex == 2)
            {
                aniBehaviour.A(aniIndex, false, true);
                // Slot 2 is held for 6 seconds, then play returns to slot 0.
                yield return new WaitForSeconds(6);
                aniIndex = 0;
                aniBehaviour.A(aniIndex, false, true);
            }
            else
            {
                // While aniIndex is 1 the loop waits frame by frame for the callback to move it
                // on.
                yield return null;
            }
        }
    }

    private void Load3DWuJiang()
    {
        IResTable table = ResTableContainer.ecj("startAni");
        string wuJName = this.WuJiangName;
        // A row of the startAni table keyed by hero name: columns 1 to 3 feed the model load and
        // columns 4 to 6 hold up to three optional action names.
        string[] valueList = table.GetRowAll(wuJName);

        Vector3 modelMove = new Vector3(-100, 0, 0);
        List<string> actions = new List<string>();
        // Empty columns are skipped, so actions holds 0 to 3 names in column order, and an empty
        // middle column shifts the later actions into lower slots in DoAni.
        if (!string.IsNullOrEmpty(valueList[4]))
        {
            actions.Add(valueList[4]);
        }
        if (!string.IsNullOrEmpty(valueList[5]))
        {
            actions.Add(valueList[5]);
        }
        if (!string.IsNullOrEmpty(valueList[6]))
        {
            actions.Add(valueList[6]);
        }
        // Column 1 must parse as an int, otherwise int.Parse throws FormatException before any
        // load starts.
        SingletonBehaviour<UI3DHelper>.instance.DoLoad3DModel(SingletonBehaviour<UI3DHelper>.instance.UI3DGroup,
            wuJName, int.Parse(valueList[1]), valueList[2], valueList[3], modelMove, new Vector3(0f, 85f, 0f), 
             Vector3.one, false, actions.ToArray(), SingletonBehaviour<UI3DHelper>.instance.ActionAniAsset, (obj) =>
             {
                 // Animation, effects and the position coroutine start only if a model object was
                 // returned.
                 if (obj != null)
                 {
                     Coroutine aniCoro = StartCoroutine(this.DoAni(obj, actions.ToArray()));
                     SingletonBehaviour<UI3DHelper>.instance.LoadWuJiangFx(obj, wuJName, 5, string.Empty);
                     Coroutine fx = StartCoroutine(SingletonBehaviour<UI3DHelper>.instance.SetPosition(obj, new Vector3(-5, 0, -4)));
                 }
             });
    }
    
    private void LoadValue()
    {
        // Shared by the first show, AfterReloadValue and the background click; it shows the panel
        // and refills it from myResp.
        this.goDetail.SetActive(true);
        this.LoadWuJiangDetail();
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // Reads the init reply from HttpWrapper instead of requesting it here; AfterReloadValue
        // reads it again.
        this.myResp = SingletonBehaviour<HttpWrapper>.instance.GetRewardWuJiangInit();
        this.resTable = ResTableContainer.ecj("actor");

        List<string> assetBundleNames = new List<string>();
        // Scene and lightmap bundle names come from the same hour check, so both are day or both
        // are night.
        string sceneName = ResTableFullNameWrapper.GetSceneFullName(this.SceneName);
        string lightMapName = ResTableFullNameWrapper.GetLightmapFullName(sceneName, LightTime);
        AddAsset(assetBundleNames, sceneName);
        AddAsset(assetBundleNames, lightMapName);

        SingletonBehaviour<ObjectCache>.instance.CacheAssets(true, groupName, null, () =>
        {
            // The popup parts start hidden each time the assets are ready, before the panel is
            // filled.
            this.result.SetActive(false);
            this.goContinue.SetActive(false);
            this.goContinueHint.SetActive(false);
            this.stretch.SetActive(false);
            SingletonBehaviour<UI3DHelper>.instance.Load3DSence(this.SceneName, LightTime);

            this.LoadValue();

            // Called without a null check, so a null onFinished throws NullReferenceException.
            onFinished();
        }, assetBundleNames.ToArray());
    }


    public override void AfterReloadValue()
    {
        this.myResp = SingletonBehaviour<HttpWrapper>.instance.GetRewardWuJiangInit();

        this.LoadValue();
    }

    protected override void DoShow3D()
    {
        // The main scene is hidden before the chat scene is shown at the origin, then the model is
        // loaded into it.
        SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
        SingletonBehaviour<UI3DHelper>.instance.ShowScene(this.SceneName, Vector3.zero, Vector3.zero, this.LightTime);

        this.Load3DWuJiang();
    }

    protected override void DeActive()
    {
        // Releases the cached group, destroys the camera and recycles all 3D UI objects; cfwCam is
        // set to null so DoEnable builds a new camera.
        SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName, false);

        UnityEngine.Object.Destroy(cfwCam);
        cfwCam = null;

        SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
    }

    protected override void DoEnable()
    {
        // Built only when absent. Depth 2 with a depth-only clear draws it over lower-depth
        // cameras, and it renders only the Default, Body and Weapon layers.
        if (cfwCam == null)
        {
            cfwCam = new GameObject("cfwRewardWuJiangCam");
            main3DCamera = cfwCam.AddComponent<Camera>();
            main3DCamera.clearFlags = CameraClearFlags.Depth;
            main3DCamera.depth = 2;
            main3DCamera.cullingMask = 
                (1 << LayerManager.Default | 1 << LayerManager.Body | 1 << LayerManager.Weapon);
            main3DCamera.fieldOfView = 28;
            main3DCamera.nearClipPlane = 0.01f;
            main3DCamera.farClipPlane = 150;
            main3DCamera.transform.localPosition = new Vector3(1f, 1.3f, -3.5f);
            main3DCamera.transform.localRotation = Quaternion.Euler(3f, -90f, 0f);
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
        this.ReturnBack(sender, null);
    }

    private void OnRewardBtnClick(GameObject sender)
    {
        SingletonBehaviour<HttpWrapper>.instance.RewardWuJiang(success =>
        {
            // Only a successful claim shows the result; the stretch object stays active until
            // ShowResult finishes.
            if (success)
            {
                this.stretch.SetActive(true);
                Coroutine c = StartCoroutine(this.ShowResult());
            }
        }, null);
    }

    private IEnumerator ShowResult()
    {
        goContinue.SetActive(true);
        // goContinue appears 0.2 seconds before the result popup.
        yield return new WaitForSeconds(0.2f);

        this.result.SetActive(true);
        AtlasHelper.BindDropSprite(this.icon, this.WuJiangName);
        this.frame.spriteName = 
            StarHelper.StarFrame(ResTableFullNameWrapper.GetIntItem("actor", this.WuJiangName, "initialstar"));
        // For example, a dailyCount of 5 is shown as x5.
        this.count.text = "x" + (this.myResp.dailyCount);
        Transform tt = this.result.transform;
        // Scale grows by elapsed time divided by 0.3, but the loop stops once 0.2 seconds have
        // passed, so the last interpolated scale is about 0.67 before it jumps to full size.
        float fScale = 0f;
        tt.localScale = Vector3.one * 0.0001f;
        while (fScale < 0.2f)
        {
            fScale += Time.deltaTime;
            yield return null;
            tt.localScale =  Mathf.Clamp01(fScale / 0.3f) * Vector3.one;
        }

        tt.localScale = Vector3.one;
        // The effect starts only if it is not already playing.
        if(!this.uiFx.IsPlaying)
            this.uiFx.Play(null);

        // The continue hint appears only after the popup reaches full size.
        this.goContinueHint.SetActive(true);
        this.stretch.SetActive(false);
    }

    private void OnBackgroundClick(GameObject sender)
    {
        this.result.SetActive(false);
        this.goContinue.SetActive(false);
        this.goContinueHint.SetActive(false);

        // myResp is not read again here, so the button state comes from the last loaded reply.
        this.LoadValue();
    }
}
