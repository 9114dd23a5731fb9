/*
 * Shows the player's silver, gold, power and max power in a top bar and sends its add buttons to
 * purchase windows. Awake takes the labels, buttons and panel from their containers by index and
 * subscribes to message 134, so each such message runs UpdateValue. UpdateValue counts each label
 * up over one second with its own coroutine, sets any drop directly, and then calls the callback
 * bound by BindUpdateOther. Show moves the bar onto a UI layer just under the caller's depth and
 * starts powerAdd. Hide moves the bar to a hidden layer, stops powerAdd and drops the callback.
 * CheckSilver, CheckGold and CheckPower return false and offer a purchase alert when the player
 * has too little.
 */
using System;
using System.Collections;
using UnityEngine;

public class TopWindowContent : SingletonBehaviour<TopWindowContent>
{
	private const int UNLOCKADDSILVERLEVEL = 12;
	
	private UIPanel panel;
	
	private UILabel silver;
	
	private UILabel gold;
	
	private UILabel power;
	
	private UILabel maxPower;
	
	private OnClickWrapper onAddSilverClick;
	
	private OnClickWrapper onAddGoldClick;
	
	private OnClickWrapper onAddPowerClick;
	
	private Action onUpdateOther;
	
	private IEnumerator silverCount, goldCount, powerCount, maxPowerCount;
	
	protected override void Awake()
	{
		base.Awake();
		// The container order is fixed: labels 0 to 3 are silver, gold, power and max power, click
		// wrappers 0 to 2 are the add buttons, and panel 0 is the panel whose depth Show sets.
		var labelContainer = GetComponent<UILabelContainer>().labels;
		var onClickContainer = GetComponent<OnClickContainer>().onClickWrappers;
		var panelContainer = GetComponent<UIPanelContainer>().panels;
		silver = labelContainer[0];
		gold = labelContainer[1];
		power = labelContainer [2];
		maxPower = labelContainer [3];
		onAddSilverClick = onClickContainer[0];
		onAddGoldClick = onClickContainer[1];
		onAddPowerClick = onClickContainer[2];
		panel = panelContainer [0];
		MsgCenterT<int>.instance.Subscribe(134, PlayerInfoChanged);
	}
	
	public void Init()
	{
		// The bar stays hidden but all its children are active, so a later Show only has to change
		// the layer.
		LocalUtils.Utils.SetLayer(gameObject, LayerManager.NoShow);
		LocalUtils.Utils.SetChildrenActive(gameObject, true);
	}

	private void PlayerInfoChanged(object obj)
	{
		UpdateValue();
	}

	public void Show(bool before3D, int depth)
	{
		if (before3D) {
			Show(LayerManager.Before3DUILayer, depth);
		} else {
			Show(LayerManager.After3DUILayer, depth);
		}
	}
	
	private void Show(int layer, int depth)
	{
		LocalUtils.Utils.SetLayer(gameObject, layer);
		MarkChangedHelper.ResetAnchor(gameObject);
		// The panel sits one level below the given depth, so depth 10 gives panel depth 9.
		panel.depth = depth - 1;
		// The coroutine is started by name so that Hide can stop it with the same string.
		StartCoroutine("powerAdd");
	}
	
	public void Hide()
	{
		// The callback is cleared here, so a caller must bind it again after the next Show.
		onUpdateOther = null;
		LocalUtils.Utils.SetLayer(gameObject, LayerManager.NoShow);
		StopCoroutine("powerAdd");
	}
	
	public void BindUpdateOther(Action updateOther)
	{
		onUpdateOther = updateOther;
	}
	
	public void BindValue()
	{
		// These values are set without animation. SetCount later parses this text as its starting
		// value, so each label must hold a plain integer before UpdateValue runs.
		var player = HttpWrapper.instance.PlayerInfo;
		silver.text = player.silver.ToString();
		gold.text = player.gold.ToString();
		power.text = player.power.ToString();
		maxPower.text = player.maxPower.ToString();
		onAddSilverClick.onClick = AddSilver;
		onAddGoldClick.onClick = AddGold;
		onAddPowerClick.onClick = AddPower;
	}
	
	public void UpdateValue()
	{
		var player = HttpWrapper.instance.PlayerInfo;
		SetCount(silver, player.silver, ref silverCount);
		SetCount(gold, player.gold, ref goldCount);
		SetCount(power, player.power, ref powerCount);
		SetCount(maxPower, player.maxPower, ref maxPowerCount);
		if (onUpdateOther != null) {
			onUpdateOther();
		}
	}
	
	/// <summary>
	/// A count still running for the label is stopped first, so it cannot overwrite the new value.
	/// </summary>
	private void SetCount(UILabel lb, long value, ref IEnumerator count)
	{
		if (count != null) {
			StopCoroutine(count);
			count = null;
		}
		// Only increases are animated. With the label at "100", a value of 250 counts up, while a
		// value of 80 is set at once.
		if (value > long.Parse(lb.text)) {
			count = AddCount(lb, value);
			StartCoroutine(count);
		} else {
			lb.text = value.ToString();
		}
	}
	
	private IEnumerator AddCount(UILabel lb, long finalCount)
	{
		var lastTime = Time.realtimeSinceStartup;
		var during = (float)1;
		var startCount = long.Parse(lb.text);
		// Halfway through a count from 100 to 250, the rate is 0.5 and the label shows about 175.
		// After the loop, the exact final value is written.
		while (Time.realtimeSinceStartup - lastTime < during) {
			var currentTime = Time.realtimeSinceStartup - lastTime;
			var rate = (float)(currentTime)/during;
			var currentCount = LocalUtils.Animations.MyTween.Linear(startCount, finalCount, Mathf.Clamp01(rate));
			// This stops the shown number from dropping below its starting value.
			if (currentCount < startCount) {
				currentCount = startCount;
			}
			lb.text = ((long)(currentCount)).ToString();
			yield return null;
		}
		lb.text = finalCount.ToString();
	}
	
	private IEnumerator powerAdd()
	{
		var player = HttpWrapper.instance.PlayerInfo;
		// The loop runs while power is below max power and refreshes the label from the shared
		// PlayerInfo after each wait.
		while (player.power < player.maxPower) {
			var nextPowerTime = HttpWrapper.instance.NextPowerTime;
			var time = TimeSpan.FromMilliseconds(nextPowerTime);
			yield return new WaitForSeconds(time.Seconds);
			power.text = player.power.ToString();
		}
	}
	
	public void AddSilver(GameObject sender)
	{
		// The buy-silver window opens only if CheckStatusHelper allows it.
		if (!CheckStatusHelper.CheckAddSilver()) {
			return;
		}
		// UpdateValue is passed to the window as its callback.
		Action cb = UpdateValue;
		SingletonBehaviour<UIController>.instance.uiManager.ShowWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_buysilver", new object[]{cb}, true, null);
	}
	
	public void AddPower(GameObject sender)
	{
		Action cb = UpdateValue;
		SingletonBehaviour<UIController>.instance.uiManager.ShowWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_buypower", new object[]{cb}, true, null);
	}
	
	public void AddGold(GameObject sender)
	{
		Action cb = UpdateValue;
		SingletonBehaviour<UIController>.instance.uiManager.ShowWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_pay", new object[]{cb}, true, null);
	}
	
	public void VIPRight(GameObject sender)
	{
		Action cb = UpdateValue;
		SingletonBehaviour<UIController>.instance.uiManager.ShowWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_pay", new object[]{cb, true}, true, null);
	}
	
	public bool CheckSilver(int needSilver)
	{
		var localization = Localization.instance;
		if (HttpWrapper.instance.PlayerInfo.silver < needSilver) {
			// Cancel has no action. Confirm goes through AddSilver, including its status check.
			SingletonBehaviour<UIController>.instance.uiManager.ShowAlertView(localization.Get("BuyTitle"), localization.Get("buy_silver"), localization.Get("cancel"), null, localization.Get("sure"), () => {
				AddSilver(gameObject);
			}, false);
			return false;
		}
		return true;
	}
	
	public bool CheckGold(int needGold)
	{
		var localization = Localization.instance;
		var player = HttpWrapper.instance.PlayerInfo;
		if (player.gold < needGold) {
			SingletonBehaviour<UIController>.instance.uiManager.ShowAlertView(localization.Get("BuyTitle"), localization.Get("buy_gold"), localization.Get("cancel"), null, localization.Get("sure"), () => {
				AddGold(gameObject);
			}, false);
			return false;
		}
		return true;
	}
	
	public bool CheckPower(int needPower)
	{
		var localization = Localization.instance;
		if (HttpWrapper.instance.PlayerInfo.power < needPower) {
			SingletonBehaviour<UIController>.instance.uiManager.ShowAlertView(localization.Get("BuyTitle"), localization.Get("buy_power"), localization.Get("cancel"), null, localization.Get("sure"), () => {
				AddPower(gameObject);
			}, false);
			return false;
		}
		return true;
	}
}
