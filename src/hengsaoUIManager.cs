/*
 * Drives the screen for picking between two DaGuan entries, shown over a 3D night scene.
 * DoInitShow first loads both DaGuan entries from HttpWrapper, then caches the scene and lightmap
 * assets under groupName. Only when caching finishes does it hide the rule panel, show the bottom
 * bar, set both icons and load the 3D scene before calling onFinished. DoEnable builds a dedicated
 * camera once and DeActive destroys it and clears the cached group, so the two pair up across show
 * and hide. Clicking a locked DaGuan fills the rule panel with its description and merged drops;
 * clicking an unlocked one opens the XiaoGuan window with that DaGuan.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class hengsaoUIManager : UIManager
{
	private const string groupName = "Hengsao";

	public UISprite changbanpoIcon;
	public UISprite qixingguanIcon;
	public GameObject rulePanel;
	public UILabel desp;
	public List<DropItem> drops;
	
	private HengSaoDaGuanAll changbanpo;
	private HengSaoDaGuanAll qixingguan;

	private GameObject cfwCam;
	private Camera main3DCamera;
	private GameObject ruleObj;
	private GameObject changban;
	private GameObject qixing;

	/// <summary>
	/// The indices must match the containers: objects 1–4 become drop slots, and objects 5 and 6
	/// are the two entries returned by CheckGuanQiaObj.
	/// </summary>
	protected override void InitOther()
	{
		resetTopWindow = true;
		List<UILabel> lbls = GetComponent<UILabelContainer>().labels;
		List<UISprite> sps = GetComponent<UISpriteContainer>().sprites;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		changbanpoIcon = sps[0];
		qixingguanIcon = sps[1];
		rulePanel = pars[0];
		desp = lbls[0];
		drops = new List<DropItem>()
		{
			pars[1].AddComponent<DropItem>(),
			pars[2].AddComponent<DropItem>(),
			pars[3].AddComponent<DropItem>(),
			pars[4].AddComponent<DropItem>()
		};
		changban  = pars[5];
		qixing = pars[6];
	}

	/// <summary>
	/// The scene name and lightmap time are fixed, and both DoInitShow and DoShow3D use them, so
	/// the cached assets match the scene that is shown.
	/// </summary>
	private string SceneName
	{
		get {
			return "by_chat_night";
		}
	}

	private LightmapTime LightTime
	{
		get {
			return LightmapTime.Night;
		}
	}
	
	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		SingletonBehaviour<HttpWrapper>.instance.LoadHengSaoDaGuanInfo(
			delegate(HengSaoDaGuanAll changban, HengSaoDaGuanAll qixing) {
				this.changbanpo = changban;
				this.qixingguan = qixing;

				List<string> assets = new List<string>();
				string  sceneName = ResTableFullNameWrapper.GetSceneFullName(SceneName);
				// The lightmap name is derived from the scene's full name, so the scene name must
				// be resolved first.
				string mapName = ResTableFullNameWrapper.GetLightmapFullName(sceneName, LightTime);
				AddAsset(assets, sceneName);
				AddAsset(assets, mapName);

				// UI setup waits for this completion callback, so changbanpo and qixingguan are
				// set and the assets are cached before the icons and the 3D scene are used.
				SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null,
					delegate {
						rulePanel.SetActive(false);
						HuoDongBottomView.Show(gameObject.GetComponentInChildren<UIPanel>().gameObject, EHuoDongType.HengSao);
						LoadDaGuan(this.changbanpo.info, changbanpoIcon);
						LoadDaGuan(this.qixingguan.info, qixingguanIcon);
						SingletonBehaviour<UI3DHelper>.instance.Load3DSence(SceneName, LightTime);

						// A null onFinished is skipped.
						if (onFinished != null)
							onFinished();
					}, assets.ToArray());
			}, null);
	}
	
	protected override void DoShow3D()
	{
		SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
		SingletonBehaviour<UI3DHelper>.instance.ShowScene(SceneName,  Vector3.zero, Vector3.zero, LightTime);
	}
		
	
	/// <summary>
	/// Releases what DoInitShow and DoEnable acquired: the cached assets of groupName, the
	/// dedicated camera and the 3D helper objects. Nulling cfwCam lets the next DoEnable build a
	/// fresh camera.
	/// </summary>
	protected override void DeActive()
	{
		SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName, false);
		GameObject.Destroy(cfwCam);
		cfwCam = null;
		SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		// Depth 2 with a skybox clear draws this camera after lower-depth cameras, and the culling
		// mask limits it to the Default, Body and Weapon layers.
		if (cfwCam == null)
		{
			cfwCam = new GameObject("HengSaoCam");
			main3DCamera = cfwCam.AddComponent<Camera>();
			main3DCamera.clearFlags = CameraClearFlags.Skybox;
			main3DCamera.depth = 2;
			main3DCamera.cullingMask = 1 << LayerManager.Default | 1 << LayerManager.Body | 1<<LayerManager.Weapon;
			main3DCamera.fieldOfView = 30;
			main3DCamera.nearClipPlane = 0.01f;
			main3DCamera.farClipPlane = 300f;
			main3DCamera.transform.localPosition = new Vector3(2.6f, 1.2f, 3.6f);
			main3DCamera.transform.localRotation = Quaternion.Euler(0, -49, 0);
			main3DCamera.orthographic = false;
		}
		SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2f);
	}

	protected override void DoActive()
	{
		SingletonBehaviour<BattleCamera>.instance.RegainPosition();
	}
	
	private void LoadDaGuan(HengSaoDaGuanInfo daguan, UISprite sprite)
	{
		IResTable t = ResTableContainer.Get(HengSaoTbl.HengSao_tbl);
		// A locked DaGuan shows the disableicon column and an unlocked one the icon column, both
		// read under a key such as "hengsao_1".
		if (daguan.islocked)
		{
			sprite.spriteName = t.Get(HengSaoTbl.GetDaGuanKey(daguan.id), HengSaoTbl.HengSao_disableicon);
		}
		else
		{
			sprite.spriteName = t.Get(HengSaoTbl.GetDaGuanKey(daguan.id), HengSaoTbl.HengSao_icon);
		}
	}

	private void OnDaGuanClick(HengSaoDaGuanAll daguan)
	{
		// The drop list merges the drops of every XiaoGuan, skipping duplicates and keeping the
		// order in which each drop was first seen.
		if (daguan.info.islocked)
		{
			IResTable t = ResTableContainer.Get(HengSaoTbl.HengSao_tbl);
			desp.text = t.Get(HengSaoTbl.GetDaGuanKey(daguan.info.id), HengSaoTbl.HengSao_desp);
			
			List<string> dropItems = new List<string>();
			foreach (var xiaoguan in daguan.xiaoguans)
			{
				foreach (var drop in xiaoguan.dropItems)
				{
					if (!dropItems.Contains(drop))
					{
						dropItems.Add(drop);
					}
				}
			}
			// Example: four slots and three distinct drops bind slots 0–2 and clear slot 3; drops
			// beyond the slot count are not shown.
			for (int i = 0; i < drops.Count; ++i)
			{
				if (i < dropItems.Count)
				{
					drops[i].BindValue(dropItems[i]);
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
			// The window receives the whole HengSaoDaGuanAll, both its info and its XiaoGuan list.
			ShowWindow(gameObject, "ui_win_hengsaoxiaoguan", new object[]{daguan}, true, null);
		}
	}
	
	private void OnChangBanClick(GameObject sender)
	{
		OnDaGuanClick(changbanpo);
	}

	private void OnQiXingClick(GameObject sender)
	{
		OnDaGuanClick(qixingguan);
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
		// The returned view is stored so that OnRuleCloseClick can hide it, so closing expects
		// this to have run first.
		ruleObj = RuleView.ShowRuleView(gameObject, ruleObj, ERuleType.HengSao);
	}

	private void OnRuleCloseClick(GameObject sender)
	{
		ruleObj.SetActive(false);
	}
	
	private void OnCloseBtnClick(GameObject sender)
	{
		ReturnBack(sender, null);
	}

	/// <summary>
	/// Needs the data callback in DoInitShow to have run, since changbanpo is unset before then.
	/// </summary>
	private GameObject CheckGuanQiaObj()
	{
		if (!changbanpo.info.islocked)
		{
			return changban;
		}
		else
		{
			return qixing;
		}
	}
}
