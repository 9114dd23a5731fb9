/*
 * Notice popup whose label shows the text returned by ResourceManager.LoadNotice. An optional
 * Action passed as the first show parameter runs once the window has closed, whether the close
 * button or a shadow click triggered it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class noticeUIManager : UIManager
{
	public UILabel content;


	void Awake()
	{
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;
		List<UILabel> labels = gameObject.GetComponent<UILabelContainer>().labels;
		content = labels[0];
	}

	Action onCloseAction;
	protected override void DoInitShow(object[] pars, Action onFinished)
	{
		if (pars != null && pars.Length >= 1)
		{
			// The "as" cast leaves onCloseAction null when pars[0] is not an Action, and then
			// closing runs nothing extra.
			onCloseAction = pars[0] as Action;
		}
		BindValue();

		if (onFinished != null)
		{
			onFinished();
		}
	}

	public void BindValue()
	{
		content.text = ResourceManager.instance.LoadNotice();
	}

	void OnCloseBtnClick(GameObject sender)
	{
		// OnClose is passed as the ReturnBack callback, so the caller's action fires after the
		// window has gone back.
		ReturnBack(sender, OnClose);
	}

	void OnClose()
	{
		if (onCloseAction != null)
		{
			onCloseAction();
		}
	}

	protected override void DoAfterEnable()
	{
		Shadow.instance.BindBackgroundClickAction(OnCloseBtnClick);
	}
}
