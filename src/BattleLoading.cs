/*
 * Shows a full-screen loading overlay above the current UI. ResetShow fades it in with a random
 * tip and then runs the callback, OnLoading drives the progress bar, and Hide fades it out and
 * deactivates it. isShowing stays true from the start of the fade-in until the fade-out completes.
 */
using System.Collections;
using System.Collections.Generic;
using LocalUtils;
using UnityEngine;

public class BattleLoading : SingletonBehaviour<BattleLoading>
{
	private const int fadeFrame = 10;

	private UISprite bar;

	private UIPanel panel;

	private UILabel tip;

	private bool isLoading;

	protected override void Awake()
	{
		base.Awake();
		List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<UIPanel> panels = GetComponent<UIPanelContainer>().panels;
		bar = sprites[0];
		panel = panels[0];
		tip = labels[0];
	}

	public bool isShowing
	{
		get
		{
			return isLoading;
		}
	}

	public void ResetShow(System.Action callback = null)
	{
		StartCoroutine(DoResetShow(callback));
	}

	private IEnumerator DoResetShow(System.Action callback = null)
	{
		// Depth sits 100 above the UI controller's current offset so the overlay draws on top.
		panel.depth = SingletonBehaviour<UIController>.instance.CalcDepthOffset() + 100;
		bar.fillAmount = 0f;
		LocalUtils.Utils.SetChildrenActive(base.gameObject, true);
		isLoading = true;
		IResTable table = ResTableContainer.Get("tips");
		int count = table.GetCol("id").Length;
		// The integer Range excludes its upper bound, so ids from 1 to count minus 1 can be
		// picked.
		int tipId = UnityEngine.Random.Range(1, count);
		tip.text = table.Get(tipId.ToString(), "tip");
		MarkChangedHelper.Reshow(base.gameObject);
		bool fadein = true;
		StartCoroutine(LocalUtils.Utils.NLerp01(fadeFrame, delegate(float t)
		{
			panel.alpha = t;
			if (t == 1f)
			{
				fadein = false;
			}
		}));
		// The callback waits until the fade reports t equal to 1.
		while (fadein)
		{
			yield return null;
		}
		if (callback != null)
		{
			callback();
		}
	}

	public void OnLoading(float percent)
	{
		bar.fillAmount = percent;
	}

	private IEnumerator DoHide()
	{
		yield return StartCoroutine(LocalUtils.Utils.NLerp01(fadeFrame, delegate(float t)
		{
			panel.alpha = 1f - t;
		}));
		isLoading = false;
		LocalUtils.Utils.SetChildrenActive(base.gameObject, false);
	}

	public void Hide()
	{
		StartCoroutine(DoHide());
	}
}
