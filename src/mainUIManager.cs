/*
 * Drives the main screen: it binds the widgets, loads the main-screen data from the server, shows
 * player stats and level-gated buttons, and stages the formation's 3D models so they can be
 * clicked and can speak. DoInitShow requests the data and stores it in resp, and DoInit then fills
 * the labels and hints. DoInit may run a first dialog before doInit, which either opens the sign
 * window or calls doChangeWindow. DoShow3D waits a frame, drops pooled models that are not in the
 * formation and places the rest. DoEnable builds the camera and picker and starts the polling
 * coroutines. DeActive destroys them and parks the models in the static pool wuJiangObjs, which
 * outlives instances so later visits can reuse models.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class mainUIManager : BaseUIManager
{
	private const string groupName = "Main";

	/// <summary>
	/// Animation slot numbers: LoadWuJiang binds the stand clip to slot 1 and the visit clip to
	/// slot 2, and the code passes the literals 1 and 2 rather than these names.
	/// </summary>
	private const int Stand = 1;

	private const int Visit = 2;

	/// <summary>
	/// Equals the 10-second gap that RandomSay waits between lines, which is written there as a
	/// literal.
	/// </summary>
	private const float SayDeltaTime = 10f;

	private const float EPS = 5f;

	private const string FirstMainDialogKey = "FirstMainDialog";

	public UILabel level;

	public UISlider exp;

	public UILabel nickName;

	public UISprite vipSprite;

	public UISprite vipLevel;

	public UILabel silver;

	public UILabel gold;

	public UILabel power;

	public UILabel maxPower;

	public UISprite silverBack;

	public UISprite goldBack;

	public UISprite powerBack;

	public UISprite leftBack;

	public UI3DFX chongzhiBackFx;

	public UI3DFX chongzhiFrontFx;

	public UI3DFX chuzhengFX;

	public UI3DFX mowangFX;

	public ButtonList bottomRightList;

	public ButtonList topLeftList;

	public GameObject mailHint;

	public GameObject taskHint;

	public GameObject dailyRewardHint;

	public GameObject freePowerHint;

	public GameObject jiangLiHint;

	public GameObject addBtn;

	public GameObject mowangBtn;

	public GameObject nextUnlock;

	public UISprite nextUnlockIcon;

	public UILabel nextUnlockLabel;

	public UISprite head;

	public UI3DFX diaochanFx;

	/// <summary>
	/// Models placed during the current visit, keyed by model name. DoLoadWuJiangs clears it and
	/// LoadWuJiang fills it, and its keys are the speakers RandomSay picks from. Dictionary.Add
	/// throws on a duplicate key, so a name must not be placed twice before the next clear.
	/// </summary>
	private Dictionary<string, GameObject> showWuJiangs = new Dictionary<string, GameObject>();

	/// <summary>
	/// Static pool of hidden, detached models that survives instances. Recycle fills it, and
	/// LoadWuJiang takes a model out when it reuses it. ClearUnbattledWuJiang and refreshWuJiang
	/// destroy models in it.
	/// </summary>
	private static List<GameObject> wuJiangObjs = new List<GameObject>();

	/// <summary>
	/// Static, so the sign window opens at most once per process: doInit clears it after showing
	/// the window, and doChangeWindow reads it.
	/// </summary>
	public static bool ShowContinueRewardFlag = true;

	public static bool ShowSysNotice = true;

	/// <summary>
	/// Static, so SysNoticeView.StartMove runs only on the first DoEnable in the process.
	/// </summary>
	private static bool MoveSysNotice = true;

	/// <summary>
	/// Last successful main response, null until the first LoadMain succeeds. The failure callbacks
	/// rerun DoInit only when an earlier response exists.
	/// </summary>
	private MainPBResponse resp;

	/// <summary>
	/// True while a model is playing its visit animation. It blocks clicks and repeat plays on that
	/// model, and the completion callback in PlayAni resets it.
	/// </summary>
	private Dictionary<GameObject, bool> aniMap = new Dictionary<GameObject, bool>();

	private Camera main3DCamera;

	private GameObject cfwCam;

	private ObjectPicker objPicker;

	private float lastSayTime;

	/// <summary>
	/// False from DoInitShow until doInit finishes, so clicks on models are ignored during setup
	/// and during the first dialog.
	/// </summary>
	private bool canSelectWuJiang;

	/// <summary>
	/// Set by DoInitShow and cleared by DoInit; while it is set, DoAfterChangeWindow does nothing.
	/// </summary>
	private bool isIniting;

	/// <summary>
	/// DoUnlock sets all three flags to false and each button list's completion callback sets its
	/// own flag back to true, so ShowHint is true only after all three lists have finished.
	/// </summary>
	private bool bottomEnable;

	private bool leftEnable;

	private bool rightEnable;

	/// <summary>
	/// Binds every widget by index into the container lists on this object, so the order of each
	/// container's list must match these indexes: for example labels[0] is the level and labels[1]
	/// the nickname. Reordering a list in the prefab rebinds the fields without any error. The base
	/// class fields come from the same lists.
	/// </summary>
	protected override void InitOther()
	{
		base.hideTopWindow = true;
		List<UILabel> labels = base.GetComponent<UILabelContainer>().labels;
		List<UISprite> sprites = base.GetComponent<UISpriteContainer>().sprites;
		List<UI3DFX> ui3dFx = base.GetComponent<UI3DFxContainer>().ui3dFx;
		List<GameObject> pars = base.GetComponent<GameObjectContainer>().pars;
		List<UISlider> sliders = GetComponent<UISliderContainer>().sliders;
		List<ButtonList> buttonLists = GetComponent<ButtonListContainer>().buttonLists;
		base.bottomList = buttonLists[0];
		base.zhaoXiangHint = pars[0];
		base.pvpHint = pars[1];
		base.freeLookForHint = pars[2];
		base.huoDongHint = pars[3];
		level = labels[0];
		exp = sliders[0];
		nickName = labels[1];
		vipSprite = sprites[0];
		vipLevel = sprites[1];
		silver = labels[2];
		gold = labels[3];
		power = labels[4];
		maxPower = labels[5];
		silverBack = sprites[2];
		goldBack = sprites[3];
		powerBack = sprites[4];
		leftBack = sprites[5];
		chongzhiBackFx = ui3dFx[0];
		chongzhiFrontFx = ui3dFx[1];
		chuzhengFX = ui3dFx[2];
		mowangFX = ui3dFx[3];
		bottomRightList = buttonLists[1];
		topLeftList = buttonLists[2];
		mailHint = pars[4];
		taskHint = pars[5];
		dailyRewardHint = pars[6];
		freePowerHint = pars[7];
		jiangLiHint = pars[8];
		addBtn = pars[9];
		mowangBtn = pars[10];
		nextUnlock = pars[11];
		nextUnlockIcon = sprites[6];
		nextUnlockLabel = labels[6];
		head = sprites[7];
		diaochanFx = ui3dFx[4];
	}

	private bool inShowWindow
	{
		get
		{
			return SingletonBehaviour<UIController>.instance.IsShowingWindow;
		}
	}

	/// <summary>
	/// Destroys each pooled model with this name so that the next load builds a fresh one. The loop
	/// runs backward so that RemoveAt does not shift entries that are still to be checked.
	/// </summary>
	public static void refreshWuJiang(string name)
	{
		for (int i = wuJiangObjs.Count - 1; i >= 0; i--)
		{
			if (wuJiangObjs[i].name.Equals(name))
			{
				UnityEngine.Object.Destroy(wuJiangObjs[i]);
				wuJiangObjs.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Gives the three currency backgrounds the same width: the scaled screen width divided by 6.2,
	/// rounded up. For a width of 1280 at scale 1, 1280/6.2 = 206.45, which becomes 207.
	/// </summary>
	private void initTopWindowBack()
	{
		float num = Screen.width / SingletonBehaviour<ScaleManager>.instance.Scale;
		powerBack.width = (goldBack.width = (silverBack.width = Mathf.CeilToInt(num / 6.2f)));
	}

	/// <summary>
	/// Does nothing before the first response arrives. Otherwise it destroys each pooled model
	/// whose name is not battled in the current formation, and unregisters it from the picker
	/// first. The loop runs backward because of RemoveAt.
	/// </summary>
	private void ClearUnbattledWuJiang()
	{
		if (resp != null)
		{
			for (int num = wuJiangObjs.Count - 1; num >= 0; num--)
			{
				if (!resp.formation.IsBattled(wuJiangObjs[num].name))
				{
					objPicker.Remove(wuJiangObjs[num]);
					UnityEngine.Object.Destroy(wuJiangObjs[num]);
					wuJiangObjs.RemoveAt(num);
				}
			}
		}
	}

	/// <summary>
	/// The model is reparented under the UI3DHelper root, then given a world position and a local
	/// rotation and scale, and finally activated.
	/// </summary>
	private void InitObj(GameObject obj, Vector3 pos, Vector3 rotate, Vector3 scale)
	{
		obj.transform.parent = SingletonBehaviour<UI3DHelper>.instance.Root.transform;
		obj.transform.position = pos;
		obj.transform.localRotation = Quaternion.Euler(rotate);
		obj.transform.localScale = scale;
		LocalUtils.Utils.SetActive(obj, true);
	}

	/// <summary>
	/// Returns the newest pooled model with this name and leaves it in the pool; LoadWuJiang
	/// removes it when it reuses it.
	/// </summary>
	private GameObject FindWuJiangObjFromCache(string name)
	{
		for (int num = wuJiangObjs.Count - 1; num >= 0; num--)
		{
			if (wuJiangObjs[num].name.Equals(name))
			{
				GameObject result = wuJiangObjs[num];
				return result;
			}
		}
		return null;
	}

	/// <summary>
	/// Looks up the model's title in the actor table and lets MainDialogManager pick a line for
	/// that title.
	/// </summary>
	private void Say(string wuJiangName)
	{
		IResTable iResTable = ResTableContainer.Get("actor");
		string text = iResTable.Get(wuJiangName, "title");
		string content = SingletonScriptable<MainDialogManager>.instance.CheckSayContent(text);
		Say(wuJiangName, text, content);
	}

	/// <summary>
	/// Only models placed in this visit can speak. Earlier text on the model is cleared first so
	/// that speech bubbles do not pile up.
	/// </summary>
	private void Say(string wuJiangName, string showName, string content)
	{
		if (showWuJiangs.ContainsKey(wuJiangName))
		{
			GameObject gameObject = showWuJiangs[wuJiangName];
			SingletonBehaviour<HUDTextManager>.instance.ClearText(gameObject);
			SingletonBehaviour<HUDTextManager>.instance.AddText(gameObject, new object[2] { showName, content }, typeof(SayDialoghudText));
		}
	}

	private void SayHello(string wuJiangName)
	{
		IResTable iResTable = ResTableContainer.Get("actor");
		string text = iResTable.Get(wuJiangName, "title");
		Say(wuJiangName, text, Localization.instance.Get("SayHello"));
	}

	/// <summary>
	/// isLeft chooses between the left and right bubble prefabs. The greeting text needs both
	/// sayHello and ShowHelloDialog, while the visit animation needs only sayHello. DoLoadWuJiangs
	/// passes ShowHelloDialog true only for the first model, so all models wave but only one
	/// speaks.
	/// </summary>
	private void ShowWuJiangName(GameObject wuJiang, string name, bool isLeft, bool sayHello, float height, bool ShowHelloDialog)
	{
		if (isLeft)
		{
			SingletonBehaviour<HUDTextManager>.instance.CreateHudText(main3DCamera, wuJiang, "ui_item_maindialogleft", height, 0f);
		}
		else
		{
			SingletonBehaviour<HUDTextManager>.instance.CreateHudText(main3DCamera, wuJiang, "ui_item_maindialogright", height, 0f);
		}
		if (sayHello && ShowHelloDialog)
		{
			SayHello(name);
		}
		if (sayHello)
		{
			PlayAni(wuJiang, 2);
		}
	}

	/// <summary>
	/// A request for slot 1 is ignored, and so is a request for a model already marked busy.
	/// Otherwise the model is marked busy and plays the clip. When the clip ends, the callback
	/// clears the mark and switches back to slot 1.
	/// </summary>
	private void PlayAni(GameObject obj, int aniIndex)
	{
		if (aniIndex == 1 || (aniMap.ContainsKey(obj) && aniMap[obj]))
		{
			return;
		}
		if (aniMap.ContainsKey(obj))
		{
			aniMap[obj] = true;
		}
		else
		{
			aniMap.Add(obj, true);
		}
		AnimationBehaviour ab = obj.GetComponent<AnimationBehaviour>();
		ab.A(aniIndex, null, null, delegate
		{
			aniMap[obj] = false;
			ab.A(1, false, true);
		}, true, 1f);
	}

	/// <summary>
	/// Picker callback for a click on a model. The click is ignored while the model is animating,
	/// when another manager is current, while selection is off, or while a guide hint, dialog or
	/// loading screen is showing. Otherwise the model plays its visit clip and the detail window is
	/// scheduled.
	/// </summary>
	private void Listen(GameObject obj)
	{
		if ((aniMap.ContainsKey(obj) && aniMap[obj]) || SingletonBehaviour<UIController>.instance.uiManager != this || !canSelectWuJiang || (SingletonBehaviour<NewGuideController>.instance != null && SingletonBehaviour<NewGuideController>.instance.IsHinting) || SingletonBehaviour<UIDialog>.instance.isDialoging || SingletonBehaviour<Loading>.instance.isLoading())
		{
			return;
		}
		PlayAni(obj, 2);
		string name = obj.name;
		StartCoroutine(ShowWuJiangDetail(name));
	}

	/// <summary>
	/// Waits up to one second of real time. As soon as this manager is disabled, no longer current,
	/// or covered by a window, the loop breaks, and the same check below then skips the transition.
	/// The detail window therefore opens only if the screen stays untouched for the whole second.
	/// </summary>
	private IEnumerator ShowWuJiangDetail(string name)
	{
		float startTime = UnityEngine.Time.realtimeSinceStartup;
		while (UnityEngine.Time.realtimeSinceStartup - startTime < 1f)
		{
			if (base.enabled && SingletonBehaviour<UIController>.instance.uiManager == this && !inShowWindow)
			{
				yield return null;
				continue;
			}
			break;
		}
		if (base.enabled && SingletonBehaviour<UIController>.instance.uiManager == this && !inShowWindow)
		{
			TransTo(base.gameObject, "ui_win_wujiangdetail", new object[2] { name, null }, true, null);
		}
	}

	/// <summary>
	/// Puts a trigger box on the root bone of the first skinned mesh, sized from the mesh's local
	/// bounds, so that the picker can hit the model. An existing box is reused and resized. Only
	/// its size is set, not its center.
	/// </summary>
	private void AddCollider(GameObject obj)
	{
		SkinnedMeshRenderer componentInChildren = obj.GetComponentInChildren<SkinnedMeshRenderer>();
		Transform rootBone = componentInChildren.rootBone;
		BoxCollider boxCollider = rootBone.gameObject.GetComponent<BoxCollider>();
		if (boxCollider == null)
		{
			boxCollider = rootBone.gameObject.AddComponent<BoxCollider>();
		}
		boxCollider.isTrigger = true;
		Bounds localBounds = componentInChildren.localBounds;
		boxCollider.size = localBounds.size;
	}

	/// <summary>
	/// Returns four columns in the order stand, stand sound, visit, visit sound. Only the two
	/// action names, at indexes 0 and 2, are turned into full names; AniAsset pairs index 0 with 1
	/// and index 2 with 3.
	/// </summary>
	private string[] LoadAni(string characterName)
	{
		IResTable iResTable = ResTableContainer.Get("mainAni");
		string[] row = iResTable.GetRow(characterName, "stand", "standsound", "visit", "visitsound");
		row[0] = ResTableFullNameWrapper.AjustActionFullName(row[0]);
		row[2] = ResTableFullNameWrapper.AjustActionFullName(row[2]);
		return row;
	}

	/// <summary>
	/// Reuses a pooled model when one has this name and otherwise builds one with weapons, shadow,
	/// animations and effects. In both branches the model starts at x = -100 while its stand clip
	/// begins, and one frame later it moves to its slot. Only then is it registered in showWuJiangs
	/// and given its name bubble.
	/// </summary>
	private IEnumerator LoadWuJiang(string wuj, Vector3 pos, Vector3 rotate, Vector3 scale, bool isLeft, bool sayHello, bool ShowHelloDialog)
	{
		WuJiangBase ss = SingletonBehaviour<HttpWrapper>.instance.GetWuJiang(wuj);
		GameObject obj = FindWuJiangObjFromCache(ss.name);
		Vector3 pos2 = new Vector3(-100f, pos.y, pos.z);
		if (obj != null)
		{
			// Once out of the pool, the model is no longer reached by refreshWuJiang or
			// ClearUnbattledWuJiang while it is shown; Recycle puts it back.
			bool rm = wuJiangObjs.Remove(obj);
			InitObj(obj, pos2, rotate, scale);
			AddCollider(obj);
			objPicker.Listen(obj, Listen);
			AnimationBehaviour ab = obj.GetComponent<AnimationBehaviour>();
			ab.A(1, true);
			yield return null;
			obj.transform.localPosition = pos;
			showWuJiangs.Add(ss.name, obj);
			ShowWuJiangName(obj, ss.name, isLeft, sayHello, ss.height, ShowHelloDialog);
		}
		else
		{
			GameObject newObj = ModelWrapper.CreateModel3D(ss.name, Soldier.CampType.A);
			newObj.name = ss.name;
			// The main weapon gets true as its last argument unless weaponHandType is 1. Only hand
			// type 2 also equips the assist weapon, which gets false.
			WeaponBinder wb = ModelWrapper.EquipWeapon(newObj, ss.weapon, ss.weaponHandType != 1);
			SingletonBehaviour<UI3DHelper>.instance.LoadWeaponFx(wb.gameObject, ss.weapon, "Main", true);
			if (ss.weaponHandType == 2)
			{
				wb = ModelWrapper.EquipWeapon(newObj, ss.assistWeapon, false);
				SingletonBehaviour<UI3DHelper>.instance.LoadWeaponFx(wb.gameObject, ss.assistWeapon, "Main", true);
			}
			PlaneShadow decorator = PlaneShadow.Decorate(newObj);
			InitObj(newObj, pos2, rotate, scale);
			string[] aniInfo = LoadAni(ss.name);
			// Slot 1 takes the stand clip from row[0] and slot 2 the visit clip from row[2], which
			// matches the indexes PlayAni uses.
			AnimationBehaviour standAni = ModelWrapper.BindAni(newObj, 1, aniInfo[0], 0.1f);
			AnimationBehaviour visitAni = ModelWrapper.BindAni(newObj, 2, aniInfo[2], 0.1f);
			standAni.A(1, true);
			yield return null;
			newObj.transform.localPosition = pos;
			AddCollider(newObj);
			objPicker.Listen(newObj, Listen);
			showWuJiangs.Add(ss.name, newObj);
			ShowWuJiangName(newObj, ss.name, isLeft, sayHello, ss.height, ShowHelloDialog);
			// Effects are loaded only for newly built models; the reuse branch does not call
			// LoadWuJiangFx.
			SingletonBehaviour<UI3DHelper>.instance.LoadWuJiangFx(newObj, ss.name, ss.star, "Main");
		}
	}

	/// <summary>
	/// Handler for message 134. DoActive subscribes it and DeActive unsubscribes it, so it
	/// refreshes the header with the animated counts while the manager is active.
	/// </summary>
	private void PlayerInfoChanged(object obj)
	{
		UpdatePlayerInfo(SingletonBehaviour<HttpWrapper>.instance.PlayerInfo);
	}

	protected override void DoActive()
	{
		SingletonBehaviour<BattleCamera>.instance.SwitchTo2DCamera();
		MsgCenterT<int>.instance.Subscribe(134, PlayerInfoChanged);
	}

	/// <summary>
	/// When the action name is empty, the effect and sound are skipped as well, even if they are
	/// set.
	/// </summary>
	private void AddAsset(string actionName, string fxName, string soundName, List<string> assets)
	{
		if (!string.IsNullOrEmpty(actionName))
		{
			AddAsset(assets, actionName);
			AddAsset(assets, fxName);
			AddAsset(assets, soundName);
		}
	}

	private void AniAsset(string characterName, List<string> assets)
	{
		string[] array = LoadAni(characterName);
		AddAsset(array[0], null, array[1], assets);
		AddAsset(array[2], null, array[3], assets);
	}

	/// <summary>
	/// Gathers assets only for formation members that have no pooled model, caches them under the
	/// "Main" group, and places the models in the completion callback. The camera faces -z with a
	/// yaw of 180, so world +x appears on the left of the screen, which is why the positive-x
	/// models get isLeft true. Formations of 1 to 4 have layouts here, and any other count places
	/// nothing.
	/// </summary>
	private void DoLoadWuJiangs()
	{
		showWuJiangs.Clear();
		List<string> list = new List<string>();
		FormationPos[] wuJiangs = resp.formation.wuJiangs.ToArray();
		for (int i = 0; i < wuJiangs.Length; i++)
		{
			WuJiangBase wuJiang = SingletonBehaviour<HttpWrapper>.instance.GetWuJiang(wuJiangs[i].wuJiang);
			GameObject gameObject = FindWuJiangObjFromCache(wuJiang.name);
			if (!gameObject)
			{
				ModelWrapper.PrepareResOfModel(wuJiang.name, list, false);
				AniAsset(wuJiang.name, list);
				ModelWrapper.PrepareResOfEquip(wuJiang.weapon, list);
				if (wuJiang.weaponHandType == 2)
				{
					ModelWrapper.PrepareResOfEquip(wuJiang.assistWeapon, list);
				}
			}
		}
		ObjectCache instance = SingletonBehaviour<ObjectCache>.instance;
		instance.CacheAssets(true, "Main", null, delegate
		{
			Vector3 pos = new Vector3(0f, 0f, 0f);
			Vector3 scale = Vector3.one;
			// One model stands at the origin, and two stand at x = ±1 turned by ±5 degrees. Three
			// stand at x = -2, 0 and +2, turned 15, 0 and -15 degrees. With four, the front pair
			// stands at x = ±2 and the back pair at x = ±0.8, z = -1.85, scaled to 1.1.
			if (wuJiangs.Length == 1)
			{
				Coroutine item = StartCoroutine(LoadWuJiang(wuJiangs[0].wuJiang, Vector3.zero, pos, scale, false, !SingletonScriptable<MainDialogManager>.instance.HasSayHello, true));
			}
			else if (wuJiangs.Length == 2)
			{
				Coroutine item2 = StartCoroutine(LoadWuJiang(wuJiangs[0].wuJiang, new Vector3(-1f, 0f, 0f), new Vector3(0f, 5f, 0f), scale, false, !SingletonScriptable<MainDialogManager>.instance.HasSayHello, true));
				Coroutine item3 = StartCoroutine(LoadWuJiang(wuJiangs[1].wuJiang, new Vector3(1f, 0f, 0f), new Vector3(0f, -5f, 0f), scale, true, !SingletonScriptable<MainDialogManager>.instance.HasSayHello, false));
			}
			else if (wuJiangs.Length == 3)
			{
				Coroutine item4 = StartCoroutine(LoadWuJiang(wuJiangs[0].wuJiang, new Vector3(-2f, 0f, 0f), new Vector3(0f, 15f, 0f), scale, false, !SingletonScriptable<MainDialogManager>.instance.HasSayHello, true));
				Coroutine item5 = StartCoroutine(LoadWuJiang(wuJiangs[1].wuJiang, new Vector3(0f, 0f, 0f), pos, scale, false, !SingletonScriptable<MainDialogManager>.instance.HasSayHello, false));
				Coroutine item6 = StartCoroutine(LoadWuJiang(wuJiangs[2].wuJiang, new Vector3(2f, 0f, 0f), new Vector3(0f, -15f, 0f), scale, true, !SingletonScriptable<MainDialogManager>.instance.HasSayHello, false));
			}
			else if (wuJiangs.Length == 4)
			{
				Vector3 scale2 = new Vector3(1.1f, 1.1f, 1.1f);
				Coroutine item7 = StartCoroutine(LoadWuJiang(wuJiangs[0].wuJiang, new Vector3(-2f, 0f, 0f), new Vector3(0f, 15f, 0f), scale, false, !SingletonScriptable<MainDialogManager>.instance.HasSayHello, true));
				Coroutine item8 = StartCoroutine(LoadWuJiang(wuJiangs[1].wuJiang, new Vector3(2f, 0f, 0f), new Vector3(0f, -15f, 0f), scale, true, !SingletonScriptable<MainDialogManager>.instance.HasSayHello, false));
				Coroutine item9 = StartCoroutine(LoadWuJiang(wuJiangs[2].wuJiang, new Vector3(-0.8f, 0f, -1.85f), new Vector3(0f, 5f, 0f), scale2, false, !SingletonScriptable<MainDialogManager>.instance.HasSayHello, false));
				Coroutine item10 = StartCoroutine(LoadWuJiang(wuJiangs[3].wuJiang, new Vector3(0.8f, 0f, -1.85f), new Vector3(0f, -5f, 0f), scale2, true, !SingletonScriptable<MainDialogManager>.instance.HasSayHello, false));
			}
			// Every LoadWuJiang argument above reads HasSayHello before this call, so the whole
			// batch gets the same sayHello value.
			if (!SingletonScriptable<MainDialogManager>.instance.HasSayHello)
			{
				SingletonScriptable<MainDialogManager>.instance.SayHello();
			}
		}, list.ToArray());
	}

	/// <summary>
	/// Writes the values directly, without the count-up animation that UpdatePlayerInfo uses. The
	/// experience bar is Exp/NextExp, so 30 of 120 gives 0.25.
	/// </summary>
	private void InitPlayerInfo(PlayerInfo info)
	{
		level.text = string.Empty + info.Level;
		exp.value = info.Exp / (float)info.NextExp;
		nickName.text = info.nickName;
		BindVip(info);
		silver.text = info.silver.ToString();
		gold.text = info.gold.ToString();
		power.text = info.power.ToString();
		maxPower.text = info.maxPower.ToString();
		// An empty or null head texture falls back to a fixed default sprite name.
		AtlasHelper.BindDropSprite(head, (!string.IsNullOrEmpty(info.headTexture)) ? info.headTexture : "wujiang_qxjg2");
		BindUnlock(info);
	}

	private void UpdatePlayerInfo(PlayerInfo info)
	{
		level.text = string.Empty + info.Level;
		exp.value = info.Exp / (float)info.NextExp;
		nickName.text = info.nickName;
		BindVip(info);
		SetCount(silver, info.silver, ref silverCount);
		SetCount(gold, info.gold, ref goldCount);
		SetCount(power, info.power, ref powerCount);
		SetCount(maxPower, info.maxPower, ref maxPowerCount);
		AtlasHelper.BindDropSprite(head, (!string.IsNullOrEmpty(info.headTexture)) ? info.headTexture : "wujiang_qxjg2");
		BindUnlock(info);
	}

	/// <summary>
	/// One running count per label, kept so that SetCount can stop the previous count for the same
	/// label.
	/// </summary>
	private IEnumerator silverCount, goldCount, powerCount, maxPowerCount;

	// A count still running for the label is stopped first, so it cannot overwrite the new value.
	private void SetCount(UILabel lb, long value, ref IEnumerator count)
	{
		if (count != null)
		{
			StopCoroutine(count);
			count = null;
		}
		// Only a rise animates: a label showing 100 that gets 250 counts up over one second, while
		// a fall or an equal value is written at once. long.Parse reads the label, so the label
		// must already hold a plain integer, as InitPlayerInfo leaves it.
		if (value > long.Parse(lb.text))
		{
			count = AddCount(lb, value);
			StartCoroutine(count);
		}
		else
		{
			lb.text = value.ToString();
		}
	}

	/// <summary>
	/// VIP level 0 hides both sprites. Any other level selects a sprite by appending the level to
	/// the name prefix, so level 3 gives "ui_com_vip_wenzi3".
	/// </summary>
	private void BindVip(PlayerInfo info)
	{
		if (info.VipLevel == 0)
		{
			vipSprite.gameObject.SetActive(false);
			vipLevel.gameObject.SetActive(false);
		}
		else
		{
			vipSprite.gameObject.SetActive(true);
			vipLevel.gameObject.SetActive(true);
			vipLevel.spriteName = "ui_com_vip_wenzi" + info.VipLevel;
			vipLevel.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Reads the level column of the playerCourse table as integers and finds the first threshold
	/// above the player's level. With thresholds 5, 10 and 20, level 3 yields 5 and level 12 yields
	/// 20, and for level 25 nothing matches, so the hint is hidden. The loop runs from the top down
	/// and stops at the first match.
	/// </summary>
	private void BindUnlock(PlayerInfo info)
	{
		IResTable iResTable = ResTableContainer.Get("playerCourse");
		string[] col = iResTable.GetCol("level");
		int[] array = col.Select((string val) => Convert.ToInt32(val)).ToArray();
		int num = -1;
		for (int num2 = array.Length - 1; num2 >= 1; num2--)
		{
			if (info.Level < array[0])
			{
				num = array[0];
				break;
			}
			if (info.Level >= array[num2 - 1] && info.Level < array[num2])
			{
				num = array[num2];
				break;
			}
		}
		if (num > -1)
		{
			nextUnlock.SetActive(true);
			// The row is looked up with the threshold as its key: field 0 goes into the label,
			// field 1 names the atlas and field 2 names the sprite. The atlas loads
			// asynchronously, so the icon is set in the callback.
			string[] infos = iResTable.GetRowAll(num.ToString());
			SingletonBehaviour<AtlasManager>.instance.LoadAtlas(infos[1], delegate(UIAtlas atlas)
			{
				nextUnlockIcon.atlas = atlas;
				nextUnlockIcon.spriteName = infos[2];
				nextUnlockIcon.MakePixelPerfect();
			});
			nextUnlockLabel.text = string.Format(Localization.instance.Get("nextUnlockTitle"), num, infos[0]);
		}
		else
		{
			nextUnlock.SetActive(false);
		}
	}

	/// <summary>
	/// Counts linearly from the label's current value to finalCount over one second of real time
	/// and never shows less than the start value. For 100 to 250, it shows 160 at 0.4 seconds. The
	/// final line writes the exact target.
	/// </summary>
	private IEnumerator AddCount(UILabel lb, long finalCount)
	{
		float start = UnityEngine.Time.realtimeSinceStartup;
		float duration = 1f;
		long startCount = long.Parse(lb.text);
		while (UnityEngine.Time.realtimeSinceStartup - start < duration)
		{
			float rate = (UnityEngine.Time.realtimeSinceStartup - start) / duration;
			float value = LocalUtils.Animations.MyTween.Linear(startCount, finalCount, Mathf.Clamp01(rate));
			if (value < startCount)
			{
				value = startCount;
			}
			lb.text = ((long)value).ToString();
			yield return null;
		}
		lb.text = finalCount.ToString();
	}

	/// <summary>
	/// Refreshes the power label after each wait of NextPowerTime milliseconds, converted to
	/// seconds, and reads the same PlayerInfo object every time. It ends once power reaches
	/// maxPower. DoEnable starts it by name and DeActive stops it by name, which works only with
	/// the string overloads.
	/// </summary>
	private IEnumerator powerAdd()
	{
		PlayerInfo info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
		while (info.power < info.maxPower)
		{
			yield return new WaitForSeconds(SingletonBehaviour<HttpWrapper>.instance.NextPowerTime / 1000f);
			power.text = info.power.ToString();
		}
	}

	/// <summary>
	/// Passes on to the base class only when the sign window will not open: there is no login
	/// reward, the flag is already cleared, or the player is below otherLevel. This matches the
	/// condition in doInit.
	/// </summary>
	private void doChangeWindow()
	{
		if (!SingletonBehaviour<HttpWrapper>.instance.HasLoginReward() || !ShowContinueRewardFlag || SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < SingletonBehaviour<HttpWrapper>.instance.SysInfo.otherLevel)
		{
			base.DoAfterChangeWindow();
		}
	}

	/// <summary>
	/// Ignored while isIniting is set; DoInit clears the flag and then reaches doChangeWindow
	/// itself through doInit.
	/// </summary>
	protected override void DoAfterChangeWindow()
	{
		if (!isIniting)
		{
			doChangeWindow();
		}
	}

	private bool ShowHint(GameObject obj)
	{
		return bottomEnable && leftEnable && rightEnable;
	}

	/// <summary>
	/// Each list asks for a true or false for every button name, and names not listed get true. The
	/// list's completion callback sets its enable flag. A rewardWuJiangStatus of 2 gives the
	/// Rewardwujiang button false. Its effect plays when the status is 0 and stops for any other
	/// value.
	/// </summary>
	private void DoUnlock()
	{
		bottomEnable = false;
		leftEnable = false;
		rightEnable = false;
		PlayerInfo info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
		SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
		bottomList.ForeachEnable(delegate(string btnName)
		{
			switch (btnName)
			{
			case "Chuzheng":
				return info.Level >= sysInfo.pveLevel;
			case "pvpLadder":
				return info.Level >= sysInfo.unlockPvpLadderLevel;
			case "Liezhuan":
				return info.Level >= sysInfo.unlockLiezhuanLevel;
			case "DianJiang":
				return info.Level >= sysInfo.lookForLevel;
			case "WuJiang":
				return info.Level >= sysInfo.wujiangDetailLevel;
			case "HuoDong":
				return info.Level >= sysInfo.huodongLevel;
			case "ZhaoXiang":
				return info.Level >= sysInfo.zhaoxiangLevel;
			case "HuntSoul":
				return info.Level >= sysInfo.unlockFightSoulLevel;
			default:
				return true;
			}
		}, delegate
		{
			bottomEnable = true;
		}, false);
		int diaochanStatus = SingletonBehaviour<HttpWrapper>.instance.GetRewardWuJiangInit().rewardWuJiangStatus;
		bottomRightList.ForeachEnable(delegate(string btnName)
		{
			switch (btnName)
			{
			case "Package":
				return info.Level >= sysInfo.otherLevel;
			case "Formation":
				return info.Level >= sysInfo.otherLevel;
			case "Rewardwujiang":
				return diaochanStatus != 2;
			default:
				return true;
			}
		}, delegate
		{
			rightEnable = true;
			if (diaochanStatus == 0)
			{
				if (!diaochanFx.IsPlaying)
				{
					diaochanFx.Play(null);
				}
			}
			else
			{
				diaochanFx.Stop();
			}
		}, false);
		topLeftList.ForeachEnable(delegate(string btnName)
		{
			if (btnName == "DailyTask")
			{
				return info.Level >= sysInfo.dailyTaskLevel;
			}
			// DailyTask and Jiangli have their own level thresholds, and every other top-left
			// button uses otherLevel.
			return btnName == "Jiangli" ? (info.Level >= sysInfo.unlockJiangliLevel) : (info.Level >= sysInfo.otherLevel);
		}, delegate
		{
			leftEnable = true;
		}, false);
	}

	/// <summary>
	/// At or above otherLevel, with a pending login reward and the flag still set, the sign window
	/// opens once, with UpdatePlayer as its callback, and the flag is cleared. Every other case
	/// goes to doChangeWindow. Model selection is enabled at the end on every path.
	/// </summary>
	private void doInit(Action onFinished)
	{
		if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level >= SingletonBehaviour<HttpWrapper>.instance.SysInfo.otherLevel)
		{
			if (SingletonBehaviour<HttpWrapper>.instance.HasLoginReward() && ShowContinueRewardFlag)
			{
				Action continueCallback = UpdatePlayer;
				ShowWindow(base.gameObject, "ui_win_sign", new object[1] { continueCallback }, true, null);
				ShowContinueRewardFlag = false;
			}
			else
			{
				doChangeWindow();
			}
		}
		else
		{
			doChangeWindow();
		}
		canSelectWuJiang = true;
	}

	/// <summary>
	/// Fills the header and hints, runs onFinished, clears isIniting and turns selection off. A
	/// player with two or fewer wuJiangs first sees the FirstMainDialog debate featuring the first
	/// formation member, and doInit runs when it closes. The formation must therefore hold at least
	/// one member.
	/// </summary>
	private void DoInit(Action onFinished)
	{
		InitPlayerInfo(resp.playerInfo);
		LoadHint();
		if (onFinished != null)
		{
			onFinished();
		}
		isIniting = false;
		canSelectWuJiang = false;
		if (SingletonBehaviour<HttpWrapper>.instance.GetAllWuJiangs().Count <= 2)
		{
			SingletonBehaviour<UIDialog>.instance.Debate("FirstMainDialog", null, delegate
			{
				doInit(onFinished);
			}, resp.formation.wuJiangs[0].wuJiang, false);
		}
		else
		{
			doInit(onFinished);
		}
	}

	/// <summary>
	/// Polls the same MoWangResp object once a second for as long as it runs: the button shows and
	/// its effect plays while timesup is set, and both are hidden and stopped otherwise. DoEnable
	/// starts it by name and DeActive stops it by name.
	/// </summary>
	private IEnumerator MoWangFight()
	{
		MoWangResp ss = SingletonBehaviour<HttpWrapper>.instance.GetMoWangResp();
		while (true)
		{
			if (ss.timesup)
			{
				mowangBtn.SetActive(true);
				if (!mowangFX.IsPlaying)
				{
					mowangFX.Play(null);
				}
			}
			else
			{
				mowangBtn.SetActive(false);
				mowangFX.Stop();
			}
			yield return new WaitForSeconds(1f);
		}
	}

	private string SceneName
	{
		get
		{
			return "dljm";
		}
	}

	/// <summary>
	/// Turns selection off and marks the screen as initializing. It caches the two bubble prefabs
	/// and prepares three instances of each, then requests the main data. On success the response
	/// is reported to the SDK helper, stored and passed to DoInit. On failure DoInit reruns only
	/// with an earlier response.
	/// </summary>
	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		canSelectWuJiang = false;
		isIniting = true;
		ObjectCache cache = SingletonBehaviour<ObjectCache>.instance;
		List<string> assets = new List<string>();
		AddAsset(assets, "ui_item_maindialogleft");
		AddAsset(assets, "ui_item_maindialogright");
		cache.CacheAssets(false, "Main", null, delegate
		{
			cache.WarmupGameObject("ui_item_maindialogleft", 3);
			cache.WarmupGameObject("ui_item_maindialogright", 3);
		}, assets.ToArray());
		SingletonBehaviour<HttpWrapper>.instance.LoadMain(delegate(MainPBResponse resp)
		{
			addBtn.gameObject.SetActive(false);
			SingletonBehaviour<U9SDKHelper>.instance.enterGame(SingletonBehaviour<HttpWrapper>.instance.serverDbName, SingletonBehaviour<HttpWrapper>.instance.serverName, resp.playerInfo.playerId, resp.playerInfo.nickName, resp.playerInfo.Level);
			this.resp = resp;
			DoInit(onFinished);
		}, delegate
		{
			if (this.resp != null)
			{
				DoInit(onFinished);
			}
		});
	}

	protected override void DoShowUI()
	{
		base.DoShowUI();
		chongzhiBackFx.Play(null);
		chongzhiFrontFx.Play(null);
	}

	protected override void DoShow3D()
	{
		SingletonBehaviour<MainSceneLoader>.instance.ShowScene(true);
		StartCoroutine(ShowWuJiangs());
	}

	/// <summary>
	/// Waits one frame, then clears the unbattled pooled models before loading, so that a model no
	/// longer in the formation is not reused.
	/// </summary>
	private IEnumerator ShowWuJiangs()
	{
		yield return null;
		ClearUnbattledWuJiang();
		DoLoadWuJiangs();
	}

	/// <summary>
	/// Replaces the pool with the current children of the UI3DHelper root. Each child is detached
	/// and deactivated. The loop runs backward because detaching a child shifts the indexes of the
	/// children after it.
	/// </summary>
	private void Recycle()
	{
		wuJiangObjs.Clear();
		Transform transform = SingletonBehaviour<UI3DHelper>.instance.Root.transform;
		for (int num = transform.childCount - 1; num >= 0; num--)
		{
			Transform child = transform.GetChild(num);
			child.parent = null;
			LocalUtils.Utils.SetActiveSelf(child.gameObject, false);
			wuJiangObjs.Add(child.gameObject);
		}
	}

	/// <summary>
	/// Repeats the main load from DoInitShow without an onFinished callback, so the header and
	/// hints refresh in place.
	/// </summary>
	public override void AfterReloadValue()
	{
		SingletonBehaviour<HttpWrapper>.instance.LoadMain(delegate(MainPBResponse resp)
		{
			this.resp = resp;
			DoInit(null);
		}, delegate
		{
			if (this.resp != null)
			{
				DoInit(null);
			}
		});
	}

	/// <summary>
	/// Clears bubbles and animation flags, destroys the camera and picker, and parks the models in
	/// the pool. It then stops the two polling coroutines and drops the message subscription.
	/// DoEnable rebuilds the camera and picker because both fields are nulled here.
	/// </summary>
	protected override void DeActive()
	{
		SingletonBehaviour<HUDTextManager>.instance.Clear();
		aniMap.Clear();
		UnityEngine.Object.Destroy(cfwCam);
		cfwCam = null;
		UnityEngine.Object.Destroy(objPicker);
		objPicker = null;
		Recycle();
		StopCoroutine("powerAdd");
		StopCoroutine("MoWangFight");
		MsgCenterT<int>.instance.Unsubscribe(134, PlayerInfoChanged);
	}

	/// <summary>
	/// Applies the unlocks and starts the three coroutines by name, so that DoDisable and DeActive
	/// can stop them by name. The 3D camera and the picker are created only when missing.
	/// </summary>
	protected override void DoEnable()
	{
		DoUnlock();
		Coroutine item = StartCoroutine("RandomSay");
		Coroutine item2 = StartCoroutine("powerAdd");
		Coroutine item3 = StartCoroutine("MoWangFight");
		if (MoveSysNotice)
		{
			MoveSysNotice = false;
			SingletonBehaviour<SysNoticeView>.instance.StartMove();
		}
		if (cfwCam == null)
		{
			cfwCam = new GameObject("cfwMainCam");
			main3DCamera = cfwCam.AddComponent<Camera>();
			main3DCamera.clearFlags = CameraClearFlags.Depth;
			main3DCamera.depth = 0f;
			// Only the Default, Body and Weapon layers are drawn, and the depth-only clear lets
			// this camera draw over the scene already rendered.
			main3DCamera.cullingMask = (1 << LayerManager.Default) | (1 << LayerManager.Body) | (1 << LayerManager.Weapon);
			main3DCamera.fieldOfView = 30f;
			main3DCamera.nearClipPlane = 0.01f;
			main3DCamera.farClipPlane = 500f;
			// Sits at z = 7.7 with a yaw of 180, looking back toward the models at the origin and
			// pitched down 2 degrees.
			main3DCamera.transform.localPosition = new Vector3(0f, 1.75f, 7.7f);
			main3DCamera.transform.localRotation = Quaternion.Euler(2f, 180f, 0f);
			main3DCamera.rect = new Rect(0f, 0f, 1f, 1f);
			main3DCamera.orthographic = false;
		}
		if (objPicker == null)
		{
			objPicker = ObjectPicker.Create(cfwCam, main3DCamera);
		}
		SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2f);
		SingletonBehaviour<TopWindowContent>.instance.Hide();
		if (!chuzhengFX.IsPlaying)
		{
			chuzhengFX.Play(null);
		}
	}

	/// <summary>
	/// Clears the bubbles on the shown models and stops RandomSay; powerAdd and MoWangFight keep
	/// running until DeActive.
	/// </summary>
	protected override void DoDisable()
	{
		base.DoDisable();
		using (Dictionary<string, GameObject>.ValueCollection.Enumerator enumerator = showWuJiangs.Values.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject current = enumerator.Current;
				SingletonBehaviour<HUDTextManager>.instance.ClearText(current);
			}
		}
		StopCoroutine("RandomSay");
	}

	/// <summary>
	/// Wakes every second. It builds the speaker list from showWuJiangs once, and retries each
	/// second while that list is empty. After more than 10 seconds since the last line it asks
	/// MainDialogManager for a speaker, and an empty result skips the turn.
	/// </summary>
	private IEnumerator RandomSay()
	{
		MainDialogManager manager = SingletonScriptable<MainDialogManager>.instance;
		lastSayTime = UnityEngine.Time.realtimeSinceStartup;
		string[] allKeys = new string[0];
		while (true)
		{
			yield return new WaitForSeconds(1f);
			if (allKeys.Length == 0)
			{
				List<string> keyList = new List<string>();
				foreach (string key in showWuJiangs.Keys)
				{
					keyList.Add(key);
				}
				allKeys = keyList.ToArray();
			}
			if (UnityEngine.Time.realtimeSinceStartup - lastSayTime > 10f)
			{
				lastSayTime = UnityEngine.Time.realtimeSinceStartup;
				string name = manager.CheckSayWuJiang(allKeys);
				if (!string.IsNullOrEmpty(name))
				{
					Say(name);
				}
			}
		}
	}

	/// <summary>
	/// The mail, daily task, sign, silver, power and gold windows all get UpdatePlayer, so closing
	/// them refreshes the header and hints from resp.
	/// </summary>
	private void OnMailClick(GameObject sender)
	{
		Action callBack = UpdatePlayer;
		ShowWindow(sender, "ui_win_mailmain", new object[1] { callBack }, false, null);
	}

	private void OnLiaotianClick(GameObject sender)
	{
		ShowWindow(sender, "ui_win_chat", null, false, null);
	}

	private bool MailHint()
	{
		return SingletonBehaviour<HttpWrapper>.instance.HasMail();
	}

	private bool TaskHint()
	{
		return SingletonBehaviour<HttpWrapper>.instance.HasTask();
	}

	private bool LoginRewardHint()
	{
		return SingletonBehaviour<HttpWrapper>.instance.HasLoginReward();
	}

	private bool FreePowerHint()
	{
		return SingletonBehaviour<HttpWrapper>.instance.ShowFreePower();
	}

	private bool JiangLiHint()
	{
		return SingletonBehaviour<HttpWrapper>.instance.HasJiangLi();
	}

	protected override void LoadHint()
	{
		base.LoadHint();
		LoadHintItem(mailHint, MailHint);
		LoadHintItem(taskHint, TaskHint);
		LoadHintItem(dailyRewardHint, LoginRewardHint);
		LoadHintItem(freePowerHint, FreePowerHint);
		LoadHintItem(jiangLiHint, JiangLiHint);
	}

	protected void OnPackageClick(GameObject sender)
	{
		ChangeWindow(base.gameObject, "ui_win_package", null, false, null);
	}

	protected void OnJiangLiClick(GameObject sender)
	{
		ChangeWindow(sender, "ui_win_paygift", null, true, null);
	}

	protected void OnFormationClick(GameObject sender)
	{
		Formation formation = SingletonBehaviour<HttpWrapper>.instance.BattleFormation;
		Action<object[]> okCallback = ChangeFormation;
		string ok = Localization.instance.Get("sure");
		// The window gets the battle formation, ChangeFormation as its OK callback and the
		// localized OK text.
		ShowWindow(base.gameObject, "ui_win_pveformation", new object[4] { formation, okCallback, ok, null }, false, null);
	}

	private void UpdatePlayer()
	{
		UpdatePlayerInfo(resp.playerInfo);
		LoadHint();
	}

	private void OnDailyTaskClick(GameObject sender)
	{
		Action continueCallback = UpdatePlayer;
		ShowWindow(sender, "ui_win_dailyTask", new object[1] { continueCallback }, false, null);
	}

	private void OnLoginClick(GameObject sender)
	{
		Action continueCallback = UpdatePlayer;
		ShowWindow(sender, "ui_win_sign", new object[1] { continueCallback }, true, null);
	}

	/// <summary>
	/// Expects four name strings. On success it returns to this screen and reloads the main data,
	/// then refreshes the header. Recycle parks the shown models, ClearUnbattledWuJiang destroys
	/// those that have left the formation, and DoLoadWuJiangs reuses the rest. On failure it only
	/// returns to this screen.
	/// </summary>
	private void ChangeFormation(object[] names)
	{
		SingletonBehaviour<HttpWrapper>.instance.ChangeFormation((string)names[0], (string)names[1], (string)names[2], (string)names[3], delegate
		{
			ReturnBack(SingletonBehaviour<UIController>.instance.uiManager.gameObject, delegate
			{
				SingletonBehaviour<HttpWrapper>.instance.LoadMain(delegate(MainPBResponse resp)
				{
					this.resp = resp;
					DoInit(null);
					Recycle();
					ClearUnbattledWuJiang();
					DoLoadWuJiangs();
				}, delegate
				{
					if (this.resp != null)
					{
						DoInit(null);
					}
				});
			});
		}, delegate
		{
			ReturnBack(SingletonBehaviour<UIController>.instance.uiManager.gameObject, null);
		});
	}

	private void OnstoreClick(GameObject sender)
	{
		TransTo(sender, "ui_win_store", new object[1] { "yuanbao" }, false, null);
	}

	/// <summary>
	/// The VIP badge opens the same pay window as the gold button.
	/// </summary>
	private void OnvipClick(GameObject sender)
	{
		OnaddgoldClick(sender);
	}

	private void OnaddsilverClick(GameObject sender)
	{
		if (CheckStatusHelper.CheckAddSilver())
		{
			Action callBack = UpdatePlayer;
			ShowWindow(sender, "ui_win_buysilver", new object[1] { callBack }, false, null);
		}
	}

	private void OnaddtiliClick(GameObject sender)
	{
		Action callBack = UpdatePlayer;
		ShowWindow(sender, "ui_win_buypower", new object[1] { callBack }, false, null);
	}

	private void OnaddgoldClick(GameObject sender)
	{
		Action callBack = UpdatePlayer;
		ShowWindow(sender, "ui_win_pay", new object[1] { callBack }, false, null);
	}

	/// <summary>
	/// Writes the new name into the shared PlayerInfo as well as the label, so later refreshes keep
	/// it.
	/// </summary>
	private void ChangeNickName(string name)
	{
		SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.nickName = name;
		nickName.text = name;
	}

	private void OnnicknameClick(GameObject sender)
	{
		Action<string> continueCallback = ChangeNickName;
		ShowWindow(sender, "ui_win_mainplayerinfo", new object[1] { continueCallback }, false, null);
	}

	private void OnFreePowerClick(GameObject sender)
	{
		ChangeWindow(base.gameObject, "ui_win_freepower", null, true, null);
	}

	private void OnmowangClick(GameObject sender)
	{
		SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
		// Below the unlock level a floating message names the required level for 3 seconds instead
		// of opening the window.
		if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < sysInfo.unlockMoWangLevel)
		{
			SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("mowanghuodonglevel"), sysInfo.unlockMoWangLevel), true, 3f);
		}
		else
		{
			ChangeWindow(base.gameObject, "ui_win_mowang", null, true, null);
		}
	}

	private void OnHuntSoulClick(GameObject sender)
	{
		ChangeWindow(base.gameObject, "ui_win_huntsoul", new object[0], true, null);
	}

	private void OnRewardWuJiangClick(GameObject sender)
	{
		// Both indexes are checked separately: DaGuan must be at least 2 and XiaoGuan at least 3,
		// so 3 and 1 shows the hint instead of opening the window.
		if (SingletonBehaviour<HttpWrapper>.instance.CurrentDaGuanIndex >= 2 && SingletonBehaviour<HttpWrapper>.instance.CurrentXiaoGuanIndex >= 3)
		{
			ChangeWindow(base.gameObject, "ui_win_rewardwujiang", null, true, null);
		}
		else
		{
			SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("clickdiaochanhint"), true, 3f);
		}
	}
}
