/*
 * Builds a hero star-up panel from its prefab containers and fills two stat columns from the
 * hero's current detail and its next-star attributes. The star-up button is enabled only when the
 * player level is high enough, the hero is below the max star and enough souls are owned. A click
 * rechecks those conditions in the same order, shows a message for the first that fails, and
 * otherwise sends the current star to the server. Status 0 reloads the values and plays a timed
 * success sequence that hides the panel, fires the update callback part way through and reports
 * panel visibility through onPanelActive. The add button opens the drop guide with UpdateValue as
 * its refresh callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;
using LocalUtils.Animations;
using UnityEngine;

/// <summary>
/// Hero star-up screen: shows stats at the current and the next star, the souls owned against the
/// souls needed, and sends the star-up.
/// </summary>
public class StarupUIManager : WuJiangDetailUIBase<StarupUIManager>
{
	public List<GameObject> before_stars;

	public UILabel before_life;

	public UILabel before_hurt;

	public UILabel before_normalDefense;

	public UILabel before_magicDefense;

	public UILabel before_hit;

	public UILabel before_dodge;

	public UILabel before_crit;

	public List<GameObject> after_stars;

	public UILabel after_life;

	public UILabel after_hurt;

	public UILabel after_normalDefense;

	public UILabel after_magicDefense;

	public UILabel after_hit;

	public UILabel after_dodge;

	public UILabel after_crit;

	public UILabel soulNum;

	public UISlider soulSlider;

	public UIButton starupBtn;

	public GameObject success;

	public GameObject successShadow;

	public UI3DFX successFx;

	public GameObject afterObj;

	public GameObject matWindow;

	public GameObject stretch;

	public OnClickWrapper onStarupClick;

	public OnClickWrapper onAddClick;

	private Action<bool> onPanelActive;

	protected override void Awake()
	{
		base.Awake();
		// All six containers must be on the same object; each missing one would end Awake with an
		// exception.
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<OnClickWrapper> onClickWrappers = GetComponent<OnClickContainer>().onClickWrappers;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		List<UI3DFX> ui3dFx = GetComponent<UI3DFxContainer>().ui3dFx;
		List<UIButton> buttons = GetComponent<UIButtonContainer>().buttons;
		List<UISlider> sliders = GetComponent<UISliderContainer>().sliders;
		// Looked up by index, so the order in the containers must match these assignments.
		before_stars = new List<GameObject> { pars[0], pars[1], pars[2], pars[3], pars[4] };
		after_stars = new List<GameObject> { pars[5], pars[6], pars[7], pars[8], pars[9] };
		before_life = labels[0];
		before_hurt = labels[1];
		before_normalDefense = labels[2];
		before_magicDefense = labels[3];
		before_hit = labels[4];
		before_dodge = labels[5];
		before_crit = labels[6];
		after_life = labels[7];
		after_hurt = labels[8];
		after_normalDefense = labels[9];
		after_magicDefense = labels[10];
		after_hit = labels[11];
		after_dodge = labels[12];
		after_crit = labels[13];
		soulNum = labels[14];
		soulSlider = sliders[0];
		starupBtn = buttons[0];
		success = pars[10];
		successShadow = pars[11];
		successFx = ui3dFx[0];
		afterObj = pars[12];
		matWindow = pars[13];
		stretch = pars[14];
		onStarupClick = onClickWrappers[1];
		onAddClick = onClickWrappers[2];
	}

	private int soulCount
	{
		get
		{
			// Read live from the HttpWrapper cache on every use; a hero missing there counts as 0
			// souls.
			WuJiangBase wuJiangBase = SingletonBehaviour<HttpWrapper>.instance.GetWuJiang(wuJiang.name);
			return wuJiangBase == null ? 0 : wuJiangBase.soulCount;
		}
	}

	private bool unlock
	{
		get
		{
			// Reaching the level exactly is enough: level 20 against a starupLevel of 20 unlocks.
			return SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level >= SingletonBehaviour<HttpWrapper>.instance.SysInfo.starupLevel;
		}
	}

	private bool notMaxStar
	{
		get
		{
			return wuJiang.detail.star < SingletonBehaviour<HttpWrapper>.instance.SysInfo.maxWuJiangStar;
		}
	}

	private bool soulEnough
	{
		get
		{
			// Owning exactly the needed souls is enough.
			return wuJiang.nextStarupSoul <= soulCount;
		}
	}

	/// <summary>
	/// Same conditions as the star-up hint of the detail screen; the first unmet one is shown.
	/// </summary>
	private bool CheckStarup()
	{
		// The order fixes which message shows when several conditions fail: level first, then max
		// star, then souls.
		Localization instance = Localization.instance;
		if (!unlock)
		{
			SingletonBehaviour<FloatView>.instance.Show(string.Format(instance.Get("starupUnlock"), SingletonBehaviour<HttpWrapper>.instance.SysInfo.starupLevel));
			return false;
		}
		if (!notMaxStar)
		{
			SingletonBehaviour<FloatView>.instance.Show(instance.Get("starupmaxlevel"));
			return false;
		}
		if (!soulEnough)
		{
			SingletonBehaviour<FloatView>.instance.Show(instance.Get("starupsoulnotenough"));
			return false;
		}
		return true;
	}

	private void BindStars(List<GameObject> stars, int star)
	{
		for (int i = 0; i < stars.Count; i++)
		{
			// With star 3 the first three of five objects are shown and the other two hidden.
			stars[i].SetActive(i < star);
		}
	}

	protected override void LoadValue()
	{
		WuJiangAttrDetail detail = wuJiang.detail;
		BindStars(before_stars, detail.star);
		before_life.text = detail.life.ToString();
		before_hurt.text = detail.hurt.ToString();
		before_normalDefense.text = detail.normalDefense.ToString();
		before_magicDefense.text = detail.magicDefense.ToString();
		before_hit.text = detail.hitRate.ToString();
		before_dodge.text = detail.dodge.ToString();
		before_crit.text = detail.crit.ToString();
		WuJiangAttrDetail next = wuJiang.nextStarAttr;
		BindStars(after_stars, next.star);
		after_life.text = next.life.ToString();
		after_hurt.text = next.hurt.ToString();
		after_normalDefense.text = next.normalDefense.ToString();
		after_magicDefense.text = next.magicDefense.ToString();
		after_hit.text = next.hitRate.ToString();
		after_dodge.text = next.dodge.ToString();
		after_crit.text = next.crit.ToString();
		// At the max star the next column and the soul panel are hidden.
		bool notMax = notMaxStar;
		afterObj.SetActive(notMax);
		matWindow.SetActive(notMax);
		if (notMax)
		{
			int count = soulCount;
			soulNum.text = count + "/" + wuJiang.nextStarupSoul;
			// For example, 30 of 50 souls gives 0.6, and 80 of 50 clamps to 1; a need of 0 shows a
			// full bar instead of dividing by zero.
			soulSlider.value = wuJiang.nextStarupSoul > 0 ? Mathf.Clamp01(count / (float)wuJiang.nextStarupSoul) : 1f;
			// The soul text, the bar and the button are only refreshed while below the max star.
			ButtonHelper.SetButtonActive(starupBtn, unlock && soulEnough);
		}
	}

	/// <summary>
	/// Souls are found through the drop guide under the id "soul_" plus the hero name.
	/// </summary>
	private void OnAddClick(GameObject sender)
	{
		// The drop guide gets UpdateValue, so the panel, the panel state and the top window
		// refresh once souls are gained.
		Action refreshAction = UpdateValue;
		SingletonBehaviour<UIController>.instance.ShowWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_dropguide", new object[]
		{
			"soul_" + wuJiang.name,
			wuJiang.nextStarupSoul,
			refreshAction,
			wuJiang.name
		}, true, null);
	}

	protected override void Show(WuJiang wuJ, Action update, int subType = -1)
	{
		// The success objects and the stretch backdrop start hidden, and both click handlers are
		// bound before the base Show.
		success.SetActive(false);
		successShadow.SetActive(false);
		stretch.SetActive(false);
		onStarupClick.onClick = OnStarupClick;
		onAddClick.onClick = OnAddClick;
		base.Show(wuJ, update, -1);
	}

	public static GameObject Show(GameObject parent, GameObject obj, WuJiang wuJ, Action update, Action<bool> onPanelActive)
	{
		StarupUIManager starupUIManager = WuJiangDetailUIBase<StarupUIManager>.Show(parent, obj, "ui_win_starup");
		// onPanelActive must be set before any click, since ShowSuccess and UpdateValue call it
		// directly.
		starupUIManager.onPanelActive = onPanelActive;
		starupUIManager.Show(wuJ, update, -1);
		return starupUIManager.gameObject;
	}

	public static void ChangeWuJiang(GameObject obj, WuJiang wuJ)
	{
		StarupUIManager component = obj.GetComponent<StarupUIManager>();
		component.ChangeWuJiang(wuJ);
	}

	private IEnumerator ShowSuccess(Action onFinished)
	{
		stretch.SetActive(true);
		// The panel is hidden during the sequence; it runs about 2.2 s in all: 0.5 + 0.5 + 1 +
		// 0.2.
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
		// Real time is used, so the scale animation does not depend on Time.timeScale.
		float timeStamp = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - timeStamp < 1f)
		{
			yield return null;
			// Eases the scale from 0.1 to 1.2 over one second, overshooting on the way.
			float val = MyTween.EaseOutBack(0.1f, 1.2f, (Time.realtimeSinceStartup - timeStamp) / 1f);
			success.transform.localScale = new Vector3(val, val, val);
		}
		// Sets the final scale, since the loop can stop just short of t = 1.
		success.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
		success.SetActive(false);
		successFx.Stop();
		yield return new WaitForSeconds(0.2f);
		panel.gameObject.SetActive(true);
		stretch.SetActive(false);
		onPanelActive(true);
	}

	private void OnStarupClick(GameObject sender)
	{
		if (CheckStarup())
		{
			// The current star is sent, as the weapon break sends its current level.
			SingletonBehaviour<HttpWrapper>.instance.WuJiangStarup(wuJiang.name, wuJiang.detail.star, OnStatus, null);
		}
	}

	private void UpdateValue()
	{
		LoadValue();
		onPanelActive(true);
		SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
	}

	private void OnStatus(int status)
	{
		if (status == 0)
		{
			// The new values are loaded before the sequence, so the panel already shows them when
			// it comes back.
			LoadValue();
			StartCoroutine(ShowSuccess(delegate
			{
				onPropUpdate();
			}));
		}
		else
		{
			// The message key is built from the status, e.g. 3 gives "wuJiangStarupStatus_3", and
			// is shown for 3 seconds.
			SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("wuJiangStarupStatus_" + status), false, 3f);
		}
	}
}
