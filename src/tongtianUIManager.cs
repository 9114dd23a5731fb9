/*
 * Screen controller for TongTian. It binds widgets from container components, preloads the reward
 * item prefab plus the "ttt" scene and its day lightmap, then fills labels and buttons from
 * HttpWrapper's TongTian info and the current floor item. The action button either requests a
 * SaoDang and shows the rewards, or opens the detail window with DoFormationFight as its callback;
 * that path returns back, starts the TongTianBattle level, and on message 116 moves to the pvp
 * battle window. Two cameras are created on enable and destroyed in DeActive. LoadDetail sets
 * currentItem, which DoShowUI and LevelLoaded read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LocalUtils;
using UnityEngine;

public class tongtianUIManager : UIManager {
	public UILabel floorTitle;
	public UILabel guarder;
	public List<TongTianDropItemProp> drops;
	public UILabel leaveCount;
	public GameObject resetBtn;

	public GameObject fightBtn;
	public UILabel fightLabel;

	public GameObject rewardPanel;
	public TongTianRewardList rewardList;

	public List<UI3DFX> floorFXList;
	public UI3DFX yunFX;
	public UI3DFX tttFX;

	/// <summary>
	/// Thresholds compared with FightSoulCount in OnFightClick; at or above them, a confirmation
	/// alert precedes the action.
	/// </summary>
	private const int tiaozhanfightsoulcount = 95;
	private const int saodangfightsoulcount = 79;


	// Override
	protected override void InitOther ()
	{
		resetTopWindow = true;
		
		// Widget order in the containers is fixed at labels 0-3, pars 0-6 and ui3dFx 0-11;
		// reordering the prefab's lists binds the wrong objects.
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		List<UI3DFX> ui3dFx = GetComponent<UI3DFxContainer>().ui3dFx;
		
		floorTitle = labels[0];
		guarder = labels[1];
		// The first three pars each get a drop item component added at runtime, one per drop slot.
		drops = new List<TongTianDropItemProp> () {
			pars[0].AddComponent<TongTianDropItemProp>(), 
			pars[1].AddComponent<TongTianDropItemProp>(),
			pars[2].AddComponent<TongTianDropItemProp>() 
		};
		leaveCount = labels [2];
		resetBtn = pars[3];
		fightBtn = pars[4];
		fightLabel = labels [3];
		rewardPanel = pars[5];
		rewardList = pars[6].AddComponent<TongTianRewardList>();
		// Ten per-floor effects; DoShowUI indexes this list by floorId, so floorId must stay below
		// 10.
		floorFXList = new List<UI3DFX>() {
			ui3dFx[0], ui3dFx[1], ui3dFx[2], ui3dFx[3], ui3dFx[4],
			ui3dFx[5], ui3dFx[6], ui3dFx[7], ui3dFx[8], ui3dFx[9]
		};
		yunFX = ui3dFx [10];
		tttFX = ui3dFx [11];
	}

	private string SceneName {
		get {
			return "ttt";
		}
	}

	private void LoadDetail ()
	{
		Localization loc = Localization.instance;
		
		TongTianInfo tongtianInfo = SingletonBehaviour<HttpWrapper>.instance.GetTongTianInfo ();
		currentItem = SingletonBehaviour<HttpWrapper>.instance.GetTongTianFloorItem (tongtianInfo.currentFloor);
		floorTitle.text = loc.Get("TongTianFloor_" + tongtianInfo.currentFloor);
		guarder.text = currentItem.guarderNickName;
		// Shows tongTianCount minus todayCount over totalCount; with 3 allowed, 1 used and a total
		// of 10, it shows "2/10".
		leaveCount.text = (SingletonBehaviour<HttpWrapper>.instance.SysInfo.CurrentVIPLevelInfo.tongTianCount - tongtianInfo.todayCount) + "/" + tongtianInfo.totalCount;
		
		// A drop slot is shown only if the floor has that many drops, and any drops beyond three
		// are ignored. The slot's type is the last character of the drop string parsed as a digit,
		// so a string ending in 7 binds 7.
		for (int i = 0; i < drops.Count; i++) {
			if (i < currentItem.dropItems.Count) {
				drops [i].gameObject.SetActive (true);
				int itemType = int.Parse(currentItem.dropItems[i].Substring(currentItem.dropItems[i].Length - 1, 1));
				drops [i].BindValue (itemType);
			} else
				drops [i].gameObject.SetActive (false);
		}
		
		// SaoDang takes priority over a challenge. When neither is allowed, the button is disabled
		// and reads passed or the challenge text, depending on the passed flag.
		if (tongtianInfo.CanSaoDang) {
			fightLabel.text = loc.Get ("saodang");
			ButtonHelper.SetButtonActive (fightBtn, true);
		} else if (tongtianInfo.CanFight) {
			fightLabel.text = loc.Get ("tiaozhan");
			ButtonHelper.SetButtonActive (fightBtn, true);
		} else {
			if (tongtianInfo.passed) {
				fightLabel.text = loc.Get ("passed");
			} else {
				fightLabel.text = loc.Get ("tiaozhan");
			}
			
			ButtonHelper.SetButtonActive (fightBtn, false);
		}
		
		ButtonHelper.SetButtonActive (resetBtn, tongtianInfo.CanRestart);
	}

	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		// Preload list: the reward item prefab, then the scene and its day lightmap. Once cached,
		// the callback builds the bottom view, fills the details and loads the 3D scene before
		// calling onFinished.
		List<string> ret = new List<string> {
			"ui_item_tongtianrewarditem"
		};
		
		string sceneFullName = ResTableFullNameWrapper.GetSceneFullName(SceneName);
		string lightMapName = ResTableFullNameWrapper.GetLightmapFullName(sceneFullName, LightmapTime.Day);
		
		AddAsset(ret, sceneFullName);
		AddAsset(ret, lightMapName);

		SingletonBehaviour<ObjectCache>.instance.CacheAssets (false, groupName, null, () => {
			HuoDongBottomView.Show (GetComponentInChildren<UIPanel>().gameObject, EHuoDongType.TongTian);
			LoadDetail ();
			SingletonBehaviour<UI3DHelper>.instance.Load3DSence (SceneName, LightmapTime.Day);
			
			onFinished();
		}, ret.ToArray ());
	}
	
	protected override void DoShow3D ()
	{
		SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
		SingletonBehaviour<UI3DHelper>.instance.ShowScene (SceneName, Vector3.zero, Vector3.zero, LightmapTime.Day);
	}

	protected override void DoShowUI ()
	{
		base.DoShowUI ();
		
		for (int i = 0; i < drops.Count; i++) {
			if (i < currentItem.dropItems.Count)
				drops [i].PlayFx ();
		}
		
		yunFX.Play ();
		tttFX.Play ();
		
		// Starts the effects for floors 0 through floorId inclusive, so floorId 3 plays four;
		// effects already playing are left alone.
		for (int i = 0; i <= currentItem.floorId; i++) {
			if (!floorFXList [i].IsPlaying)
				floorFXList [i].Play ();
		}
	}
	
	private void OnResetClick (GameObject sender)
	{
		TongTianInfo tongtianInfo = SingletonBehaviour<HttpWrapper>.instance.GetTongTianInfo ();
		// Acts only while CanRestart holds; after confirmation, LoadDetail is passed to
		// ResetTongTian as its callback.
		if (tongtianInfo.CanRestart) {
			Localization loc = Localization.instance;
			ShowAlertView (loc.Get ("tip"), loc.Get ("tongtian_resethint"), loc.Get ("cancel"), null, loc.Get ("sure"), () => {
				SingletonBehaviour<HttpWrapper>.instance.ResetTongTian (LoadDetail);
			}, true);
		}
	}

	GameObject fxCam;
	GameObject cfwCam;
	
	protected override void DoEnable ()
	{
		base.DoEnable ();
		
		// Orthographic camera for the UI 3D effect layer, drawn over depth-cleared output at depth
		// 6 and receiving UI events on that layer.
		if(fxCam == null) {
			fxCam = new GameObject("fxCam");
			Camera cam = fxCam.AddComponent<Camera>();
			cam.clearFlags = CameraClearFlags.Depth;
			cam.depth = 6f;
			cam.cullingMask = 1 << LayerManager.UI3DFxLayer;
			cam.orthographic = true; 
			cam.transparencySortMode = TransparencySortMode.Orthographic;
			cam.nearClipPlane = -200f;
			cam.farClipPlane = 200f;

			float scaleRatio = SingletonBehaviour<ScaleManager>.instance.Scale;
			float fullWidth = Screen.width / scaleRatio;
			cam.transform.localPosition = new Vector3 (0, 1 * scaleRatio, 0);
			cam.transform.localRotation = Quaternion.Euler (Vector3.zero);
			
			// The viewport is a centered strip 480 units wide: with fullWidth 960, x1 =
			// (480-240)/960 = 0.25 and width = 0.5.
			float x1 = (fullWidth / 2 - 480 / 2) / fullWidth;
			float width = 480 / fullWidth;
			cam.orthographicSize = Screen.height / 2f;
			cam.rect = new Rect (x1, 0, width, 1);
			
			UICamera uiCam = fxCam.AddComponent<UICamera>();
			uiCam.eventType = UICamera.EventType.UI;
			uiCam.eventReceiverMask = 1 << LayerManager.UI3DFxLayer;
		}

		// Perspective camera at a fixed pose and depth 2, rendering the Default, Body and Weapon
		// layers.
		if(cfwCam == null) {
			cfwCam = new GameObject("TongTianCam");
			Camera cam = cfwCam.AddComponent<Camera>();
			cam.clearFlags = CameraClearFlags.Depth;
			cam.depth = 2f;
			cam.cullingMask = 1 << LayerManager.Default | 1 << LayerManager.Body | 1 << LayerManager.Weapon;
			cam.fieldOfView = 42f;
			cam.nearClipPlane = 0.01f;
			cam.farClipPlane = 300f;
			cam.transform.localPosition = new Vector3(112, 140, 28);
			cam.transform.localRotation = Quaternion.Euler(33, -86, 21);
			cam.orthographic = false;
		}
		
		SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
		
		// LevelLoaded handles message 116 while the screen is enabled; DoDisable unsubscribes it.
		MsgCenterT<int>.instance.Subscribe (116, LevelLoaded);
		SingletonBehaviour<AudioManager>.instance.PlayBg ("music_main", true, 2f);
	}

	protected override void DeActive ()
	{
		SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName);
		
		Destroy(cfwCam);
		cfwCam = null;
		
		Destroy(fxCam);
		fxCam = null;
		
		SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
	}

	protected override void DoDisable ()
	{
		MsgCenterT<int>.instance.Unsubscribe (116, LevelLoaded);
	}

	private void LevelLoaded (object obj)
	{
		// The payload is an object array holding the soldiers first, then a callback that runs
		// once the pvp battle window opens, before the loading screen is hidden.
		Soldier[] soldiers = (Soldier[])((object[])obj)[0];
		Action action2 = (Action)((object[])obj)[1];
		
		TransTo (gameObject, "ui_win_pvpbattle", new object[] { soldiers, currentItem.guarderName, currentItem.guarderNickName, currentItem.headTexture }, false, () => {
			action2();
			
			SingletonBehaviour<BattleLoading>.instance.Hide();
		});
	}

	private void DoFight (string wuj0, string wuj1, string wuj2, string wuj3)
	{
		TongTianBattleReq req = new TongTianBattleReq ();
		req.wuJiang0 = wuj0;
		req.wuJiang1 = wuj1;
		req.wuJiang2 = wuj2;
		req.wuJiang3 = wuj3;

		SingletonBehaviour<TalkingData>.instance.MissionId = string.Format("PVP_TonTian_{0}", SingletonBehaviour<HttpWrapper>.instance.GetTongTianInfo().currentFloor);
		
		SingletonBehaviour<HttpWrapper>.instance.StartLevel("TongTianBattle", req);
	}

	private void DoFormationFight (object[] pars)
	{
		// Expects four wuJiang name strings and then the return level as an int; any other types
		// throw on the casts.
		string wuj0 = (string)pars [0];
		string wuj1 = (string)pars [1];
		string wuj2 = (string)pars [2];
		string wuj3 = (string)pars [3];
		int backLevel = (int)pars [4];
		
		List<string> wuJiangNames = new List<string> ();
		wuJiangNames.Add (wuj0);
		wuJiangNames.Add (wuj1);
		wuJiangNames.Add (wuj2);
		wuJiangNames.Add (wuj3);
		// Only a formation that passes CheckFormationWuJiang proceeds: loading screen, return to
		// backLevel, then the battle request.
		if (CheckStatusHelper.CheckFormationWuJiang (wuJiangNames)) {
			SingletonBehaviour<BattleLoading>.instance.ResetShow (() => {
				ReturnBack (SingletonBehaviour<UIController>.instance.uiManager.gameObject, backLevel, () => {
					DoFight (wuj0, wuj1, wuj2, wuj3);
				});
			});
		}
	}

	private void OnFightClick (GameObject sender)
	{
		TongTianInfo tongtianInfo = SingletonBehaviour<HttpWrapper>.instance.GetTongTianInfo ();
		Localization loc = Localization.instance;
		// Uses the same priority as LoadDetail; when the soul count is at or over the threshold,
		// the action runs only after the alert is confirmed.
		if (tongtianInfo.CanSaoDang) {
			if(SingletonBehaviour<HttpWrapper>.instance.FightSoulCount() >= saodangfightsoulcount) {
				ShowAlertView (loc.Get ("tip"), loc.Get ("tongtian_soulfull"), loc.Get ("cancel"), null, loc.Get ("sure"), SaoDang, false);
			} else {
				SaoDang();
			}
		} else if (tongtianInfo.CanFight) {
			if (SingletonBehaviour<HttpWrapper>.instance.FightSoulCount() >= tiaozhanfightsoulcount) {
				ShowAlertView (loc.Get ("tip"), loc.Get ("tongtian_soulfull"), loc.Get ("cancel"), null, loc.Get ("sure"), TiaoZhan, false);
			} else {
				TiaoZhan ();
			}
		}
	}

	private void SaoDang ()
	{
		// On success, redraws the details and the top window values, then opens the reward panel
		// with rewardItems and starts their effects; a failed reply changes nothing here.
		SingletonBehaviour<HttpWrapper>.instance.TongTianSaoDang (resp => {
			if (resp.success) {
				LoadDetail ();
				SingletonBehaviour<TopWindowContent>.instance.UpdateValue ();

				rewardPanel.SetActive (true);
				rewardList.UpdateList (resp.rewardItems);
				rewardList.Reposition ();
				rewardList.playFx ();
			}
		});
	}

	private void TiaoZhan ()
	{
		Action<object[]> action = DoFormationFight;
		ShowWindow (gameObject, "ui_win_tongtiandetail", new object[] { action });
	}

	private void OnRewardCloseClick (GameObject sender)
	{
		rewardPanel.SetActive (false);
	}

	private void OnRewardStretchClick (GameObject sender)
	{
		OnRewardCloseClick (sender);
	}

	private void OnSureClick (GameObject sender)
	{
		OnRewardCloseClick (sender);
	}

	private GameObject ruleObj;

	private void OnRuleClick (GameObject sender)
	{
		// The returned object is stored and passed back in on the next click, and OnRuleCloseClick
		// hides it.
		ruleObj = RuleView.ShowRuleView (gameObject, ruleObj, ERuleType.TongTian);
	}

	private void OnRuleCloseClick (GameObject sender)
	{
		ruleObj.SetActive (false);
	}

	private void OnCloseBtnClick (GameObject sender)
	{
		ReturnBack (gameObject);
	}
	
	private TongTianFloorItem currentItem;
	/// <summary>
	/// Asset cache group used for preloading in DoInitShow and cleared in DeActive.
	/// </summary>
	private string groupName = "tongtian";
}
