/*
 * Runs the buy-power window. On show it fetches the current offer into myResp and fills the
 * labels. While the window is enabled, a coroutine refreshes the countdown each second until power
 * is full. A buy click checks the daily count and the gold balance. It then either warns, opens
 * the pay window or sends the purchase. LoadValue stores the reply, redraws and calls the onUpdate
 * callback passed in on show.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PigeonCoopToolkit.Effects.Trails;

public class buypowerUIManager : UIManager {
	/// <summary>
	/// Milliseconds per power point: 1000*60*6 = 360000, six minutes.
	/// </summary>
	const long reconvertime = 1000 * 60 * 6L;
	public UILabel lbNum;
	public UILabel lbPrice;
	public UILabel lbTips;
	public UIButton btnBuy;
	public GameObject nextObj;
	public GameObject fullObj;
	public GameObject fullHint;
	public UILabel nextTime;
	public UILabel fullTime;

	BuyResp myResp = new BuyResp ();
	Action onUpdate;

	protected override void InitOther () {
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;
		
		var labels = GetComponent<UILabelContainer>().labels;
		var gameObjects = GetComponent<GameObjectContainer>().pars;
		
		
		var buttons = GetComponent<UIButtonContainer>().buttons;
		
		lbNum = labels[0];
		lbPrice = labels[1];
		lbTips = labels[2];
		btnBuy = buttons[0];
		nextObj = gameObjects [0];
		fullObj = gameObjects [1];
		fullHint = gameObjects [2];
		nextTime = labels [3];
		fullTime = labels [4];
	}

	protected override void DoInitShow (object[] pars, Action onFinished)
	{
		// pars[0] is expected to be an Action; LoadValue and UpdateValue invoke it directly.
		onUpdate = pars [0] as Action;
		HttpWrapper.instance.InitBuyPower (resp => {
			myResp = resp;
			InitValue();
			onFinished();
		});
	}

	public override void AfterReloadValue()
	{
		HttpWrapper.instance.InitBuyPower(resp => {
			myResp = resp;
			InitValue();
		});
	}

	protected override void DoAfterEnable()
	{
		Shadow.instance.BindBackgroundClickAction(OnCloseBtnClick);
	}

	protected override void DoEnable ()
	{
		// The coroutine is started by name so DeActive can stop it by the same name.
		StartCoroutine ("ShowPowerTime");
	}

	protected override void DeActive ()
	{
		StopCoroutine ("ShowPowerTime");
	}

	void LoadValue (BuyResp resp) 
	{
		myResp = resp;
		InitValue ();
		onUpdate ();
		FloatView.instance.Show (Localization.instance.Get("buySuccess"), true,
		                         3f);
	}
	
	void InitValue() {
		lbNum.text = myResp.num.ToString();
		lbPrice.text = myResp.price.ToString ();
		int maxCount = HttpWrapper.instance.SysInfo.CurrentVIPBuyCount.pveCount;
		lbTips.text = string.Format (Localization.instance.Get ("buyPower_todayCount"), 
                             maxCount-myResp.buyCount, maxCount);
		// forceEnabled true keeps the button clickable once purchases run out, so OnBuyBtnClick
		// can still show the count message.
		ButtonHelper.SetButtonActive (btnBuy, myResp.buyCount < maxCount, true);
	}

	void UpdateValue () {
		onUpdate ();
		InitValue ();
	}

	IEnumerator ShowPowerTime()
	{
		PlayerInfo info = HttpWrapper.instance.PlayerInfo;
		// info is read once, so the loop sees only changes to that object's fields; when power
		// reaches max it exits and shows the full hint.
		while (info.power < info.maxPower) 
		{
			ShowTime();
			yield return new WaitForSeconds(1);
		}
		
		if (info.power >= info.maxPower) 
		{
			ShowFull();
		}
	}

	void ShowTime() 
	{
		PlayerInfo info = HttpWrapper.instance.PlayerInfo;
		if (info.power >= info.maxPower) 
		{
			return;
		}

		int dirfpower = info.maxPower - info.power;
		long preTime = HttpWrapper.instance.NextPowerTime;
		TimeSpan next = TimeSpan.FromMilliseconds (preTime);
		// Time to full is the next point's wait plus six minutes for each remaining point:
		// maxPower 100, power 97, NextPowerTime 120000 gives 2*360000+120000 = 840000 ms, shown as
		// 00:14:00.
		TimeSpan all = TimeSpan.FromMilliseconds ((dirfpower-1)*reconvertime+preTime);
		nextTime.text = next.ToString();
		fullTime.text = all.ToString ();
		fullHint.SetActive (false);
		nextObj.SetActive (true);
		fullObj.SetActive (true);
	}

	void ShowFull()
	{
		nextObj.SetActive (false);
		fullObj.SetActive (false);
		fullHint.SetActive (true);
	}

	void OnCloseBtnClick(GameObject sender) {
		ReturnBack(gameObject);
	}

	void OnBuyBtnClick(GameObject sender) {
		Localization loc = Localization.instance;
		// The count check comes before the gold check, so an exhausted player gets the count
		// message even without gold.
		if (myResp.buyCount >= HttpWrapper.instance.SysInfo.CurrentVIPBuyCount.pveCount) {
			FloatView.instance.Show (loc.Get ("buypowercountnotenough"), true, 3f);
		} else if (HttpWrapper.instance.PlayerInfo.gold < myResp.price) {
			// buy gold
			Action update = UpdateValue;
			ShowAlertView (loc.Get ("BuyTitle"), loc.Get ("buy_gold"),
          	              loc.Get ("cancel"), null,
					loc.Get ("sure"), () => {
						// UpdateValue is passed to the pay window so this window and the caller
						// can refresh afterwards.
						ShowWindow (gameObject, "ui_win_pay", new object[]{update});
					},false
			);
		} else {
			TDGAItem.OnPurchase("BuyPower", 1, myResp.price);
			HttpWrapper.instance.BuyPower (LoadValue);
		}
	}
}
