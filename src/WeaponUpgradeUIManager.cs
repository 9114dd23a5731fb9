/*
 * Drives the weapon break-up screen: it shows the current weapon stats beside those of the next
 * break level, lists the two required materials and sends the break-up request. Awake wires every
 * widget by fixed index from container components, so the prefab's list order must match.
 * LoadValue fills the panel from wuJiang and runs again when a material guide's refresh fires
 * (UpdateValue) and after a successful request (OnStatus). On success the ShowSuccess coroutine
 * hides the panel, plays a growing badge and an effect, then restores the panel; hintable and
 * onPanelActive report to outside code whether the panel is showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;
using LocalUtils.Animations;
using UnityEngine;

public class WeaponUpgradeUIManager : WuJiangDetailUIBase<WeaponUpgradeUIManager>
{
	public EquipItem before_item;

	public UILabel before_life;

	public UILabel before_hurt;

	public UILabel before_normalDefense;

	public UILabel before_magicDefense;

	public UILabel before_hit;

	public UILabel before_dodge;

	public UILabel before_crit;

	public EquipItem after_item;

	public UILabel after_life;

	public UILabel after_hurt;

	public UILabel after_normalDefense;

	public UILabel after_magicDefense;

	public UILabel after_hit;

	public UILabel after_dodge;

	public UILabel after_crit;

	public List<UseMatPropItem> materials;

	public UIButton breakupBtn;

	public GameObject success;

	public GameObject successShadow;

	public UI3DFX successFx;

	public GameObject mainWindow;

	public GameObject matWindow;

	public OnClickWrapper onBreakUpClick;

	public GameObject beforeObj;

	public GameObject afterObj;

	public GameObject beforeDesp;

	public GameObject beforeVal;

	public GameObject afterProp;

	public GameObject stretch;

	private bool hintable;

	private Action<bool> onPanelActive;

	protected override void Awake()
	{
		base.Awake();
		// Widgets are taken by position: labels 0–6 are the current stats, labels 7–13 the
		// next-level stats, and pars 0–13 the items, windows and layout objects. Reordering the
		// prefab lists breaks this mapping.
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<OnClickWrapper> onClickWrappers = GetComponent<OnClickContainer>().onClickWrappers;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		List<UI3DFX> ui3dFx = GetComponent<UI3DFxContainer>().ui3dFx;
		List<UIButton> buttons = GetComponent<UIButtonContainer>().buttons;
		// The EquipItem and UseMatPropItem components are added at runtime rather than found on
		// the prefab.
		before_item = pars[0].AddComponent<EquipItem>();
		before_life = labels[0];
		before_hurt = labels[1];
		before_normalDefense = labels[2];
		before_magicDefense = labels[3];
		before_hit = labels[4];
		before_dodge = labels[5];
		before_crit = labels[6];
		after_item = pars[1].AddComponent<EquipItem>();
		after_life = labels[7];
		after_hurt = labels[8];
		after_normalDefense = labels[9];
		after_magicDefense = labels[10];
		after_hit = labels[11];
		after_dodge = labels[12];
		after_crit = labels[13];

        UseMatPropItem item0 = pars[2].AddComponent<UseMatPropItem>();
        UseMatPropItem item1 = pars[3].AddComponent<UseMatPropItem>();
        materials = new List<UseMatPropItem>();
        materials.Add(item0);
        materials.Add(item1);

		breakupBtn = buttons[0];
		success = pars[4];
		successShadow = pars[5];
		successFx = ui3dFx[0];
		mainWindow = pars[6];
		matWindow = pars[7];
		onBreakUpClick = onClickWrappers[1];
		beforeObj = pars[8];
		afterObj = pars[9];
		beforeDesp = pars[10];
		beforeVal = pars[11];
		afterProp = pars[12];
		stretch = pars[13];
	}

	/// <summary>
	/// Only sets the button state; CheckUpgrade repeats the same three tests in the same order to
	/// choose the message shown on click.
	/// </summary>
	private bool canUpgrade
	{
		get
		{
			return unlock && notMaxLevel && matEnough;
		}
	}

	private bool unlock
	{
		get
		{
			// The player's level must reach the server's weaponupLevel; for example, level 19
			// against a requirement of 20 keeps the feature locked.
			return SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level >= SingletonBehaviour<HttpWrapper>.instance.SysInfo.weaponupLevel;
		}
	}

	private bool notMaxLevel
	{
		get
		{
			// Upgrading stops once breakLevel reaches maxWeaponStar; with a maximum of 5,
			// breakLevel 4 can still upgrade but 5 cannot.
			return wuJiang.weapon.detail.breakLevel < SingletonBehaviour<HttpWrapper>.instance.SysInfo.maxWeaponStar;
		}
	}

	private bool matEnough
	{
		get
		{
			PackageItemInfo packageItem = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(wuJiang.weaponMat1.name);
			PackageItemInfo packageItem2 = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(wuJiang.weaponMat2.name);
			// A material absent from the package (null) counts as not enough, and both materials
			// must meet their needCount.
			return packageItem != null && packageItem.count >= wuJiang.weaponMat1.needCount && packageItem2 != null && packageItem2.count >= wuJiang.weaponMat2.needCount;
		}
	}

	/// <summary>
	/// Tests unlock, then max level, then materials, and shows a floating message for only the
	/// first test that fails.
	/// </summary>
	private bool CheckUpgrade()
	{
		Localization instance = Localization.instance;
		if (!unlock)
		{
			// The weaponupUnlock text is a format string that receives the required player level.
			SingletonBehaviour<FloatView>.instance.Show(string.Format(instance.Get("weaponupUnlock"), SingletonBehaviour<HttpWrapper>.instance.SysInfo.weaponupLevel));
			return false;
		}
		if (!notMaxLevel)
		{
			SingletonBehaviour<FloatView>.instance.Show(instance.Get("weaponupmaxlevel"));
			return false;
		}
		if (!matEnough)
		{
			SingletonBehaviour<FloatView>.instance.Show(instance.Get("weaponupmatnotenough"));
			return false;
		}
		return true;
	}

	/// <summary>
	/// The next-level stats are written before the max-level check, so the after labels are filled
	/// even when CalcPosition then hides them.
	/// </summary>
	protected override void LoadValue()
	{
		WeaponAttrDetail detail = wuJiang.weapon.detail;
		before_item.BindValue(detail.modelName, detail.star, 0, detail.leaveBreakLevel);
		before_life.text = detail.life.ToString();
		before_hurt.text = detail.hurt.ToString();
		before_normalDefense.text = detail.normalDefense.ToString();
		before_magicDefense.text = detail.magicDefense.ToString();
		before_hit.text = detail.hitRate.ToString();
		before_dodge.text = detail.dodge.ToString();
		before_crit.text = detail.crit.ToString();
		WeaponAttrDetail nextBreakLevelWeapon = wuJiang.nextBreakLevelWeapon;
		after_item.BindValue(nextBreakLevelWeapon.modelName, nextBreakLevelWeapon.star, 0, nextBreakLevelWeapon.leaveBreakLevel);
		after_life.text = nextBreakLevelWeapon.life.ToString();
		after_hurt.text = nextBreakLevelWeapon.hurt.ToString();
		after_normalDefense.text = nextBreakLevelWeapon.normalDefense.ToString();
		after_magicDefense.text = nextBreakLevelWeapon.magicDefense.ToString();
		after_hit.text = nextBreakLevelWeapon.hitRate.ToString();
		after_dodge.text = nextBreakLevelWeapon.dodge.ToString();
		after_crit.text = nextBreakLevelWeapon.crit.ToString();
		// Same test as notMaxLevel. Below the maximum, the material row and button are shown and
		// refreshed; at the maximum, only the current weapon remains and it is recentred.
		if (wuJiang.weapon.detail.breakLevel < SingletonBehaviour<HttpWrapper>.instance.SysInfo.maxWeaponStar)
		{
			CalcPosition(false);
			// Both material slots get DoAddMaterial as their callback, which opens the drop guide
			// for whichever material is passed in.
			materials[0].BindValue(wuJiang.weaponMat1, DoAddMaterial);
			materials[1].BindValue(wuJiang.weaponMat2, DoAddMaterial);
			// The button state follows canUpgrade and is recomputed only when LoadValue runs, for
			// example after UpdateValue or a successful break-up.
			ButtonHelper.SetButtonActive(breakupBtn, canUpgrade);
		}
		else
		{
			CalcPosition(true);
		}
	}

	/// <summary>
	/// Applies one of two fixed layouts. At max level the main window moves to x 142 and the after,
	/// property and material parts are hidden; otherwise the main window sits at -102 and those
	/// parts are shown again. Both branches set every moved object, so switching heroes can move
	/// the layout either way.
	/// </summary>
	private void CalcPosition(bool isMaxLevel)
	{
		if (isMaxLevel)
		{
			SetPositionX(mainWindow, 142f);
			SetPositionX(beforeObj, 0f);
			SetPositionX(beforeDesp, 40f);
			SetPositionX(beforeVal, 115f);
			afterObj.SetActive(false);
			afterProp.SetActive(false);
			matWindow.SetActive(false);
		}
		else
		{
			SetPositionX(mainWindow, -102f);
			SetPositionX(beforeObj, -77f);
			SetPositionX(beforeDesp, 0f);
			SetPositionX(beforeVal, 62f);
			afterObj.SetActive(true);
			afterProp.SetActive(true);
			matWindow.SetActive(true);
		}
	}

	private void DoAddMaterial(UseMaterial mat)
	{
		Action refreshAction = UpdateValue;
		// Passes UpdateValue as the refresh action, so the guide window can make this screen
		// reload counts and button state.
		SingletonBehaviour<UIController>.instance.ShowWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_dropguide", new object[]
		{
			mat.name,
			mat.needCount,
			refreshAction,
			wuJiang.name
		}, true, null);
	}

	/// <summary>
	/// Clears success visuals left over from an earlier animation and binds the break-up click
	/// before base.Show loads the hero; subType is ignored and -1 is always passed on.
	/// </summary>
	protected override void Show(WuJiang wuJ, Action update, int subType = -1)
	{
		success.SetActive(false);
		successShadow.SetActive(false);
		stretch.SetActive(false);
		onBreakUpClick.onClick = OnBreakupClick;
		base.Show(wuJ, update, -1);
	}

	/// <summary>
	/// The window's onPanelActive must be stored before the instance Show, because ShowSuccess and
	/// UpdateValue call it directly.
	/// </summary>
	public static GameObject Show(GameObject parent, GameObject obj, WuJiang wuJ, Action update, Action<bool> onPanelActive)
	{
		WeaponUpgradeUIManager weaponUpgradeUIManager = WuJiangDetailUIBase<WeaponUpgradeUIManager>.Show(parent, obj, "ui_win_weaponupgrade");
		weaponUpgradeUIManager.onPanelActive = onPanelActive;
		weaponUpgradeUIManager.Show(wuJ, update, -1);
		return weaponUpgradeUIManager.gameObject;
	}

	/// <summary>
	/// Finds the manager on an existing window object and switches it to another hero through the
	/// inherited ChangeWuJiang.
	/// </summary>
	public static void ChangeWuJiang(GameObject obj, WuJiang wuJ)
	{
		WeaponUpgradeUIManager component = obj.GetComponent<WeaponUpgradeUIManager>();
		component.ChangeWuJiang(wuJ);
	}

	/// <summary>
	/// Runs this sequence: hide the panel, wait 0.5 s, run onFinished, wait 0.5 s, play sound and
	/// effect, grow the badge for 1 s, snap it to 1.2 and hide it, wait 0.2 s, then show the panel
	/// again. hintable stays false throughout, so isShow reports false.
	/// </summary>
	private IEnumerator ShowSuccess(Action onFinished)
	{
		hintable = false;
		stretch.SetActive(true);
		panel.gameObject.SetActive(false);
		onPanelActive(false);
		yield return new WaitForSeconds(0.5f);
		if (onFinished != null)
		{
			onFinished();
		}
		yield return new WaitForSeconds(0.5f);
		SingletonBehaviour<AudioManager>.instance.PlayUI("music_succeed");
		success.SetActive(true);
		successFx.Play();
		// The tween uses real time, so its one second is unaffected by Time.timeScale, while the
		// WaitForSeconds pauses still follow scaled time.
		float timeStamp = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - timeStamp < 1f)
		{
			yield return null;
			// Eases from 0.1 to 1.2 over the elapsed fraction; at 0.5 s the fraction is 0.5. The
			// loop can exit before the fraction reaches 1, so the next line sets the final 1.2
			// scale.
			float val = MyTween.EaseOutBack(0.1f, 1.2f, (Time.realtimeSinceStartup - timeStamp) / 1f);
			success.transform.localScale = new Vector3(val, val, val);
		}
		success.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
		success.SetActive(false);
		successFx.Stop();
		yield return new WaitForSeconds(0.2f);
		panel.gameObject.SetActive(true);
		hintable = true;
		stretch.SetActive(false);
		onPanelActive(true);
	}

	/// <summary>
	/// hintable starts false and becomes true only at the end of ShowSuccess, so isShow stays false
	/// until a break-up animation has finished.
	/// </summary>
	public bool isShow
	{
		get
		{
			return panel.gameObject.activeInHierarchy && hintable;
		}
	}

	private void OnBreakupClick(GameObject sender)
	{
		// Once CheckUpgrade passes, use of both materials is reported to TDGAItem before the
		// request is sent with the hero name and current breakLevel; OnStatus handles the reply.
		if (CheckUpgrade())
		{
			TDGAItem.OnUse(wuJiang.weaponMat1.name, wuJiang.weaponMat1.needCount);
			TDGAItem.OnUse(wuJiang.weaponMat2.name, wuJiang.weaponMat2.needCount);
			SingletonBehaviour<HttpWrapper>.instance.WeaponBreakup(wuJiang.name, wuJiang.weapon.detail.breakLevel, OnStatus, null);
		}
	}

	/// <summary>
	/// Reloads this screen, reports the panel as active and refreshes the top window's values.
	/// </summary>
	private void UpdateValue()
	{
		LoadValue();
		onPanelActive(true);
		SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
	}

	private void OnStatus(int status)
	{
		// Status 0 means success: the panel reloads first, then the animation runs and calls
		// OnSuccess after its first half second. Any other code shows the localized text under
		// WeaponBreak_ plus the code, such as WeaponBreak_3, for 3 seconds.
		if (status == 0)
		{
			LoadValue();
			StartCoroutine(ShowSuccess(delegate
			{
				OnSuccess();
			}));
		}
		else
		{
			SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("WeaponBreak_" + status), false, 3f);
		}
	}

	/// <summary>
	/// Calls the inherited onPropUpdate from inside the ShowSuccess timeline.
	/// </summary>
	private void OnSuccess()
	{
		onPropUpdate();
	}
}
