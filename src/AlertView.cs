/*
 * Drives a single shared confirm dialog. Awake binds labels, objects, sprite, click wrappers and
 * panel from the containers by index, wires both buttons, and starts with the window hidden. The
 * three public Show variants all pass through Show, which fills the text, lifts the panel above
 * the current UI and activates the window. Each variant then sets the buttons and callbacks. Only
 * one callback pair is held at a time, so a new call replaces whatever the open dialog would have
 * run. A click hides the window first and only then runs the callback, so the callback can open
 * the dialog again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 提示框（prefab "alertview"）。容器顺序：
/// labels 0 标题、1 内容、2 取消按钮文字、3 确定按钮文字、4 花费；
/// pars 0 对话框、1 取消按钮、2 确定按钮、3 花费一栏；sprites 0 花费图标；
/// onClickWrappers 0 取消、1 确定；panels 0 对话框的 panel。
/// 点按钮先关闭，再执行对应的回调。
/// </summary>
public class AlertView : SingletonBehaviour<AlertView>
{
	private UILabel title;
	private UILabel content;
	private UILabel cancelLabel;
	private UILabel sureLabel;
	private UILabel costLabel;
	private GameObject window;
	private GameObject cancelBtn;
	private GameObject sureBtn;
	private GameObject cost;
	private UISprite costIcon;
	private UIPanel panel;

	private Action onCancel;
	private Action onSure;

	protected override void Awake()
	{
		base.Awake();
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
		List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
		List<OnClickWrapper> onClicks = GetComponent<OnClickContainer>().onClickWrappers;
		List<UIPanel> panels = GetComponent<UIPanelContainer>().panels;

		title = labels[0];
		content = labels[1];
		cancelLabel = labels[2];
		sureLabel = labels[3];
		costLabel = labels[4];
		window = pars[0];
		cancelBtn = pars[1];
		sureBtn = pars[2];
		cost = pars[3];
		costIcon = sprites[0];
		panel = panels[0];

		onClicks[0].onClick = OnCancelClick;
		onClicks[1].onClick = OnSureClick;

		// Hidden until one of the Show methods runs; the containers' lists must already hold at
		// least as many entries as the indices read above, or the indexing throws.
		window.SetActive(false);
	}

	public void ShowAlertView(string title, string content, string canceltitle, Action OnCancelClickMethod,
		string suretitle, Action OnSureClickMethod, bool is3DFX = false)
	{
		Show(title, content, is3DFX);
		cancelBtn.SetActive(true);
		cancelLabel.text = canceltitle;
		onCancel = OnCancelClickMethod;
		sureLabel.text = suretitle;
		onSure = OnSureClickMethod;
		// The same dialog object is reused, so the cost row is turned off here in case a previous
		// ShowBuyCountAlertView left it on.
		cost.SetActive(false);
	}

	/// <summary>
	/// 只有一个按钮
	/// </summary>
	public void ShowWarning(string title, string content, string btntitle, Action OnBackClickMethod, bool is3DFX = false)
	{
		Show(title, content, is3DFX);
		cancelBtn.SetActive(false);
		// Clearing onCancel keeps a callback from an earlier two-button dialog from staying
		// attached while the cancel button is hidden.
		onCancel = null;
		sureLabel.text = btntitle;
		onSure = OnBackClickMethod;
		cost.SetActive(false);
	}

	public void ShowBuyCountAlertView(string title, string content, int cost, string canceltitle,
		Action OnCancelClickMethod, string suretitle, Action OnSureClickMethod, bool is3DFX = false,
		string iconSpriteName = "ui_com_yuanbao1")
	{
		// ShowAlertView hides the cost row, so the row must be switched back on after that call,
		// not before.
		ShowAlertView(title, content, canceltitle, OnCancelClickMethod, suretitle, OnSureClickMethod, is3DFX);
		this.cost.SetActive(true);
		costLabel.text = cost.ToString();
		costIcon.spriteName = iconSpriteName;
	}

	/// <summary>
	/// 显示在当前窗口和加载遮挡之上；is3DFX 时在界面 3D 特效之前的层
	/// </summary>
	private void Show(string title, string content, bool is3DFX)
	{
		this.title.text = title;
		this.content.text = content;
		UIController controller = SingletonBehaviour<UIController>.instance;
		// With a UIController and uiManager whose offset is 100, the depth becomes 160; without
		// either one it falls back to 60.
		panel.depth = (controller != null && controller.uiManager != null ? controller.CalcDepthOffset() : 0) + 60;
		NGUITools.SetLayer(gameObject, is3DFX ? UIController.Before3DUILayer : UIController.After3DUILayer);
		window.SetActive(true);
		MarkChangedHelper.Reshow(gameObject);
	}

	private void Hide()
	{
		window.SetActive(false);
	}

	private void OnCancelClick(GameObject sender)
	{
		// The callback is read before Hide and run after it, so a callback that opens a new alert
		// is not closed by this click.
		Action action = onCancel;
		Hide();
		if (action != null)
			action();
	}

	private void OnSureClick(GameObject sender)
	{
		Action action = onSure;
		Hide();
		if (action != null)
			action();
	}
}
