/*
 * Drives the soul-hunt screen. Opening it requests init data from HttpWrapper, caches a daytime 3D
 * scene under the "hunsoul" group, fills the four price labels and shows the hunt panel, where a
 * coroutine replays random frame sprites and effects every 5 seconds. Each hunt button checks the
 * 99 cap and whether gold or silver covers the price before sending the request. A response of
 * type 1 starts a chained reveal of one result or up to ten slots shown one at a time, and any
 * other type returns to the hunt panel. The fields resp, index, isSilverHunt and huntCount carry
 * state between that reveal chain and the hunt-again button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class huntsoulUIManager : UIManager {
	/// <summary>
	/// Cache group key: DoInitShow caches the scene assets under it and DeActive clears the whole
	/// group.
	/// </summary>
	const string groupName = "hunsoul";
	/// <summary>
	/// Cap used by CheckFightSoulCount: with 95 held, a ten-hunt gives 105 &gt; 99 and is refused,
	/// while a single hunt gives 96 and passes.
	/// </summary>
	const int FightSoulMaxCount = 99;

	public GameObject huntObj;

	public GameObject continueObj;

	public GameObject hei;

	public HuntSoulItemProp one;

	public List<HuntSoulItemProp> ten;

	public GameObject resultTitle;
	public UI3DFX titleFx;

	public UILabel huntAgain;
	public UILabel money;
	public UILabel tenmoney;
	public GameObject firstTenDesp;

	public UILabel silverMoney;
	public UILabel silverTenmoney;
	public GameObject silverFirstTenDesp;

	public UISprite silverFrame;
	public UISprite goldFrame1;
	public UISprite goldFrame2;
	public UISprite goldFrame3;

	public UI3DFX silverFx;
	public UI3DFX goldFx1;
	public UI3DFX goldFx2;
	public UI3DFX goldFx3;

	/// <summary>
	/// Latest successful response; ShowSoul and ShowSoulFX read its items while the reveal chain
	/// runs.
	/// </summary>
	HuntSoulResp resp;

	/// <summary>
	/// Slot of the result now being revealed; reset to 0 for each response and advanced by the
	/// ShowSoulFX callback.
	/// </summary>
	int index = 0;

	/// <summary>
	/// isSilverHunt and huntCount record the last hunt's currency and size so OnhuntagainClick can
	/// repeat it; both are set before the request returns.
	/// </summary>
	bool isSilverHunt = true;

	GameObject cfwCam;

	int huntCount = 1;

	/// <summary>
	/// Prices and first-ten flags; null until DoInitShow's final callback, so the click handlers
	/// depend on init having finished.
	/// </summary>
	HuntSoulInitResp myInitResp;

	#region overrid methods
	/// <summary>
	/// Binds fields by container index, so pars needs at least 17 entries, fx3ds 5, labels 5 and
	/// sprites 4, all kept in this order.
	/// </summary>
	protected override void InitOther ()
	{
		resetTopWindow = true;

		var labels = GetComponent<UILabelContainer> ().labels;
		var pars = GetComponent<GameObjectContainer> ().pars;
		var fx3ds = GetComponent<UI3DFxContainer> ().ui3dFx;
		var sprites = GetComponent<UISpriteContainer> ().sprites;

		huntObj = pars [0];
		continueObj = pars [1];
		hei = pars [2];
		// The item component is added at runtime: slot 3 holds a single result and slots 4 to 13
		// hold the ten results.
		one = pars [3].AddComponent<HuntSoulItemProp> ();
		ten = new List<HuntSoulItemProp>{
			pars[4].AddComponent<HuntSoulItemProp>(),
			pars[5].AddComponent<HuntSoulItemProp>(),
			pars[6].AddComponent<HuntSoulItemProp>(),
			pars[7].AddComponent<HuntSoulItemProp>(),
			pars[8].AddComponent<HuntSoulItemProp>(),
			pars[9].AddComponent<HuntSoulItemProp>(),
			pars[10].AddComponent<HuntSoulItemProp>(),
			pars[11].AddComponent<HuntSoulItemProp>(),
			pars[12].AddComponent<HuntSoulItemProp>(),
			pars[13].AddComponent<HuntSoulItemProp>(),
		};

		resultTitle = pars[14];
		titleFx = fx3ds[0];
		huntAgain = labels [0];
		money = labels [1];
		tenmoney = labels [2];
		silverMoney = labels [3];
		silverTenmoney = labels [4];

		firstTenDesp = pars[15];
		silverFirstTenDesp = pars[16];

		silverFrame = sprites [0];
		goldFrame1 = sprites [1];
		goldFrame2 = sprites [2];
		goldFrame3 = sprites [3];

		silverFx = fx3ds [1];
		goldFx1 = fx3ds [2];
		goldFx2 = fx3ds [3];
		goldFx3 = fx3ds [4]; 
	}

	protected override void DoActive ()
	{
		SingletonBehaviour<BattleCamera>.instance.SetMenuSplitMode ();
	}

	protected override void DoEnable ()
	{
		// Built only when missing; DeActive destroys it and nulls the field, so the next enable
		// builds a fresh camera.
		if (cfwCam == null) {
			cfwCam = new GameObject ("cfwHuntSoulCam");
			Camera cm = cfwCam.AddComponent<Camera> ();
			// Depth-only clearing at depth 2 draws the Default, Body and Weapon layers over
			// lower-depth cameras without wiping what they drew.
			cm.clearFlags = CameraClearFlags.Depth;
			cm.depth = 2;
			cm.cullingMask = (1 << LayerManager.Default) | (1 << LayerManager.Body) | (1 << LayerManager.Weapon);
			cm.fieldOfView = 30;
			cm.nearClipPlane = 0.01f;
			cm.farClipPlane = 300;
			cm.transform.localPosition = new Vector3 (0.1f, 0.9f, 5.5f);
			// 180 - 360 is -180 degrees, the same facing as 180.
			cm.transform.localRotation = Quaternion.Euler (-2, 180 - 360, 0);
			cm.orthographic = false;
		}
		SingletonBehaviour<AudioManager>.instance.PlayBg ("music_main", true, 2f);
	}

	protected override void DeActive ()
	{
		Destroy (cfwCam);
		cfwCam = null;
		SingletonBehaviour<FXManager>.instance.StopFXsImmediately ();
		if (SingletonBehaviour<UI3DHelper>.instance != null) {
			SingletonBehaviour<UI3DHelper>.instance.RecycleAll ();
		}
		LightmapWrapper.Clear ();
		SingletonBehaviour<ObjectCache>.instance.ClearGroup (groupName, false);
		// Stopping by name works because ShowHuntObj starts RandomFX by its string name.
		StopCoroutine ("RandomFX");
	}

	string SceneName {
		get { return "xrjm"; }
	}

	void CheckAssets(List<string> assets) {
		string sceneName = ResTableFullNameWrapper.GetSceneFullName (SceneName);
		string lightmapName = ResTableFullNameWrapper.GetLightmapFullName (sceneName, LightmapTime.Day);
		AddAsset (assets, sceneName);
		AddAsset (assets, lightmapName);
	}

	protected override void DoShowUI ()
	{
		base.DoShowUI ();
	}

	protected override void DoShow3D ()
	{
		SingletonBehaviour<MainSceneLoader>.instance.ShowScene (false);
		SingletonBehaviour<UI3DHelper>.instance.ShowScene (SceneName, Vector3.zero, Vector3.zero, LightmapTime.Day);
	}
#endregion

	/// <summary>
	/// Chain: init request, then asset caching, then DoLoad and onFinished, so the window finishes
	/// showing only after both data and assets are ready.
	/// </summary>
	protected override void DoInitShow (object[] pars, Action onFinished)
	{
		SingletonBehaviour<HttpWrapper>.instance.InitHuntSoul ((HuntSoulInitResp resp) => {
			var assets = new List<string>();
			CheckAssets(assets);
			SingletonBehaviour<ObjectCache>.instance.CacheAssets(true, groupName, null, () => {
				myInitResp = resp;
				DoLoad();
				if (onFinished != null){
					onFinished();
				}
			},
			assets.ToArray());
		});
	}

	void DoLoad(){
		ShowHuntObj ();
		HideSuccess ();
		SingletonBehaviour<UI3DHelper>.instance.Load3DSence(SceneName, LightmapTime.Day);
		money.text = myInitResp.money.ToString();
		tenmoney.text = myInitResp.tenMoney.ToString();
		silverMoney.text = myInitResp.silverMoney.ToString();
		silverTenmoney.text = myInitResp.silverTenMoney.ToString();
	}

	void ShowHuntObj(){
		huntObj.SetActive (true);
		// Shows each first-ten hint only while its flag from the init response is set.
		firstTenDesp.SetActive(myInitResp.isFirstTen);
		silverFirstTenDesp.SetActive (myInitResp.isFirstSilverTen);
		StartCoroutine ("RandomFX");
	}

	/// <summary>
	/// Each cycle stops all four effects and then replays them with new random paths and frame
	/// types.
	/// </summary>
	IEnumerator RandomFX(){
		while (huntObj.activeSelf) {
			silverFx.Stop ();
			goldFx1.Stop ();
			goldFx2.Stop ();
			goldFx3.Stop ();
			var path1 = NGUITools.RandomRange (1, 5);
			var path2= NGUITools.RandomRange (1, 5);
			var path3= NGUITools.RandomRange (1, 5);
			var path4= NGUITools.RandomRange (1, 5);
			// The silver preview draws its type between bounds 1 and 3 and the gold previews
			// between 3 and 5, so the gold frames sample the higher types.
			var type1 = NGUITools.RandomRange (1, 3);
			var type2 = NGUITools.RandomRange (3, 5);
			var type3 = NGUITools.RandomRange (3, 5);
			var type4 = NGUITools.RandomRange (3, 5); 
			silverFrame.spriteName = FightSoulHelper.fightSoulFrameSpriteName (type1);
			goldFrame1.spriteName = FightSoulHelper.fightSoulFrameSpriteName (type2);
			goldFrame2.spriteName = FightSoulHelper.fightSoulFrameSpriteName (type3);
			goldFrame3.spriteName = FightSoulHelper.fightSoulFrameSpriteName (type4);
			FightSoulHelper.PlayFightSoulFX (silverFx, path1, type1);
			FightSoulHelper.PlayFightSoulFX (goldFx1, path2, type2);
			FightSoulHelper.PlayFightSoulFX (goldFx2, path3, type3);
			FightSoulHelper.PlayFightSoulFX (goldFx3, path4, type4);
			// activeSelf is rechecked only after this wait, so the loop can run up to 5 seconds
			// after huntObj is hidden unless StopCoroutine ends it first.
			yield return new WaitForSeconds (5f);
		}
	}

	void HideSuccess(){
		continueObj.SetActive (false);
		hei.SetActive (false);
		resultTitle.SetActive (false);
		one.gameObject.SetActive (false);
		ten.ForEach ((prop) => {
			prop.gameObject.SetActive (false);
		});
	}

	/// <summary>
	/// Uses real time, so the pop ignores Time.timeScale; each step feeds elapsed/1.0 to the ease
	/// (at 0.1 s the ease is evaluated at 0.1), and after 0.2 s the scale is set to exactly 1.
	/// </summary>
	IEnumerator ShowSoulFX (HuntSoulItemProp obj, Action onFinished) {
		Transform trans = obj.transform;
		var startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < 0.2f) {
			var length = LocalUtils.Animations.MyTween.EaseOutBack (0.8f, 1, (Time.realtimeSinceStartup - startTime) / 1.0f);
			trans.localScale = new Vector3 (length, length, length);
			yield return null;
		}
		trans.localScale = Vector3.one;
		// Multi-result reveals pause 0.1 s between slots but not after the last, so the continue
		// button appears at once.
		if (resp.items.Count > 1) {
			if (index < resp.items.Count - 1) {
				yield return new WaitForSeconds (0.1f);
			}
		}
		onFinished ();
		yield break;
	}

	/// <summary>
	/// Reveals results through recursion in the ShowSoulFX callback. With 10 items, index runs from
	/// 0 to 9, each step re-shows and rebinds slots 0 to index, and continueObj appears after slot
	/// 9. respWuJiang is used only for a single result.
	/// </summary>
	void ShowSoul(HuntSoulRespItem respWuJiang){
		huntObj.SetActive (false);
		hei.SetActive (true);
		if (resp.items.Count > 1) {
			resultTitle.transform.localPosition = new Vector3 (0, 240, 0);
			resultTitle.SetActive (true);
			// The guard keeps the title effect from restarting on each step of the chain.
			if (!titleFx.IsPlaying) {
				titleFx.Play ();
			}
			// ten has ten slots, so this branch relies on items.Count being at most 10.
			for (int i = 0; i <= index; ++i) {
				ten [i].gameObject.SetActive (true);
				ten [i].BindValue (resp.items [i]);
			}
			Coroutine coro = StartCoroutine (ShowSoulFX (ten[index], () => {
				if (index < resp.items.Count - 1) {
					index++;
					ShowSoul (resp.items [index]);
				} else{
					continueObj.SetActive(true);
				}
			}));
		} else {
			// A single result puts the title lower, at y 210 rather than 240.
			resultTitle.transform.localPosition = new Vector3 (0, 210, 0);
			resultTitle.SetActive (true);
			titleFx.Play ();
			one.gameObject.SetActive (true);
			one.BindValue (respWuJiang);
			Coroutine coro = StartCoroutine (ShowSoulFX(one, () => {
				continueObj.SetActive(true);
			}));
		}
	}

	/// <summary>
	/// Stops the preview loop, refreshes the top bar values, picks the hunt-again label from
	/// huntCount and starts the reveal at index 0, so items must not be empty.
	/// </summary>
	void OnRespSuccess(HuntSoulResp resp)
	{
		StopCoroutine ("RandomFX");
		SingletonBehaviour<TopWindowContent>.instance.UpdateValue ();
		this.resp = resp;
		huntAgain.text = Localization.instance.Get (huntCount == 1 ? "huntanotherone" : "huntanotherten");
		index = 0;
		ShowSoul (resp.items [index]);
	}

	/// <summary>
	/// Logs the purchase at the single or ten gold price, then sends the hunt with the silver flag
	/// false. If gold is short, a dialog opens instead and its confirm button starts the add-gold
	/// flow.
	/// </summary>
	void DoHuntSoul(bool isMoneyEnough, int count)
	{
		if (isMoneyEnough) {
			isSilverHunt = false;
			huntCount = count;
			if(count == 1){
				TDGAItem.OnPurchase("GoldHuntSoul",1,myInitResp.money);
			}else{
				TDGAItem.OnPurchase("GoldHuntSoul",10,myInitResp.tenMoney);
			}
			SingletonBehaviour<HttpWrapper>.instance.DoHuntSoul (count, false, (HuntSoulResp resp) => {
				if(resp.type == 1) {
					OnRespSuccess(resp);
				}else{
					ShowHuntObj();
				}
			});
		} else {
			var loc = Localization.instance;
			ShowAlertView (loc.Get ("BuyTitle"), loc.Get ("buy_gold"), loc.Get ("cancel"), null, loc.Get ("sure"), () => {
				SingletonBehaviour<TopWindowContent>.instance.AddGold (gameObject);
			});
		}
	}

	/// <summary>
	/// Silver counterpart of DoHuntSoul: logs usage of the matching silver price under the key
	/// "Silver" and sends the hunt with the silver flag true.
	/// </summary>
	void DoSilverHuntSoul(bool isMoneyEnough, int count)
	{
		if (isMoneyEnough) {
			isSilverHunt = true;
			huntCount = count;
			StringBuilder sb = new StringBuilder();
			sb.Append("Silver");
			var used = count == 1 ? myInitResp.silverMoney : myInitResp.silverTenMoney;
			TDGAItem.OnUse(sb.ToString(),used);
			SingletonBehaviour<HttpWrapper>.instance.DoHuntSoul (count, true, (HuntSoulResp resp) => {
				if(resp.type == 1) {
					OnRespSuccess(resp);
				}else{
					ShowHuntObj();
				}
			});
		} else {
			var loc = Localization.instance;
			ShowAlertView (loc.Get ("BuyTitle"), loc.Get ("buy_silver"), loc.Get ("cancel"), null, loc.Get ("sure"), () => {
				SingletonBehaviour<TopWindowContent>.instance.AddSilver (gameObject);
			});
		}
	}

	void OnCloseBtnClick(GameObject sender)
	{
		ReturnBack (sender);
	}

	/// <summary>
	/// Returns from the results to the hunt panel and restarts the preview loop that OnRespSuccess
	/// stopped.
	/// </summary>
	void OnbackgroundClick(GameObject sender)
	{
		ShowHuntObj ();
		HideSuccess ();
	}

	void OnhuntsoulClick(GameObject sender)
	{
		// Affordability compares the player's gold with the single gold price from the init data.
		if (CheckFightSoulCount (1)) {
			var info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
			DoHuntSoul (info.gold >= myInitResp.money, 1);
		}
	}

	void OnsilverhuntsoulClick(GameObject sender)
	{
		if (CheckFightSoulCount (1)) {
			var info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
			DoSilverHuntSoul (info.silver >= myInitResp.silverMoney, 1);
		}
	}

	void OnhuntsoultenClick(GameObject sender)
	{
		if (CheckFightSoulCount (10)) {
			var info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
			DoHuntSoul (info.gold >= myInitResp.tenMoney, 10);
		}
	}

	void OnsilverhuntsoultenClick(GameObject sender)
	{
		if (CheckFightSoulCount (10)) {
			var info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
			DoSilverHuntSoul (info.silver >= myInitResp.silverTenMoney, 10);
		}
	}

	/// <summary>
	/// When the current count plus count exceeds 99, shows the localized full notice for 3 s,
	/// re-shows the hunt panel and returns false.
	/// </summary>
	bool CheckFightSoulCount(int count){
		if (SingletonBehaviour<HttpWrapper>.instance.FightSoulCount () + count > FightSoulMaxCount) {
			SingletonBehaviour<FloatView>.instance.Show (Localization.instance.Get("huntsoulfull"),true,3f);
			ShowHuntObj ();
			return false;
		} else {
			return true;
		}
	}

	void OnequipsoulClick(GameObject sender)
	{
		// The callback runs after the switch and calls ClickFightSoul on the newly active UI
		// manager.
		ChangeWindow (this.gameObject, "ui_win_wujiangdetail", null, true, () => {
			(SingletonBehaviour<UIController>.instance.uiManager as wujiangdetailUIManager).ClickFightSoul();
		});
	}

	/// <summary>
	/// Replays the last hunt through the normal click handlers, so the cap and affordability are
	/// checked again.
	/// </summary>
	void OnhuntagainClick(GameObject sender)
	{
		HideSuccess ();
		if (isSilverHunt) {
			if (huntCount == 1) {
				OnsilverhuntsoulClick (sender);
			} else {
				OnsilverhuntsoultenClick (sender);
			}
		} else {
			if (huntCount == 1) {
				OnhuntsoulClick (sender);
			} else {
				OnhuntsoultenClick (sender);
			}
		}
	}
}
