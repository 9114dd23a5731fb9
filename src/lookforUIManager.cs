/*
 * Runs a summon screen that offers a gold draw and a silver draw, each shown either as free or
 * with a price and a countdown, and then reveals the draw results one item at a time. DoInitShow
 * fetches the init response over HTTP and caches the scene and effect assets under one group. It
 * then stores myInitResp and builds the buttons through DoRefreshUI; every price, free flag and
 * countdown reads from that response. A draw click checks the player's funds and calls DoLookFor
 * or DoSilverLookFor, whose response OnRespSuccess stores before showing item 0. Items named
 * "wujiang_" go through Load3D's timed effects and 3D model, other items through ShowSoul's card
 * reveal, and background clicks or reveal callbacks advance index until the list ends and the
 * screen resets.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class lookforUIManager : UIManager 
{
	/// <summary>
	/// Cache group key used by CacheAssets in DoInitShow and by ClearGroup in DeActive; both must
	/// use the same value or the cached assets are not released.
	/// </summary>
	private const string groupName = "lookforWuJiang";
	private const float EPS = 10f;

    public GameObject right;
	public GameObject continueObj;
	public GameObject hei;
	public TitleScript one;
	/// <summary>
	/// Slot i shows response item i; ShowSoul enables slots 0 through index, so a batch reveal
	/// builds up card by card.
	/// </summary>
	public List<TitleScript> ten;
	public TitleScript icon;
	public GameObject resultTitle;
	public UI3DFX uiFx;
	public GameObject goFreeTime;
	public UILabel freeTime;
	public GameObject free;
	public GameObject goMoney;
	public UILabel money;
	public UILabel tenmoney;
	public GameObject tendesp;
	public UISprite goldShadow;
    public GameObject goSilverFreeTime;
	public UILabel silverFreeTime;
	public GameObject silverFree;
    public UILabel silverFreeCount;
    public GameObject goSilverMoney;
	public UILabel silverMoney;
	public UILabel silverTenmoney;
	public GameObject silverTendesp;
	public UISprite silverShadow;
	public GameObject closeBtn;

	/// <summary>
	/// Draw response being stepped through; DoOnbackgroundClick sets it back to null after the last
	/// item, which ends the result sequence.
	/// </summary>
	private LookForResp resp;
	/// <summary>
	/// Replaced on each DoInitShow or AfterReloadValue, and must be set before DoRefreshUI runs
	/// because every display method reads it.
	/// </summary>
	private LookForInitResp myInitResp;

	/// <summary>
	/// Binds fields by fixed position in container components on the same object, so the order of
	/// entries in those containers must match these indices, e.g. list[4] to list[13] become the
	/// ten batch slots and list[14] the single icon.
	/// </summary>
	protected override void InitOther() {		
		resetTopWindow = true;
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
		List<GameObject> list = GetComponent<GameObjectContainer>().pars;
		List<UI3DFX> list2 = GetComponent<UI3DFxContainer>().ui3dFx;
		right = list[0];
		continueObj = list[1];
		hei = list[2];
		one = list[3].AddComponent<TitleScript>();
		ten = new List<TitleScript>
		{
			list[4].AddComponent<TitleScript>(),
			list[5].AddComponent<TitleScript>(),
			list[6].AddComponent<TitleScript>(),
			list[7].AddComponent<TitleScript>(),
			list[8].AddComponent<TitleScript>(),
			list[9].AddComponent<TitleScript>(),
			list[10].AddComponent<TitleScript>(),
			list[11].AddComponent<TitleScript>(),
			list[12].AddComponent<TitleScript>(),
			list[13].AddComponent<TitleScript>()
		};
		icon = list[14].AddComponent<TitleScript>();
		resultTitle = list[15];
		uiFx = list2[0];
		goFreeTime = list[16];
		freeTime = labels[0];
		free = list[17];
		goMoney = list[18];
		money = labels[1];
		tenmoney = labels[2];
		tendesp = list[19];
		goldShadow = sprites[0];
		goSilverFreeTime = list[20];
		silverFreeTime = labels[3];
		silverFree = list[21];
		silverFreeCount = labels[4];
	    goSilverMoney = list[22];
		silverMoney = labels[5];
		silverTenmoney = labels[6];
		silverTendesp = list[23];
		silverShadow = sprites[1];
		closeBtn = list[24];
	}

	protected override void DoActive() {
		SingletonBehaviour<BattleCamera>.instance.D();
	}

    private GameObject cfwCam;

    /// <summary>
    /// The camera is built once and kept until DeActive destroys it; it clears only depth and sits
    /// at depth 2, so it draws the Default, Body and Weapon layers over cameras with lower depth.
    /// </summary>
    protected override void DoEnable() {
        if (cfwCam == null)
        {
            cfwCam = new GameObject("cfwLookForCam");
            Camera camera = cfwCam.AddComponent<Camera>();
            camera.clearFlags = CameraClearFlags.Depth;
            camera.depth = 2;
            camera.cullingMask = 1 << LayerManager.Default | 1 << LayerManager.Body | 1 << LayerManager.Weapon;
            camera.fieldOfView = 30;
            camera.nearClipPlane = 0.01f;
            camera.farClipPlane = 300;
            camera.transform.localPosition = new Vector3(0.1f, 0.9f, 5.5f);
            camera.transform.localRotation = Quaternion.Euler(-2, -180, 0);
            camera.orthographic = false;
        }
        SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2f);
    }

    protected override void DeActive() {
        GameObject.Destroy(cfwCam);
        // Nulling the field makes the next DoEnable build a new camera.
        cfwCam = null;
        SingletonBehaviour<FXManager>.instance.StopFXsImmediately();
		if (SingletonBehaviour<UI3DHelper>.instance != null) {
			SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
		}
		LightmapWrapper.Clear();
		SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName, false);
		// Both coroutines are started by name, so they can only be stopped with the same string
		// names.
		StopCoroutine("ShowTime");
		StopCoroutine("ShowSilverTime");
	}

	private void LoadScene() {
		SingletonBehaviour<UI3DHelper>.instance.Load3DSence(SceneName, LightmapTime.Day);
	}

	private string SceneName {
		get {
			return "xrjm";
		}
	}

	/// <summary>
	/// Fills the list handed to CacheAssets: the scene, its day lightmap, and the two summon
	/// effects that Load3D plays.
	/// </summary>
	private void CheckAssets(List<string> assets) {
		string fullName = ResTableFullNameWrapper.GetSceneFullName(SceneName);
		string fullName2 = ResTableFullNameWrapper.GetLightmapFullName(fullName, LightmapTime.Day);
		AddAsset(assets, fullName);
		AddAsset(assets, fullName2);
		//添加资源
		AddAsset(assets, "fx_scene_zhaohuanzhen01");
		AddAsset(assets, "fx_scene_zhaohuanzhen01_1");
	}

	protected override void DoShowUI() {
        base.DoShowUI();
        // These flags are set by ShowFree, ShowNeedMoney and their silver versions, so a countdown
        // starts only for a currency that is not free.
        if (ShowFreeTime) {
            StartCoroutine("ShowTime");
        }
        if (ShowSilverFreeTime) {
            StartCoroutine("ShowSilverTime");
        }
    }

	protected override void DoShow3D() {
	    SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
        SingletonBehaviour<UI3DHelper>.instance.ShowScene(this.SceneName, Vector3.zero, Vector3.zero, LightmapTime.Day);
    }

	private void DoLoad(LookForInitResp initResp) {
		DoInit(initResp);
        LoadScene();
	}

	/// <summary>
	/// True only while no draw request is in flight and the draw panel is visible; the argument is
	/// not used.
	/// </summary>
	private bool ShowHint(GameObject obj){
		return (!inLookFor && right.activeSelf);
	}

	private bool ShowHintClose(GameObject obj){
		return (!inLookFor && closeBtn.activeSelf);
	}

	private void DoInit(LookForInitResp initResp) {
		DoRefreshUI();
	}

	/// <summary>
	/// Position in resp.wuJiangs of the item on screen; reset to 0 when a new response arrives or
	/// the sequence ends.
	/// </summary>
	private int index;
	private bool ShowFreeTime;
    private bool ShowSilverFreeTime;
	/// <summary>
	/// Resets the result layer first, then picks free or priced display per currency; silver counts
	/// as free only when the flag is set and silverFreeCount is above zero, so a free flag with
	/// zero draws left still shows the price.
	/// </summary>
	private void DoRefreshUI() {
		ShowCommon();
		if(myInitResp.isFree){
			ShowFree();
		}else{
			ShowNeedMoney();
		}
        if (myInitResp.isSilverFree && myInitResp.silverFreeCount > 0) {
            ShowSilverFree();
        } else {
            ShowSilverNeedMoney();
        }
	}

	private void ShowCommon(){
		right.SetActive(true);
		closeBtn.SetActive(true);
		continueObj.SetActive(false);
		one.gameObject.SetActive(false);
		resultTitle.SetActive(false);
		hei.SetActive(false);
		uiFx.Stop();
		for (int i = 0; i < ten.Count; i++) {
			ten[i].gameObject.SetActive(false);
		}
		tenmoney.text = myInitResp.tenMoney.ToString();
		silverTenmoney.text = myInitResp.silverTenMoney.ToString();
		icon.gameObject.SetActive(false);
		// 160 wide in the free state, 192 when the price is shown.
		goldShadow.width = (myInitResp.isFree)?160:192;
		silverShadow.width = (myInitResp.isSilverFree)?160:192;
		tendesp.SetActive(myInitResp.isFirstTen);
		silverTendesp.SetActive(myInitResp.isFirstSilverTen);
	}

	private void ShowFree(){
		free.SetActive(true);
		goFreeTime.SetActive(false);
		goMoney.SetActive(false);
		ShowFreeTime = false;
	}

    private void ShowSilverFree() {
        // Fills the localized format with the remaining and total free silver counts.
        silverFreeCount.text = string.Format(Localization.instance.Get("LookForFreeCount"), myInitResp.silverFreeCount, myInitResp.silverFreeTotalCount);
        silverFree.SetActive(true);
        goSilverFreeTime.SetActive(false);
        goSilverMoney.SetActive(false);
        ShowSilverFreeTime = false;
    }

	/// <summary>
	/// Converts nextFreeTime from milliseconds, with hours taken from TotalHours so they can pass
	/// 23: 90061000 ms gives 25, 1 and 1, padded to "25", "01", "01". A value of zero or less
	/// leaves the label unchanged.
	/// </summary>
	private void ShowTimeEx(){
		if(myInitResp.nextFreeTime <= 0) {
			return;
		}
		System.TimeSpan span = TimeSpan.FromMilliseconds(myInitResp.nextFreeTime);
		int nHour = Mathf.FloorToInt((float)span.TotalHours);
		int nMin = span.Minutes;
		int nSec = span.Seconds;
		freeTime.text = String.Format(Localization.instance.Get("NextLookForFreeTime"), CompleteZero(nHour), CompleteZero(nMin),CompleteZero(nSec));
	}

	/// <summary>
	/// Pads values below 10 with a leading zero: 7 gives "07", 12 gives "12".
	/// </summary>
	private string CompleteZero(int num){
		if(num < 10){
			return "0" + num;
		}
		return string.Empty + num;
	}

	/// <summary>
	/// Reads myInitResp.nextFreeTime again every second, so the loop ends when the component is
	/// disabled or the stored value is zero or less. The free state is shown only in the second
	/// case.
	/// </summary>
	IEnumerator ShowTime() {
		WaitForSeconds wait = new WaitForSeconds(1.0f);  
		while(this.enabled && myInitResp.nextFreeTime > 0){
			ShowTimeEx();
			yield return wait;
		}
		if(myInitResp.nextFreeTime <= 0)
			ShowFree();
	}

	/// <summary>
	/// Unlike ShowTime, the free state is shown on exit only if silver is flagged free with draws
	/// left; otherwise the priced display stays.
	/// </summary>
	IEnumerator ShowSilverTime() {
		WaitForSeconds wait = new WaitForSeconds(1.0f);  
		while(this.enabled && myInitResp.nextSilverFreeTime > 0){
			ShowSilverTimeEx();
			yield return wait;
		}
		if (myInitResp.isSilverFree && myInitResp.silverFreeCount > 0)
			ShowSilverFree();
	}

	private void ShowSilverTimeEx(){
		if(myInitResp.nextSilverFreeTime <= 0) {
			return;
		}
		System.TimeSpan span = TimeSpan.FromMilliseconds(myInitResp.nextSilverFreeTime);
		int nHour = Mathf.FloorToInt((float)span.TotalHours);
		int nMin = span.Minutes;
		int nSec = span.Seconds;
		silverFreeTime.text = String.Format(Localization.instance.Get("NextLookForFreeTime"), CompleteZero(nHour), CompleteZero(nMin),CompleteZero(nSec));
	}

	/// <summary>
	/// Sets ShowFreeTime so DoShowUI or OnRespSuccess will start the gold countdown.
	/// </summary>
	private void ShowNeedMoney(){
		free.SetActive(false);
		goFreeTime.SetActive(true);
		goMoney.SetActive(true);
		money.text = myInitResp.money.ToString();
        ShowTimeEx();
		ShowFreeTime = true;
	}

	private void ShowSilverNeedMoney(){
		silverFree.SetActive(false);
		goSilverFreeTime.SetActive(true);
		goSilverMoney.SetActive(true);
		silverMoney.text = myInitResp.silverMoney.ToString();
	    // With no free silver draws left, the countdown is hidden and never started, and only the
	    // price shows.
	    if (myInitResp.silverFreeCount > 0) {
            ShowSilverTimeEx();
            ShowSilverFreeTime = true;
	    } else {
	        goSilverFreeTime.SetActive(false);
	        ShowSilverFreeTime = false;
	    }
	}

	/// <summary>
	/// The order matters: assets are cached before the scene loads, myInitResp is assigned before
	/// DoLoad because DoRefreshUI reads it, and onFinished runs last. No error callback is passed
	/// to either request.
	/// </summary>
	protected override void DoInitShow(object[] pars, Action onFinished) {
		SingletonBehaviour<HttpWrapper>.instance.InitLookFor((resp) => {
			List<string> assets = new List<string>();
			CheckAssets(assets);
			ObjectCache oc = SingletonBehaviour<ObjectCache>.instance;
			oc.CacheAssets(true, groupName, null, () => {
				myInitResp = resp;
				DoLoad(resp);
				if(onFinished != null) {
					onFinished();
				}
			}, assets.ToArray());
		}, null);
	}

    /// <summary>
    /// Re-fetches the init data and refreshes the UI and scene, without caching assets again and
    /// without a finish callback.
    /// </summary>
    public override void AfterReloadValue() {
        SingletonBehaviour<HttpWrapper>.instance.InitLookFor((resp) => {
            myInitResp = resp;
            DoLoad(resp);
        }, null);
    }

	/// <summary>
	/// Moves to the next result item, or resets the screen after the last one. With auto true the
	/// backdrop, title, effect and ten cards stay visible, so non-model batch items add up on
	/// screen. Example: in a ten-item draw, moving from index 8 to 9 with a "wujiang_" item loads
	/// the model without the continue button and shows its card 2 seconds later.
	/// </summary>
	private void DoOnbackgroundClick(bool auto = false){
		right.SetActive(true);
		closeBtn.SetActive(true);
		stopMen = true;
		continueObj.SetActive(false);
		if(!auto){
			hei.SetActive(false);
			resultTitle.SetActive(false);
			uiFx.Stop();
			for (int i = 0; i < ten.Count; i++) {
				ten[i].gameObject.SetActive(false);
			}
		}
		one.gameObject.SetActive(false);
		icon.gameObject.SetActive(false);
		SingletonBehaviour<UI3DHelper>.instance.RecycleAll3DModel();
		// resp is null when no draw is active; index below Count-1 means items remain.
		if (resp != null && index<resp.wuJiangs.Count-1) {
			index++;
			var respWuJiang = resp.wuJiangs[index];
			if(respWuJiang.name.StartsWith("wujiang_")){
				if(index==9){
					Load3D(respWuJiang,false);
					StartCoroutine(Delay(2f,()=>{
						ShowSoul(respWuJiang);
					}));
				}else{
					Load3D(respWuJiang);
				}
			}else{
				ShowSoul(respWuJiang);
			}	
		} else {
			// Makes the next model reveal play the longer two-effect opening again.
			showfirstzhaohuanzhen = true;
			resp = null;
			index = 0;
			DoRefreshUI();
		}
	}

	IEnumerator Delay(float time,Action onFinished){
		yield return new WaitForSeconds(time);
		onFinished();
	}

	/// <summary>
	/// Grows the card from near-zero scale, snaps it to full size, pauses about 0.05 s between
	/// batch items that still have a successor, then calls onFinished.
	/// </summary>
	IEnumerator ShowSoulFX(TitleScript obj, Action onFinished) {
		Transform tr = obj.transform;
		float timer = 0.0f;
		tr.localScale = Vector3.one*0.0001f;
		while (timer < 0.2f) {
			timer += Time.deltaTime;
			yield return null;
			tr.localScale = Mathf.Clamp01(timer/0.3f)*Vector3.one;
		}
		tr.localScale = Vector3.one;
		{
			if(resp.wuJiangs.Count > 1 && index < resp.wuJiangs.Count - 1) {
				timer = 0.0f;
				while (timer < 0.05f) {
					timer += Time.deltaTime;
					yield return null;
				}
			}
			onFinished();
		}
	}

	/// <summary>
	/// A batch (more than one item) shows cards 0 through index and animates the newest one. Its
	/// callback then picks the next step: a following "wujiang_" item calls
	/// DoOnbackgroundClick(false), which clears the cards for the model, and any other item calls
	/// it with true, which keeps them. After the last card only the continue object appears. A
	/// single draw uses the one card instead.
	/// </summary>
	private void ShowSoul(LookForRespItem respWuJiang){
		hei.SetActive (true);
		if (resp.wuJiangs.Count > 1) {//批量
			resultTitle.transform.localPosition = new Vector3(0,356-126,0);
			resultTitle.SetActive (true);
			if(!uiFx.IsPlaying)	{
				uiFx.Play(null);
			}
			for (int i = 0; i <= index; ++i) {
				ten[i].gameObject.SetActive(true);
				ten[i].RespWuJiang = resp.wuJiangs[i];
			}
			StartCoroutine(ShowSoulFX(ten[index],()=>{
				if(index < resp.wuJiangs.Count - 1){
					var nextRespWuJiang = resp.wuJiangs[index+1];
					if(nextRespWuJiang.name.StartsWith("wujiang_")){//自动点击背景
						DoOnbackgroundClick(false);
					} else {//自动出显将魂
						DoOnbackgroundClick(true);
					}
					return;
				}
				continueObj.SetActive(true);
			}));
		} else {
			resultTitle.transform.localPosition = new Vector3(0,280-130,0);
			resultTitle.SetActive (true);
			uiFx.Play(null);
			one.gameObject.SetActive (true);
			one.RespWuJiang = respWuJiang;
			StartCoroutine(ShowSoulFX(one,()=>{
				continueObj.SetActive(true);
			}));
		}
		right.gameObject.SetActive (false);
		closeBtn.SetActive (false);
	}

	private bool stopMen = false;
	private bool stopMen2 = false;
	private bool inLookFor = false;

	/// <summary>
	/// Timeline for a model reveal: with the first effect, 2.5 s, then stopMen is raised, then 0.5
	/// s to the model load and 0.8 s to stopMen2, 3.8 s in all; without it, 0.5 s plus 0.8 s.
	/// </summary>
	IEnumerator ShowFXTime(LookForRespItem respWuJiang){
		float time = 2.0f;
		if(showfirstzhaohuanzhen) {
			time = 2.5f;
			while (time>0) {
				yield return null;
				time -= Time.deltaTime;
			}
			stopMen = true;
		}
		time = 0.5f;
		while (time>0) {
			yield return null;
			time -= Time.deltaTime;
		}
		// The model loads at the origin turned -12 degrees on Y; its effects are attached in the
		// load callback, once the object exists.
		SingletonBehaviour<UI3DHelper>.instance.Load3DAniModel(respWuJiang.name, respWuJiang.weaponHandType,respWuJiang.weaponModelName,respWuJiang.assistWeapon, "stand", Vector3.zero, new Vector3(0,-12,0), Vector3.one,(obj)=>{
			SingletonBehaviour<UI3DHelper>.instance.LoadWuJiangFx(obj,respWuJiang.name, respWuJiang.star, string.Empty);
		}, false);
		time = 0.8f;
		while (time>0) {
			yield return null;
			time -= Time.deltaTime;
		}
		stopMen2 = true;
	}

	/// <summary>
	/// Both stop flags are cleared before ShowFXTime starts, so the predicates given to PlayFX
	/// begin false and turn true only on that coroutine's timeline. The second effect is started
	/// from the first PlayFX's completion callback, and OnZhaohuanFinished from the second's.
	/// </summary>
	private void Load3D(LookForRespItem respWuJiang, bool showContinue = true){
		right.gameObject.SetActive (false);
		closeBtn.SetActive (false);
		stopMen = false;
		stopMen2 = false;
		StartCoroutine(ShowFXTime(respWuJiang));
        if (showfirstzhaohuanzhen)
        {
            GameObject fx = SingletonBehaviour<FXManager>.instance.PlayFX("fx_scene_zhaohuanzhen01_1", Vector3.zero, () =>
            {
                return stopMen;
            }, () =>
            {
                GameObject fx2 = SingletonBehaviour<FXManager>.instance.PlayFX("fx_scene_zhaohuanzhen01", Vector3.zero, () =>
                {
                    return stopMen2;
                }, () =>
                {
                    OnZhaohuanFinished(respWuJiang, showContinue);
                    showfirstzhaohuanzhen = false;
                });
            });
        } else { 
            GameObject fx = SingletonBehaviour<FXManager>.instance.PlayFX("fx_scene_zhaohuanzhen01", Vector3.zero, () =>
            {
                return stopMen2;
            }, () =>
            {
                OnZhaohuanFinished(respWuJiang, showContinue);
            });
        }
    }

    /// <summary>
    /// Set true by every draw click except the gold ten-draw and after the last result; cleared
    /// when the two-effect chain completes.
    /// </summary>
    private bool showfirstzhaohuanzhen = true;

	/// <summary>
	/// With showContinue false (the index-9 batch path) the backdrop, icon and continue object are
	/// hidden, because ShowSoul takes over after the delay.
	/// </summary>
	private void OnZhaohuanFinished(LookForRespItem respWuJiang, bool showContinue = true){
		hei.SetActive (showContinue);
		icon.gameObject.SetActive (showContinue);
		icon.RespWuJiang = respWuJiang;
		continueObj.SetActive (showContinue);
	}

	/// <summary>
	/// Restarts countdowns for currencies that are not free, since the draw handlers stop them. For
	/// soul items with count 7 or more it drops the 5-character "soul_" prefix before DropTitle,
	/// e.g. "soul_abc" gives DropTitle("abc"), and shows the joined titles. It then reveals item 0
	/// and clears inLookFor.
	/// </summary>
	private void OnRespSuccess(LookForResp resp) {
		SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
		this.resp = resp;
		index = 0;
		if (!myInitResp.isFree) {
			Coroutine coroutine = StartCoroutine("ShowTime");
		}
		if (!myInitResp.isSilverFree) {
			Coroutine coroutine = StartCoroutine("ShowSilverTime");
		}
		List<LookForRespItem> soulResp = resp.wuJiangs.FindAll(w => {
			return w.name.StartsWith("soul_") && w.count >= 7;
		});
		if(soulResp.Count > 0) {
			List<string> titleResp = soulResp.ConvertAll<string>(w => {
				return DropHelper.DropTitle(w.name.Substring(5));
			});
			var title = string.Join(",",titleResp.ToArray());
			SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("lookforexistwujiang"),title), true, 3f);
		}
		var respWuJiang = resp.wuJiangs[index];
		if(respWuJiang.name.StartsWith("wujiang_")){
			Load3D(respWuJiang);
		}else{
			ShowSoul(respWuJiang);
		}	
		inLookFor = false;
	}

	/// <summary>
	/// Without enough funds the player is only offered gold. Purchase events are recorded only for
	/// a paid single draw or a ten-draw; false selects the gold draw in the request.
	/// </summary>
	private void DoLookFor(bool isEnable, int count) {
		if(isEnable) {
			StopCoroutine("ShowTime");
			inLookFor = true;
			if (count == 1 && !myInitResp.isFree) {
				TDGAItem.OnPurchase("GoldLookFor", 1, myInitResp.money);
			} else if(count == 10) {
				TDGAItem.OnPurchase("GoldLookFor", 10, myInitResp.tenMoney);
			}
			SingletonBehaviour<HttpWrapper>.instance.DoLookFor(count, false, (resp) => {
				OnRespSuccess(resp);
			}, null);
		} else {
			Localization localization = Localization.instance;
			ShowAlertView(localization.Get("BuyTitle"), localization.Get("buy_gold"), localization.Get("cancel"), null, localization.Get("sure"), () => {
				SingletonBehaviour<TopWindowContent>.instance.AddGold(gameObject);
			}, false);
		}
	}

	/// <summary>
	/// Unlike the gold path, the buy prompt appears only when the player's silver is below the
	/// price for this draw count.
	/// </summary>
	private void DoSilverLookFor(bool isEnable, int count){
		if(isEnable) {
			StopCoroutine("ShowSilverTime");
			inLookFor = true;
			if (count == 1 && !myInitResp.isSilverFree) {
				TDGAItem.OnUse("Silver", myInitResp.silverMoney);
			} else if (count == 10) {
				TDGAItem.OnUse("Silver", myInitResp.silverTenMoney);
			}
			SingletonBehaviour<HttpWrapper>.instance.DoLookFor(count, true, (resp) => {
				OnRespSuccess(resp);
			}, null);
		} else {
			PlayerInfo info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
			// && binds tighter than ||, so this reads as a single draw short of its price or a
			// ten-draw short of its price.
			if (count == 1 && info.silver < myInitResp.silverMoney || count == 10 && info.silver < myInitResp.silverTenMoney) {
				Localization localization = Localization.instance;
				ShowAlertView(localization.Get("BuyTitle"), localization.Get("buy_silver"), localization.Get("cancel"), null, localization.Get("sure"), () => {
					SingletonBehaviour<TopWindowContent>.instance.AddSilver(gameObject);
				}, false);
			}
		}
	}

	private void OnCloseBtnClick(GameObject sender) {
		ReturnBack(sender, null);
	}

	private void OnbackgroundClick(GameObject sender){
		DoOnbackgroundClick();
	}

	private void OnlookforClick(GameObject sender) {
		showfirstzhaohuanzhen = true;
        PlayerInfo info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
		// A free gold single draw is allowed whatever the player's gold.
		bool isEnable = myInitResp.isFree?true:info.gold >= myInitResp.money;
		DoLookFor(isEnable, 1);
	}

	private void OnsilverlookforClick(GameObject sender){
        showfirstzhaohuanzhen = true;
		PlayerInfo info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
		// Free only when flagged free with draws left; otherwise it needs silver at or above the
		// single price.
		bool isEnable = myInitResp.isSilverFree && myInitResp.silverFreeCount > 0?true:info.silver >= myInitResp.silverMoney;
		DoSilverLookFor(isEnable, 1);
	}

	/// <summary>
	/// The ten-draw is never free and, unlike the other clicks, does not reset
	/// showfirstzhaohuanzhen.
	/// </summary>
	private void OnlookfortenClick(GameObject sender){
		PlayerInfo info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
		bool isEnable = info.gold >= myInitResp.tenMoney;
		DoLookFor(isEnable, 10);
	}

	private void OnsilverlookfortenClick(GameObject sender){
        showfirstzhaohuanzhen = true;
		PlayerInfo info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
		bool isEnable = info.silver >= myInitResp.silverTenMoney;
		DoSilverLookFor(isEnable, 10);
	}
}
