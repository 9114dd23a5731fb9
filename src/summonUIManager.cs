/*
 * Drives the WuJiang summon screen. It fetches the summonable list from the server and caches the
 * list prefab, the day or night scene and its lightmap. It then fills a selectable list whose
 * chosen entry shows stats, skills, soul progress and a 3D model seen through its own camera;
 * selection changes come from the list's detail callback or from left and right finger slides.
 * Summoning checks souls, asks the server, plays the model's kneel clip once and pops up a result
 * panel, and clicking the background reloads the list. Model loading, summoning and the add-souls
 * window all read the shared currentWuJiang.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class summonUIManager : UIManager {

	#region member var
	const string groupName = "summon";
	/// <summary>
	/// Animation slot ids used when binding and playing the model's idle and kneel clips.
	/// </summary>
	const int Playing = 1;
	const int Kneel = 2;
	
	public UILabel wuJiangName;
	public List<GameObject> stars;
	public UISprite talent;
	public UISprite pos;
	public UISprite country;
	
	public List<SummonSkillProp> skills;
	
	public UISlider slider;
	public UILabel soulCount;
	public UIButton summonBtn;
	
	public SummonWuJiangList wuJiangList;
	public FingerMove fingerMove;
	
	public GameObject goDetail;
	public GameObject goHint;
	
	public UISprite icon;
	public UISprite frame;
	public GameObject result;
	public GameObject goContinue;
	public GameObject goContinueHint;
	public UI3DFX uiFx;
	public GameObject stretch;
	public UI3DFX leftFX;
	public UI3DFX rightFX;
		
	GameObject currentObj;
	GameObject cfwCam;
	Camera main3DCamera;
		
	WuJiangBase currentWuJiang;
	
	List<WuJiangBase> wujiangs = new List<WuJiangBase>();
	/// <summary>
	/// Position of the shown entry in wujiangs; slides move it and DoShowUI restores the list
	/// selection from it.
	/// </summary>
	int checkIndex;
	
	#endregion

	#region 父类方法
	
	protected override void InitOther()
	{
		resetTopWindow = true;
				
		List<UILabel> uiLabels = GetComponent<UILabelContainer>().labels;
		List<UISprite> uiSprites = GetComponent<UISpriteContainer>().sprites;
		List<UISlider> uiSliders = GetComponent<UISliderContainer>().sliders;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		List<UI3DFX> uifxs = GetComponent<UI3DFxContainer>().ui3dFx;
		List<UIButton> uiBtns = GetComponent<UIButtonContainer>().buttons;	
		
		wuJiangName = uiLabels[0];
		// Five star objects; LoadWuJiangDetail turns on the first star-count of them, so a 3-star
		// entry lights indices 0 to 2.
		stars =new List<GameObject>(){pars[0],pars[1],pars[2],pars[3],pars[4]};
		talent = uiSprites[0];
		pos = uiSprites[1];
		country = uiSprites[2];
		skills = new List<SummonSkillProp>()
		{
			pars[5].AddComponent<SummonSkillProp>(),
			pars[6].AddComponent<SummonSkillProp>(),
			pars[7].AddComponent<SummonSkillProp>()};
		slider = uiSliders[0];
		soulCount = uiLabels[1];
		summonBtn = uiBtns[0];

		wuJiangList = pars[8].AddComponent<SummonWuJiangList>();
		fingerMove = pars[9].AddComponent<FingerMove>();
		goDetail = pars[10];
		goHint = pars[11];
		icon = uiSprites[3];
		frame = uiSprites[4];
		result = pars[12];
		goContinue = pars[13];
		goContinueHint = pars[14];
		uiFx = uifxs[0];
		stretch = pars[15];		
		leftFX = uifxs[1];
		rightFX = uifxs[2];
		// Sliding left moves to the next entry and sliding right to the previous one.
		wuJiangList.OnDetailClick = LoadWuJiangDetail;
		fingerMove.onSlideLeft = MoveNext;
		fingerMove.onSlideRight = MoveBefore;
	}
	
	string SceneName
    {
        get{
		   // Hours 7 through 18 pick the day scene; at 19:00 or before 07:00 the night scene is
		   // used. LightTime applies the same rule.
		   if (System.DateTime.Now.Hour >= 7 && System.DateTime.Now.Hour < 19)
			   return "cs_chat_day";
			return "cs_chat_night";
		}
    }

    LightmapTime LightTime
    {
        get
        {
			if (System.DateTime.Now.Hour >= 7 && System.DateTime.Now.Hour < 19)
				return LightmapTime.Day;
			return LightmapTime.Night;
		}
    }
    	
	void MoveBefore()
	{
		// Stops at the first entry instead of wrapping; MoveNext likewise stops at the last.
		if(checkIndex <= 0)
			return;
		checkIndex--;
		wuJiangList.CheckedValue = wujiangs[checkIndex];		
	}
	
	void MoveNext()
	{
		if(checkIndex >= wujiangs.Count - 1)
			return;
		checkIndex++;
		wuJiangList.CheckedValue = wujiangs[checkIndex];	
	}
	
	public override void doHide()
	{
		if(currentObj != null)
		{GameObject.Destroy(currentObj);
			currentObj = null;}
		// Hiding removes the model and disables the detail camera; doUnhide turns the camera back
		// on and reloads the model for currentWuJiang.
		cfwCam.SetActive(false);
		//Clear
		SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
	}
	
	public override void doUnhide()
	{
		cfwCam.SetActive(true);
		//for 3d
		SingletonBehaviour<UI3DHelper>.instance.ShowScene(SceneName, Vector3.zero, Vector3.zero, LightTime);
		DoShow3D();		
		if (currentWuJiang != null)
			LoadWuJiangDetail(currentWuJiang);
	}
	#endregion
	
	void LoadWuJiangDetail(WuJiangBase wuJ)
	{
		currentWuJiang = wuJ;
		BindWuJiang(wuJ);
		wuJiangName.text = ResTableFullNameWrapper.GetItem("actor", wuJ.name, "title");
		
		talent.spriteName = AssetHelper.TalentIcon(wuJ.name);
		// posType 0 selects the front sprite, and any other value selects the back one.
		pos.spriteName = wuJ.posType == 0 ? "ui_com_qian1" : "ui_com_hou1";
		
		int s = wuJ.star;
		for (int i = 0; i < stars.Count; i++)
		{
			if (i < s)
				stars[i].SetActive(true);
			else
				stars[i].SetActive(false);
		}
		
		int c = wuJ.county;
		// County values outside 0 to 3 leave the previous sprite in place.
		if (c == 0)
		{
			country.spriteName = "ui_com_wei1";
		}
		else if (c == 1)
		{
			country.spriteName = "ui_com_shu1";
		}
		else if (c == 2)
		{
			country.spriteName = "ui_com_wu1";
		}
		else if (c == 3)
		{
			country.spriteName = "ui_com_qun1";
		}
		
		//技能
		string wujName = wuJ.name.Substring(8);
		// Skill keys drop the first eight characters of the name and append 0, 1 and 2, one for
		// each skill widget.
		for (int i = 0; i < 3; i++)
		{
			skills[i].BindValue(wujName + i);
		}
		
		country.MakePixelPerfect();
		
		// Float division gives the fill ratio: for example, 15 of 30 souls sets 0.5. The summon
		// button turns on only when the count reaches the requirement.
		slider.value = wuJ.soulCount * 1.0f / wuJ.soulRescruit;
		soulCount.text = wuJ.soulCount + "/" + wuJ.soulRescruit;
		
		ButtonHelper.SetButtonActive(summonBtn, wuJ.soulCount >= wuJ.soulRescruit, true);
		
	}

	public void BindWuJiang(WuJiangBase wuJ)
	{
		// Reads currentWuJiang rather than wuJ, so callers must set currentWuJiang first, as
		// LoadWuJiangDetail does. Assets for the model and its idle and kneel clips are cached
		// under the summon group before the coroutine builds the model.
		if(currentObj)
		{
			LocalUtils.Utils.Free(currentObj);
			currentObj = null;
		}
		List<string> asset = new List<string>();
		ModelWrapper.PrepareResOfModel(currentWuJiang.name, asset, false);
		AniAsset(currentWuJiang.name,asset);
		
		SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () => {
			StartCoroutine(LoadWuJiang(new Vector3(-5f,0,-4f),new Vector3(0,85f,0),Vector3.one));
		}, asset.ToArray());
	}

	IEnumerator LoadWuJiang(Vector3 pos, Vector3 rotate, Vector3 scale)
    {
        // The model is first placed at x -100 while its animations bind, then moved to pos after
        // one frame.
        Vector3 tempPos = new Vector3(-100f, pos.y, pos.z);
        GameObject obj = ModelWrapper.CreateModel3D(currentWuJiang.name, Soldier.CampType.A);
        obj.name = currentWuJiang.name;
        PlaneShadow.Decorate(obj);

        InitObj(obj, tempPos, rotate, scale);
        string[] ani = LoadAni(currentWuJiang.name);
        AnimationBehaviour ab = ModelWrapper.BindAni(obj, Playing, ani[0], 0.1f);
        ModelWrapper.BindAni(obj, Kneel, ani[2], 0.1f);
        ab.PlayCycle(Playing);//待机之类的
        yield return null;

        obj.transform.localPosition = pos;
        SingletonBehaviour<UI3DHelper>.instance.LoadWuJiangFx(obj, currentWuJiang.name, currentWuJiang.star, groupName);
        // If another load finished in between, its model is freed so that only the newest one
        // stays in currentObj.
        if (currentObj && currentObj != obj)
            LocalUtils.Utils.Free(currentObj);
        currentObj = obj;
    }
	
	void InitObj(GameObject gameObj, Vector3 pos, Vector3 rotate, Vector3 scale)
	{
		gameObj.transform.parent = SingletonBehaviour<UI3DHelper>.instance.Root.transform;
		gameObj.transform.position = pos;
		gameObj.transform.localRotation = Quaternion.Euler(rotate);
		gameObj.transform.localScale = scale;
	
		LocalUtils.Utils.SetActive(gameObj, true);
	}
	
	string[] LoadAni(string characterName)
	{
		IResTable resTable = ResTableContainer.Get(ResTableContainer.mainAni);
		// Columns come back in the order asked: idle action, idle sound, kneel action, kneel
		// sound. Only the two action names are converted to full names.
		string[] strs = resTable.GetRow(characterName, new string[] { "playing", "playingsound", "kneel", "kneelsound" });

        strs[0] = ResTableFullNameWrapper.AjustActionFullName(strs[0]);
        strs[2] = ResTableFullNameWrapper.AjustActionFullName(strs[2]);
		return strs;
	}
	
	void LoadValue()
	{
		// An empty list shows the hint, clears the list and removes any model.
		if (wujiangs.Count == 0)
		{			
			goDetail.SetActive(false);
			goHint.SetActive(true);
			wuJiangList.UpdateList(wujiangs, 0);
			if(currentObj != null)
			{GameObject.Destroy(currentObj);
				currentObj = null;}
		}else
		{
			goDetail.SetActive(true);
			goHint.SetActive(false);
			// Looks up the first entry's own name, so checkIndex becomes 0 and FindIndex sets
			// currentWuJiang to that first entry.
			checkIndex = FindIndex(wujiangs[0].name);
			wuJiangList.UpdateList(wujiangs, checkIndex);
		}
	}
	
	protected override void DoInitShow(object[] pars, System.Action onFinished)
	{
		// Only after the server list and all cached assets arrive are the result overlays hidden,
		// the scene loaded, the list filled and onFinished called.
		SingletonBehaviour<HttpWrapper>.instance.InitSummon(resp => {
			wujiangs = resp;
			List<string> asset = new List<string>();
			AddAsset(asset, "ui_item_summonwujiang");
			string sceneName = ResTableFullNameWrapper.GetSceneFullName(SceneName);
			string lightmap = ResTableFullNameWrapper.GetLightmapFullName(sceneName, LightTime);
			AddAsset(asset, sceneName);
			AddAsset(asset, lightmap);	
			SingletonBehaviour<ObjectCache>.instance.CacheAssets(true, groupName, null, () => {
				result.SetActive(false);
				goContinue.SetActive(false);
				goContinueHint.SetActive(false);
				stretch.SetActive(false);
				SingletonBehaviour<UI3DHelper>.instance.Load3DSence(SceneName, LightTime);
				LoadValue();
				onFinished();
			}, asset.ToArray());
		});
	}

	public override void AfterReloadValue()
    {
        SingletonBehaviour<HttpWrapper>.instance.InitSummon(resp => {
			wujiangs = resp;
			LoadValue();
		});
    }

	void AniAsset(string characterName, List<string> assets)
	{
		string[] ani = LoadAni(characterName);
		AddAsset(ani[0], null, ani[1],assets);
        AddAsset(ani[2], null, ani[3],assets);
	}

	void AddAsset(string actionName, string fxName, string soundName, List<string> assets)
	{
		// An entry with no action name adds nothing, not even its sound.
		if (!string.IsNullOrEmpty(actionName))
		{
			AddAsset(assets, actionName);
			AddAsset(assets, fxName);
			AddAsset(assets, soundName);
		}
	}

	protected override void DoShow3D()
	{
		SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
		SingletonBehaviour<UI3DHelper>.instance.ShowScene(SceneName, Vector3.zero, Vector3.zero, LightTime);
	}

	protected override void DoShowUI()
	{
		base.DoShowUI();
		// The side effects play only when more than seven entries are listed.
		if (wujiangs.Count > 0)
		{
			wuJiangList.Reposition();
			wuJiangList.CheckedValue = wujiangs[checkIndex];
			if (wujiangs.Count > 7)
			{
				leftFX.Play();
				rightFX.Play();
			}
		}
	}
	
	int FindIndex(string wuJiangName)
	{
		for (int i = 0;i < wujiangs.Count;i++)
		{
			if (wujiangs[i].name.Equals(wuJiangName))
			{
				// A match also sets currentWuJiang; no match returns 0 and leaves currentWuJiang
				// unchanged.
				currentWuJiang = wujiangs[i];
				return i;
			}
		}
		return 0;
	}

	protected override void DeActive()
	{
		if(currentObj != null)
		{GameObject.Destroy(currentObj);
			currentObj = null;}
		SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName,false);
		// The camera is destroyed and nulled so that the next DoEnable builds a new one.
		Destroy(cfwCam);
		cfwCam = null;
		SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
	}
	

	
	protected override void DoEnable()
	{
		// Built only when absent. It clears only depth, so it draws on top of lower-depth cameras,
		// and it has depth 2 and a culling mask of the Default, Body and Weapon layers.
		if (cfwCam == null)
        {
            cfwCam = new GameObject("cfwWuJiangDetailCam");
            main3DCamera = cfwCam.AddComponent<Camera>();
            main3DCamera.clearFlags = CameraClearFlags.Depth;
            main3DCamera.depth = 2.0f;
			main3DCamera.cullingMask = 1 << LayerManager.Default | 1 << LayerManager.Body | 1 << LayerManager.Weapon;
            main3DCamera.fieldOfView = 28.0f;
            main3DCamera.nearClipPlane = 0.01f;
            main3DCamera.farClipPlane = 150;
            main3DCamera.transform.localPosition = new Vector3(1f, 1.3f, -3.5f);
            main3DCamera.transform.localRotation = Quaternion.Euler(3, -90, 0);
            main3DCamera.orthographic = false;
        }
		SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2f);
	}

	protected override void DoActive()
	{
		SingletonBehaviour<BattleCamera>.instance.D();
	}

	#region event

	void OnCloseBtnClick(GameObject sender)
	{
		ReturnBack(sender);
	}
		
	bool CheckSoul()
	{
		Localization lang = Localization.instance;
		if (currentWuJiang.soulCount < currentWuJiang.soulRescruit)
		{
			SingletonBehaviour<FloatView>.instance.Show(lang.Get("summonsoulnotenough"),true,3);//战魂不足
			return false;
		}
		return true;
	}

	void OnSummonBtnClick(GameObject sender)
	{			
		if(CheckSoul())
		{
			TDGAItem.OnUse(string.Format("Soul_{0}", currentWuJiang.name), currentWuJiang.soulRescruit);
			// After the server confirms, the kneel clip plays once, and its end callback returns
			// to the idle loop and starts ShowResult. A failed summon changes nothing on screen.
			SingletonBehaviour<HttpWrapper>.instance.SummonWuJiang(currentWuJiang.name,success => {
				if (success)
				{
					stretch.SetActive(true);
					AnimationBehaviour ab = currentObj.GetComponent<AnimationBehaviour>();
					ab.PlayOnce(Kneel, null, null, () => {
						ab.PlayCycle(Playing, false, true);
						StartCoroutine(ShowResult());
					}, true, 1f);				
				}
			});				
		}
	}
	
	IEnumerator ShowResult()
	{
		goContinue.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		result.SetActive(true);
		
		AtlasHelper.BindDropSprite(icon, currentWuJiang.name);
		frame.spriteName = StarHelper.StarFrame(currentWuJiang.star);
		Transform t = result.transform;
		float c = 0;
		// The panel pops in over 0.2 seconds, but the scale is c / 0.3, so it reaches about two
		// thirds before being set to full size.
		t.localScale = Vector3.one * 0.0001f;
		while (c < 0.2f)
		{
			c += Time.deltaTime;
			yield return null;
			t.localScale = Mathf.Clamp01(c/0.3f) * Vector3.one;
		}
		t.localScale = Vector3.one;
		
		if (!uiFx.IsPlaying)
			uiFx.Play();
		goContinueHint.SetActive(true);
		stretch.SetActive(false);
	}
	
	void OnBackgroundClick(GameObject sender)
	{
		result.SetActive(false);
		goContinue.SetActive(false);
		goContinueHint.SetActive(false);		
		// Reloads from HttpWrapper's list and, through LoadValue, resets the selection to the
		// first entry.
		wujiangs = SingletonBehaviour<HttpWrapper>.instance.GetSummonWuJiangs();
		LoadValue();
		if (wujiangs.Count > 0)
			wuJiangList.CheckedValue = wujiangs[checkIndex];
		if (wujiangs.Count < 7)
			leftFX.Stop();	
    }
	
	void OnAddClick(GameObject sender)
	{
		string j = currentWuJiang.name;
		
		
		System.Action onSummonSuccess = DoUpdateValue;
		
		// The drop guide window gets the soul item key, the required count, a callback that
		// refreshes the details, and the WuJiang name.
		ShowWindow(gameObject, "ui_win_dropguide", new object[] { "soul_" + j, currentWuJiang.soulRescruit, onSummonSuccess,j}, true);
	}
	
	void DoUpdateValue()
	{
		LoadWuJiangDetail(currentWuJiang);
	}
	
	#endregion
}
