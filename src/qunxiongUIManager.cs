/*
 * Runs the big-stage selection screen. DoInitShow fetches the mode data, caches the night scene
 * and its lightmap under one asset group, then binds the four big-stage widgets and loads the 3D
 * scene before signalling completion. A click on a big stage either opens the rule panel with its
 * description and drops or opens the small-stage window. DeActive releases the asset group and the
 * private camera that DoEnable creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class qunxiongUIManager : UIManager
{
    private const string groupName = "QunXiong";

    public List<QunXiongDaGuanProp> daGuanProps;
    public GameObject rulePanel;
    public UILabel desp;
    public List<DropItem> drops;

    private QunXiongInitPB myInitPB;

    private GameObject cfwCam;    
    private Camera main3DCamera;

    private GameObject ruleObj;

    #region private
    
    /// <summary>
    /// Container slots are fixed: objects 0-3 become big-stage widgets, object 4 is the rule panel,
    /// objects 5-8 are drop slots, and label 0 is the description.
    /// </summary>
    protected override void InitOther()
    {
        resetTopWindow = true;

        var labels = GetComponent<UILabelContainer>().labels;
        var pars = GetComponent<GameObjectContainer>().pars;

        daGuanProps = new List<QunXiongDaGuanProp> { pars[0].AddComponent<QunXiongDaGuanProp>(), pars[1].AddComponent<QunXiongDaGuanProp>(), pars[2].AddComponent<QunXiongDaGuanProp>(), pars[3].AddComponent<QunXiongDaGuanProp>() };
        rulePanel = pars[4];
        desp = labels[0];
        drops = new List<DropItem> { pars[5].AddComponent<DropItem>(), pars[6].AddComponent<DropItem>(), pars[7].AddComponent<DropItem>(),pars[8].AddComponent<DropItem>() };
    }

    private string SceneName { get { return "cs_chat_night"; } }
    private LightmapTime LightTime { get { return LightmapTime.Night; } }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // The fetched data is stored before asset caching so that LoadDaguans and the click
        // handlers, which run later, can index into it.
        SingletonBehaviour<HttpWrapper>.instance.LoadQunXiongInfo(pb =>
        {
            myInitPB = pb;

            var assetNames = new List<string>();
            var sceneFullName = ResTableFullNameWrapper.GetSceneFullName(SceneName);
            var lightFullName = ResTableFullNameWrapper.GetLightmapFullName(sceneFullName, LightTime);
            AddAsset(assetNames, sceneFullName);
            AddAsset(assetNames, lightFullName);

            // Everything that touches myInitPB or the scene waits for this cache callback, so
            // onFinished fires only after both the data and the assets are ready.
            SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () =>
            {
                rulePanel.SetActive(false);

                HuoDongBottomView.Show(gameObject.GetComponentInChildren<UIPanel>().gameObject, EHuoDongType.QunXiong);

                LoadDaguans();

                SingletonBehaviour<UI3DHelper>.instance.Load3DSence(SceneName, LightTime);

                if (onFinished != null)
                    onFinished();
            }, assetNames.ToArray());
        }, null);
    }

    protected override void DoShow3D()
    {
        SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
        SingletonBehaviour<UI3DHelper>.instance.ShowScene(SceneName, Vector3.zero, Vector3.zero, LightTime);
    }

    protected override void DeActive()
    {
        // Clearing the group releases the assets cached in DoInitShow, and nulling cfwCam lets
        // DoEnable build a fresh camera next time.
        SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName, false);
        Destroy(cfwCam);
        cfwCam = null;

        SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        // The null check builds the camera only once, so enabling the window again without a
        // deactivation does not stack extra cameras.
        if (cfwCam == null)
        {
            cfwCam = new GameObject("QunXiongCam");
            main3DCamera = cfwCam.AddComponent<Camera>();
            // Clearing only depth, at camera depth 2, draws this camera over lower-depth cameras
            // while keeping their colour. The mask limits it to the default, body and weapon
            // layers.
            main3DCamera.clearFlags = CameraClearFlags.Depth;
            main3DCamera.depth = 2;
            main3DCamera.cullingMask = (1 << LayerManager.Default) | (1 << LayerManager.Body) | (1 << LayerManager.Weapon);
            main3DCamera.fieldOfView = 30;
            main3DCamera.nearClipPlane = 0.01f;
            main3DCamera.farClipPlane = 300f;
            main3DCamera.transform.localPosition = new Vector3(2.6f, 1.2f, 3.6f);
            main3DCamera.transform.localRotation = Quaternion.Euler(0, -49.0f, 0);
            main3DCamera.orthographic = false;
        }

        SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2.0f);
    }

    protected override void DoActive()
    {
        SingletonBehaviour<BattleCamera>.instance.D();
    }

    private void LoadDaguans()
    {
        // Each big stage binds to the widget at the same index, so more than four entries would
        // run past the four widgets built in InitOther.
        for (int iDaGuan = 0; iDaGuan < myInitPB.daGuans.Count; ++iDaGuan)
        {
            var daguan = myInitPB.daGuans[iDaGuan];

            daGuanProps[iDaGuan].BindValue(daguan.info);
        }
    }

    private void OnDaGuanClick(QunXiongDaGuanAll daguan)
    {
        // When islocked is true the rule panel opens with the details. When it is false the
        // small-stage window opens with the whole big-stage record.
        if (daguan.info.islocked)
        {
            var ResTbl = ResTableContainer.Get(QunXiongTbl.QunXiong_tbl);
            desp.text = ResTbl.Get(QunXiongTbl.GetDaGuanKey(daguan.info.id), "desp");

            //掉落物品最多显示4个,并且不重复。
            var dropItemNames = new List<string>();
            // Drops from all small stages are merged. Any entry starting with "wep[" becomes one
            // shared material name, and duplicates keep their first-seen order. Example: wep[1],
            // a, wep[2], a, b gives the material, a, b, and the fourth slot is blanked.
            foreach (var xiaoguan in daguan.xiaoguans)
            {
                foreach (var dropItem in xiaoguan.dropItems)
                {
                    var item = dropItem.StartsWith("wep[") ? "item_tongyongcailiao1" : dropItem;
                    if (!dropItemNames.Contains(item))
                    {
                        dropItemNames.Add(item);
                    }
                }
            }

            // Only the four slots are filled, so names past the fourth are not shown.
            for (var i = 0; i < drops.Count; ++i)
            {
                if (i < dropItemNames.Count)
                {
                    drops[i].BindValue(dropItemNames[i]);
                }
                else
                {
                    drops[i].BindValue(string.Empty);
                }
            }

            rulePanel.SetActive(true);
            MarkChangedHelper.Reshow(rulePanel);
        }
        else
        {
            ShowWindow(gameObject, "ui_win_qunxiongxiaoguan", new object[] { daguan }, true);
        }
    }

    #endregion


    #region click event

    /// <summary>
    /// Each handler uses a fixed index, so it expects myInitPB to hold at least that many big
    /// stages.
    /// </summary>
    private void OnDaGuan0Click(GameObject sender)
    {
        OnDaGuanClick(myInitPB.daGuans[0]);
    }

    private void OnDaGuan1Click(GameObject sender)
    {
        OnDaGuanClick(myInitPB.daGuans[1]);
    }

    private void OnDaGuan2Click(GameObject sender)
    {
        OnDaGuanClick(myInitPB.daGuans[2]);
    }

    private void OnDaGuan3Click(GameObject sender)
    {
        OnDaGuanClick(myInitPB.daGuans[3]);
    }

    private void OnRulerStretchClick(GameObject sender)
    {
        rulePanel.SetActive(false);
    }

    private void OnRulerCloseBtnClick(GameObject sender)
    {
        rulePanel.SetActive(false);
    }	
	
	
	private void OnRuleClick(GameObject sender)
    {
        // The previous rule object is passed back in and the returned one is kept, so later opens
        // can reuse it. OnRuleCloseClick relies on an open having happened first.
        ruleObj = RuleView.ShowRuleView(gameObject, ruleObj, ERuleType.QunXiong);    
    }

    private void OnRuleCloseClick(GameObject sender)
    {
        ruleObj.SetActive(false);    
    }

    private void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(sender, null);
    }    
	#endregion

    #region 新手指引

    /// <summary>
    /// Scans in list order and returns the widget of the first big stage whose islocked flag is
    /// false, or null when every stage is flagged.
    /// </summary>
    private GameObject CheckGuanQiaObj()
    {
        for (int iDaGuan = 0; iDaGuan < myInitPB.daGuans.Count; ++iDaGuan)
        {
            var daguan = myInitPB.daGuans[iDaGuan];

            if (!daguan.info.islocked)
            {
                return daGuanProps[iDaGuan].gameObject;
            }

        }

        return null;
    }

    #endregion
}
