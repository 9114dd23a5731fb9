/*
 * Builds the game's startup objects in two stages that share state only through GameObject names,
 * SingletonBehaviour instances and the static UIDelegate, SysDelegate and GlobalDelegate hooks.
 * Init attaches managers to a host object, reads the config for server URLs, and creates the scale
 * manager, two UI cameras and helper roots. It then caches the "first" asset group and binds
 * alert, loading and shadow windows into SysDelegate. afterUpdate runs later. With updateCode it
 * destroys and rebuilds cameras and helpers by name; with updated it destroys those windows,
 * clears the group and reloads tables and config. Either way it then adds battle, HUD and window
 * objects and rebinds the hooks.
 */
using UnityEngine;
using System;
using System.Security;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class InitScene { 
	/// <summary>
	/// Creates a named GameObject with a Camera that clears only depth, so it draws over whatever
	/// lower-depth cameras have already rendered. The rotation argument is Euler angles in degrees.
	/// Both fieldOfView and orthographicSize are set, and only the one matching the orthographic
	/// flag takes effect.
	/// </summary>
	GameObject createCamera (string name, int depth, int cullingMask, float view, float size, float near, float far, Vector3 position, Vector3 rotation, bool orthographic) {
		GameObject obj = new GameObject(name);
		Camera camera = obj.AddComponent<Camera>();
		camera.clearFlags = CameraClearFlags.Depth;
		camera.depth = depth;
		camera.cullingMask = cullingMask;
		camera.fieldOfView = view;
		camera.orthographicSize = size;
		camera.nearClipPlane = near;
		camera.farClipPlane = far;
		camera.transform.localPosition = position;
		camera.transform.localRotation = Quaternion.Euler(rotation);
		camera.orthographic = orthographic;
		return obj;
	}
	
	/// <summary>
	/// Builds an orthographic camera for an NGUI layer. Passing 0 for the view does nothing,
	/// because fieldOfView is unused when orthographic. The same mask limits what it draws and
	/// which layers its UICamera sends input events to, and the object itself is put on that layer.
	/// A near plane of -200 and a far plane of 200 give a 400-unit slab centred on the camera.
	/// </summary>
	void createUICamera(string name, int depth, int cullingMask, float size, float near, float far, int layer) {
		GameObject obj = createCamera(name, depth, cullingMask, 0, size, near, far, Vector3.zero, Vector3.zero, true);
		obj.layer = layer;
		UICamera uiCamera = obj.AddComponent<UICamera>();
		uiCamera.eventType = UICamera.EventType.UI;
		uiCamera.eventReceiverMask = cullingMask;
		obj.AddComponent<InitCamera>();
	}

	/// <summary>
	/// Builds a perspective camera, so the orthographic size of 0 is ignored. Its BattleCamera is
	/// reached through the singleton right after AddComponent and deactivated, so the camera exists
	/// but stays off until something activates it.
	/// </summary>
	void createBattleCamera(string name, int depth, int cullingMask, float view, float near, float far, Vector3 position, Vector3 rotation) {
		GameObject obj = createCamera(name , depth, cullingMask, view, 0, near, far, position, rotation, false);
		obj.AddComponent<BattleCamera>();
		SingletonBehaviour<BattleCamera>.instance.Deactivate();
	}

	/// <summary>
	/// Must run before afterUpdate, which reads the ObjectCache, HttpBehaviour and U9SDKHelper
	/// singletons that this method adds.
	/// </summary>
	public void Init (GameObject gameObject)  {
		// Points every UIDelegate hook at the matching MarkChangedHelper method, so UI code
		// calling through UIDelegate reaches those methods.
		UIDelegate.CalcDepthOffset = MarkChangedHelper.CalcDepthOffset;
		UIDelegate.CreatePanel = MarkChangedHelper.CreatePanel;
		UIDelegate.Invalidate = MarkChangedHelper.Invalidate;
		UIDelegate.LateUpdate = MarkChangedHelper.LateUpdate;
		UIDelegate.MarkChanged = MarkChangedHelper.MarkChanged;
		UIDelegate.MarkPanelChanged = MarkChangedHelper.MarkPanelChanged;
		UIDelegate.RebuildMesh = MarkChangedHelper.RebuildMesh;
		UIDelegate.ResetAnchor = MarkChangedHelper.ResetAnchor;
		UIDelegate.ResetPanelDepth = MarkChangedHelper.ResetPanelDepth;
		UIDelegate.Reshow = MarkChangedHelper.Reshow;
		UIDelegate.Update = MarkChangedHelper.Update;

		// InitU9SDKHelper
		U9SDKHelper u9Helper = gameObject.AddComponent<U9SDKHelper>();

		// InitTestin
		TestinCrashHelper.Init ("YOUR_TESTIN_APP_KEY");
		TestinCrashHelper.setLocalDebug (true);
		
		// InitBehaviour
		InitBehaviour init = gameObject.AddComponent <InitBehaviour>();
		
		// InitObjectCache
		ObjectCache loader = gameObject.AddComponent<ObjectCache>();
		
		// InitMsgCenter
		MsgCenter msg = gameObject.AddComponent<MsgCenter>();
		
		// InitPath
		SingletonScriptable<PathManager>.Init ();
		
		// InitAudio
		AudioManager audio = gameObject.AddComponent<AudioManager>();
		
		// InitFX
		FXManager fx = gameObject.AddComponent<FXManager>();

		// InitConfig
		string config = SingletonBehaviour<ResourceManager>.instance.LoadConfig();
		// The config is JSON parsed into a dictionary. "URL" must hold an array, which is
		// converted to strings for HttpBehaviour, and "PayURL" must hold a string. A missing key
		// throws KeyNotFoundException and a value of another type throws InvalidCastException,
		// which stops the rest of Init.
		Dictionary<string, System.Object> configParam = (Dictionary<string, System.Object>)JsonReader.Deserialize(config);
		HttpBehaviour http = gameObject.AddComponent<HttpBehaviour>();
		http.urls = Array.ConvertAll((object[])configParam["URL"], item => item.ToString());
		// Reads the helper back through its singleton, so the AddComponent earlier in this method
		// has to come first.
		SingletonBehaviour<U9SDKHelper>.instance.url = (string)configParam["PayURL"];

		//SetScale
		GameObject scale = new GameObject("ScaleManager");
		ScaleManager sm = scale.AddComponent<ScaleManager>();
		sm.DesignWidth = 960;
		sm.DesignHeight = 640;
		sm.Init();

		// Init 3DUICamera
		createUICamera("Before3DUICamera", 5, LayerMask.GetMask(new string[] {"BeforeUILayer"}), 320, -200, 200, LayerMask.NameToLayer("BeforeUILayer"));
		// This camera has depth 1 and Before3DUICamera has depth 5, so the BeforeUILayer camera
		// renders later and its content lands on top. afterUpdate destroys and recreates both
		// cameras by these exact names when updateCode is set.
		createUICamera("After3DUICamera", 1, LayerMask.GetMask(new string[] {"UILayer"}), 320, -200, 200, LayerMask.NameToLayer("UILayer"));

		// Init UI3d
		GameObject ui3d = new GameObject("UI3DRoot");
		UI3DManager manager = ui3d.AddComponent<UI3DManager>();
		
		GameObject ui3dSceneCache = new GameObject("ui3DSceneCache");
		UI3dSceneCache cache = ui3dSceneCache.AddComponent<UI3dSceneCache>();
		
		// Init UI3DHelper
		GameObject ui3DHelper = new GameObject("UI3DHelper");
		// UI3DHelper and httpWrapper are created again in afterUpdate under the same names, and
		// afterUpdate finds these instances by those names to replace them.
		UI3DHelper helper = ui3DHelper.AddComponent<UI3DHelper>();

		// InitHTTPWrapper
		GameObject httpWrapper = new GameObject("httpWrapper");
		HttpWrapper http2 = httpWrapper.AddComponent<HttpWrapper>();
		
		// Init DownloadManager
		GameObject downLoader = new GameObject("DownloadManager");
		DownloadManager dl = downLoader.AddComponent<DownloadManager>();
		
		// Init UIRoot
		GameObject root = new GameObject("root");
		MyUIRoot myRoot = root.AddComponent<MyUIRoot>();
		UIController controller = root.AddComponent<UIController>();
		// The main window comes from the InitManager singleton, so InitManager must already exist
		// when Init runs.
		controller.MainWindow = SingletonBehaviour<InitManager>.instance.mainWindow;
		
		// Init Push SDK
		GameObject goPush = new GameObject("xqPush");
		XqPushWrapper push = goPush.AddComponent<XqPushWrapper>();

		// Init SysDelegate
		SysDelegate.loadResRoot = SingletonBehaviour<ResourceManager>.instance.LoadResTable<ResTableContainer.ResRoot>;
		
		// CacheFirstWindow
		ObjectCache cache1 = SingletonBehaviour<ObjectCache>.instance;
		// Caches the "first" group. When ObjectCache invokes the lambda, it creates the three
		// listed names with CreateObject, activates each one and gives it a MyUIRoot plus its
		// controller component. The SysDelegate bindings read those controllers back as
		// singletons, so they must follow the AddComponent calls.
		cache1.CacheAssets (true, "first", null, () => {
			GameObject alerObj = (GameObject)cache1.CreateObject("alertview", false);
			alerObj.SetActive(true);
			MyUIRoot hAlert = alerObj.AddComponent<MyUIRoot>();
			AlertView alert = alerObj.AddComponent<AlertView>();
			
			GameObject loadObj = (GameObject)cache1.CreateObject("Loading", false);
			loadObj.SetActive(true);
			MyUIRoot hLoad = loadObj.AddComponent<MyUIRoot>();
			Loading load = loadObj.AddComponent<Loading>();
			
			GameObject shadowObj = (GameObject)cache1.CreateObject("shadow", false);
			shadowObj.SetActive(true);
			MyUIRoot hShadow = shadowObj.AddComponent<MyUIRoot>();
			Shadow shadow = shadowObj.AddComponent<Shadow>();
			
			SysDelegate.showAlertView = SingletonBehaviour<AlertView>.instance.ShowAlertView;
			SysDelegate.showLoading = SingletonBehaviour<Loading>.instance.ShowLoading;
			SysDelegate.hideLoading = SingletonBehaviour<Loading>.instance.HideLoading;
			SysDelegate.hideLoadAll = SingletonBehaviour<Loading>.instance.HideAll;
			SysDelegate.showLoadCollider = SingletonBehaviour<Loading>.instance.ShowCollider;
			SysDelegate.hideLoadCollider = SingletonBehaviour<Loading>.instance.HideCollider;
			SysDelegate.showShadow = SingletonBehaviour<Shadow>.instance.Show;
			SysDelegate.hideShadow = SingletonBehaviour<Shadow>.instance.Hide;
			SysDelegate.isLoadShow = SingletonBehaviour<Loading>.instance.isLoading;
			// These two checks are lambdas, not method groups, so they look up the singleton each
			// time they are called instead of capturing an instance now. TopWindowContent and
			// NewGuideController are only created later, in afterUpdate.
			SysDelegate.hasTopWindow = () => { return SingletonBehaviour<TopWindowContent>.instance != null; };
			SysDelegate.showWarning = SingletonBehaviour<AlertView>.instance.ShowWarning;
			SysDelegate.showBuyCountAlertView = SingletonBehaviour<AlertView>.instance.ShowBuyCountAlertView;
			SysDelegate.hasNewGuide = () => { return SingletonBehaviour<NewGuideController>.instance != null; };
			// Input events are routed to the UIController added to the root object earlier in
			// Init.
			SysDelegate.OnClick = SingletonBehaviour<UIController>.instance.OnClick;
			SysDelegate.OnDoubleClick = SingletonBehaviour<UIController>.instance.OnDoubleClick;
			SysDelegate.OnHover = SingletonBehaviour<UIController>.instance.OnHover;
			SysDelegate.OnInput = SingletonBehaviour<UIController>.instance.OnInput;
			SysDelegate.OnKey = SingletonBehaviour<UIController>.instance.OnKey;
			SysDelegate.OnLeave = SingletonBehaviour<UIController>.instance.OnLeave;
			SysDelegate.OnPress = SingletonBehaviour<UIController>.instance.OnPress;
			SysDelegate.OnRelease = SingletonBehaviour<UIController>.instance.OnRelease;
			SysDelegate.OnSelect = SingletonBehaviour<UIController>.instance.OnSelect;
			SysDelegate.OnSubmit = SingletonBehaviour<UIController>.instance.OnSubmit;
			SysDelegate.getLocalStr = Localization.instance.Get;
			SysDelegate.playUISound = SingletonBehaviour<AudioManager>.instance.PlayUI;
			SysDelegate.playLocalFx = SingletonBehaviour<FXManager>.instance.PlayFX;
			GlobalDelegate.returnHome = SingletonBehaviour<UIController>.instance.ReturnHome;
		},
		"alertview",
		"Loading",
		"shadow");
	}
	
	/// <summary>
	/// The two flags are independent. updateCode alone rebuilds cameras and helpers; updated alone
	/// refreshes the first-group windows, tables and config; with both false the method only adds
	/// the battle, HUD and window objects and rebinds the hooks.
	/// </summary>
	public void afterUpdate (GameObject gameObject, bool updated, bool updateCode) {

		List<string> deleteList = new List<string>();
		
		if (updateCode) {
			deleteList.Add ("Before3DUICamera");
			deleteList.Add ("After3DUICamera");
			deleteList.Add ("httpWrapper");
			deleteList.Add ("UI3DHelper");
		}
		
		if (updated) {
			deleteList.Add ("alertview");
			deleteList.Add ("Loading");
			deleteList.Add ("shadow");
		}
		
		// GameObject.Find returns only active objects, so an inactive object with one of these
		// names is left in place. Destroy takes effect at the end of the frame, so the
		// replacements created below briefly share names with the old objects.
		for (int i = 0; i < deleteList.Count; i++) {
			GameObject obj = GameObject.Find(deleteList[i]);
			if (obj != null) {
				UnityEngine.GameObject.Destroy (obj);
			}
		}

		// Init First Window
		ObjectCache cache1 = SingletonBehaviour<ObjectCache>.instance;
		if (updated) {
			// The group is cleared only when updated. Otherwise the alertview, Loading and shadow
			// instances from Init are kept, and the callback below skips recreating them.
			cache1.ClearGroup ("first", true);
		}
		
		if (updated) {
			ResTableContainer.Init ();
			ResTableContainer.InitBattle ();
		}
		
		// These are bound on every call, whatever the flags. getLocalStr is rebound to the
		// Localization instance current at this point.
		GlobalDelegate.loadFirstBattle = SingletonBehaviour<ResourceManager>.instance.LoadResTable<FirstBattleInfo>;
		GlobalDelegate.loadShowSkillLevel = SingletonBehaviour<ResourceManager>.instance.LoadResTable<LevelInfo>;
		SysDelegate.getLocalStr = Localization.instance.Get;

		// InitLevel
		LevelBehaviour level = gameObject.AddComponent<LevelBehaviour>();

		//Init BattleCam
		createBattleCamera("BattleCam", -1, LayerMask.GetMask(new string[] {"Default", "TransparentFX", "Ignore Raycast", 
		                                                                    "Water", "Body", "Weapon", "SBody", "Body1", "Weapon1",
		                                                                    "SWeapon", "Dialog3D", "Ground", "SDefault", "UI3DFX", "MainScene"}) | (1 << 0),
		                 60, 0.3f, 1000, new Vector3(0,1,-10),Vector3.zero);

		//Init HudTextCamera
		createUICamera("HudTextCamera", 4, LayerMask.GetMask (new string[]{"HudText"}), 320, -100, 20, LayerMask.NameToLayer("HudText"));

		//Init 3DUICamera
		if (updateCode) {
			// Recreated only with updateCode, matching the deletion above; without it, the cameras
			// from Init stay in place.
			createUICamera("Before3DUICamera", 5, LayerMask.GetMask (new string[] {"BeforeUILayer"}), 320, -200, 200, LayerMask.NameToLayer("BeforeUILayer"));
			createUICamera("After3DUICamera", 1, LayerMask.GetMask (new string[] {"UILayer"}), 320, -200, 200, LayerMask.NameToLayer("UILayer"));
		}

		//Init SysNoticeCam
		createUICamera("SysNoticeCam", 8, LayerMask.GetMask (new string[] {"SysNotice"}), 320, -200, 200, LayerMask.NameToLayer("SysNotice"));

		// Init MainScene
		GameObject mainLoader = new GameObject("MainSceneLoader");
		// The cache callback binds showMainScene to this loader's singleton, so the loader must
		// exist first. The same holds for closeBattleCam and the BattleCam created earlier in this
		// method.
		MainSceneLoader load = mainLoader.AddComponent<MainSceneLoader>();
		
		// Init UI3DHelper
		if (updateCode) {
			// Rebuilt only with updateCode, in step with the names deleted above.
			GameObject ui3DHelper = new GameObject("UI3DHelper");
			UI3DHelper helper = ui3DHelper.AddComponent<UI3DHelper>();
			
			// InitHTTPWrapper
			GameObject httpWrapper = new GameObject("httpWrapper");
			HttpWrapper http = httpWrapper.AddComponent<HttpWrapper>();
		}

		//Init TalkingData
		GameObject talkingData = new GameObject("TalkingData");
		TalkingData talk = talkingData.AddComponent<TalkingData>();
		
		GameObject levelUp = new GameObject ("levelup");
		PlayerLevelUpBehaviour levelUpp = levelUp.AddComponent<PlayerLevelUpBehaviour>();
		
		//Init HudText
		GameObject hudRoot = new GameObject ("HudTextRoot");
		// The HUD tree sits on the HudText layer, which HudTextCamera renders. The root and its
		// first child are both named HudTextRoot.
		hudRoot.layer = LayerMask.NameToLayer("HudText");
		MyUIRoot hudRootComponent = hudRoot.AddComponent<MyUIRoot>();
	
		GameObject hudTextRoot = new GameObject ("HudTextRoot");
		hudTextRoot.layer = LayerMask.NameToLayer("HudText");
		hudTextRoot.transform.parent = hudRoot.transform;
		UIPanel hudTextPanel = hudTextRoot.AddComponent<UIPanel>();
		// NGUI draws higher-depth panels on top, so hud text at depth 1 appears over titles at
		// depth 0.
		hudTextPanel.depth = 1;
		HUDTextManager hudTextManager = hudTextRoot.AddComponent<HUDTextManager>();
		hudTextManager.prefabName = "ui_item_hudtext";

		GameObject hudTittleRoot = new GameObject ("HudTitleRoot");
		hudTittleRoot.layer = LayerMask.NameToLayer ("HudText");
		hudTittleRoot.transform.parent = hudRoot.transform;
		UIPanel titlePanel = hudTittleRoot.AddComponent<UIPanel>();
		titlePanel.depth = 0;
		HudTitleManager hudTitleManaer = hudTittleRoot.AddComponent<HudTitleManager>();
		hudTitleManaer.prefabName = "ui_item_hudtitle";

		GameObject fightText = new GameObject ("FightHUDInfo");
		FightHUDInfo info = fightText.AddComponent<FightHUDInfo>();

		// ShowText is bound and InitHudInfo is called right after AddComponent, which relies on
		// the singleton already being set.
		GlobalDelegate.showFightHUDText = SingletonBehaviour<FightHUDInfo>.instance.ShowText;
		SingletonBehaviour<FightHUDInfo>.instance.InitHudInfo ();
		
		//Cache
		cache1.CacheAssets (true, "first", null, () => {
			// Dialog and BattleLoading are created on every call. alertview, Loading and shadow
			// are rebuilt only when updated, because only then were they destroyed above. All nine
			// names are passed to CacheAssets either way.
			GameObject dialogObj = (GameObject)cache1.CreateObject("Dialog", false);
			dialogObj.SetActive(true);
			MyUIRoot hDialog = dialogObj.AddComponent<MyUIRoot>();
			UIDialog dialog = dialogObj.AddComponent<UIDialog>();

			GameObject battleLoadingObj = (GameObject)cache1.CreateObject("BattleLoading", false);
			battleLoadingObj.SetActive(true);
			MyUIRoot hBattleLoading = battleLoadingObj.AddComponent<MyUIRoot>();
			BattleLoading loader = battleLoadingObj.AddComponent<BattleLoading>();

			
			if (updated) {
				
				GameObject alerObj = (GameObject)cache1.CreateObject("alertview", false);
				alerObj.SetActive(true);
				MyUIRoot hAlert = alerObj.AddComponent<MyUIRoot>();
				AlertView alert = alerObj.AddComponent<AlertView>();
				
				GameObject loadObj = (GameObject)cache1.CreateObject("Loading", false);
				loadObj.SetActive(true);
				MyUIRoot hLoad = loadObj.AddComponent<MyUIRoot>();
				Loading loading = loadObj.AddComponent<Loading>();
			}
			
			GameObject titleObj = (GameObject)cache1.CreateObject("topwindow", false);
			titleObj.SetActive(true);
			MyUIRoot hTitle = titleObj.AddComponent<MyUIRoot>();
			TopWindowContent title = titleObj.AddComponent<TopWindowContent>();
			
			GameObject guideObj = (GameObject)cache1.CreateObject("guide", false);
			guideObj.SetActive(true);
			MyUIRoot hGuide = guideObj.AddComponent<MyUIRoot>();
			NewGuideController guide = guideObj.AddComponent<NewGuideController>();
			
			GameObject floatObj = (GameObject)cache1.CreateObject("floatView", false);
			floatObj.SetActive(true);
			MyUIRoot hFloat = floatObj.AddComponent<MyUIRoot>();
			FloatView floatView = floatObj.AddComponent<FloatView>();
			
			if (updated) {
				GameObject shadowObj = (GameObject)cache1.CreateObject("shadow", false);
				shadowObj.SetActive(true);
				MyUIRoot hShadow = shadowObj.AddComponent<MyUIRoot>();
				Shadow shadow = shadowObj.AddComponent<Shadow>();
			}
			
			GameObject sysNoticeObj = (GameObject)cache1.CreateObject("sysnoticeview", false);
			sysNoticeObj.SetActive(true);
			MyUIRoot hSysNotice = sysNoticeObj.AddComponent<MyUIRoot>();
			SysNoticeView sysNotice = sysNoticeObj.AddComponent<SysNoticeView>();
			
			// The bindings are redone every time, so the hooks point at the current instances,
			// including any replacements made in this callback.
			SysDelegate.showAlertView = SingletonBehaviour<AlertView>.instance.ShowAlertView;
			SysDelegate.showLoading = SingletonBehaviour<Loading>.instance.ShowLoading;
			SysDelegate.hideLoading = SingletonBehaviour<Loading>.instance.HideLoading;
			SysDelegate.hideLoadAll = SingletonBehaviour<Loading>.instance.HideAll;
			SysDelegate.showLoadCollider = SingletonBehaviour<Loading>.instance.ShowCollider;
			SysDelegate.hideLoadCollider = SingletonBehaviour<Loading>.instance.HideCollider;
			SysDelegate.isLoadShow = SingletonBehaviour<Loading>.instance.isLoading;
			SysDelegate.ShowTopWindowContent = SingletonBehaviour<TopWindowContent>.instance.Show;
			SysDelegate.HideTopWindow = SingletonBehaviour<TopWindowContent>.instance.Hide;
			SysDelegate.hasTopWindow = () => { return SingletonBehaviour<TopWindowContent>.instance != null; };
			SysDelegate.onBattleLoading = SingletonBehaviour<BattleLoading>.instance.OnLoading;
			SysDelegate.hideBattleLoading = SingletonBehaviour<BattleLoading>.instance.Hide;
			SysDelegate.showMainScene = SingletonBehaviour<MainSceneLoader>.instance.ShowScene;
			// closeBattleCam targets the BattleCamera created earlier in afterUpdate.
			SysDelegate.closeBattleCam = SingletonBehaviour<BattleCamera>.instance.Deactivate;
			SysDelegate.showShadow = SingletonBehaviour<Shadow>.instance.Show;
			SysDelegate.hideShadow = SingletonBehaviour<Shadow>.instance.Hide;
			SysDelegate.showWarning = SingletonBehaviour<AlertView>.instance.ShowWarning;
			SysDelegate.showBuyCountAlertView = SingletonBehaviour<AlertView>.instance.ShowBuyCountAlertView;
			SysDelegate.BindValue = SingletonBehaviour<TopWindowContent>.instance.BindValue;
			SysDelegate.hasNewGuide = () => { return SingletonBehaviour<NewGuideController>.instance != null; };
			SysDelegate.changeWindow = SingletonBehaviour<NewGuideController>.instance.ChangeWindow;
			SysDelegate.hideFloatHint = SingletonBehaviour<FloatView>.instance.Hide;
			GlobalDelegate.debate = SingletonBehaviour<UIDialog>.instance.Debate;
			

			// Re-reads the config only when updated, overwriting the URLs set by Init. The same
			// key and type requirements as in Init apply.
			if (updated) {
				//ReNew Config Info
				string config = SingletonBehaviour<ResourceManager>.instance.LoadConfig();
				Dictionary<string, System.Object> configParam = (Dictionary<string, System.Object>)JsonReader.Deserialize(config);
				SingletonBehaviour<HttpBehaviour>.instance.urls = Array.ConvertAll((object[])configParam["URL"], item => item.ToString());
				SingletonBehaviour<U9SDKHelper>.instance.url = (string)configParam["PayURL"];
			}
		},
		"alertview",
		"Dialog",
		"Loading",
		"topwindow",
		"guide",
		"BattleLoading",
		"floatView",
		"shadow",
		"sysnoticeview");
	}
}
