/*
 * Runs the buy-silver window. On show it fetches the offer into myResp, fills the labels and hides
 * the success panel. A buy click checks the unlock level, then the daily count, then the gold
 * balance. When all pass, it stops the idle effect and plays a second effect with anm as its
 * callback. anm records the purchase, sends the request and plays a third effect. LoadValue shows
 * the reply's silver amount and multiplier, and OnStretchClick returns to the idle effect.
 */
using UnityEngine;
using System;
using PigeonCoopToolkit.Effects.Trails;

public class buysilverUIManager : UIManager
{
	public UILabel lbNum;
	public UILabel lbPrice;
	public UILabel lbTips;
	public UIButton btnBuy;
	public GameObject goSuccess;
	public GameObject goMultiple;
	public UISprite multiple;
	public UILabel addSilver;
	public UI3DFX fx1;
	public UI3DFX fx2;
	public UI3DFX fx3;
	BuyResp myResp = new BuyResp ();
	Action onUpdate;
	
	protected override void InitOther () {
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;
		
		var labels = GetComponent<UILabelContainer>().labels;
		var sprites = GetComponent<UISpriteContainer>().sprites;
		var gameObjects = GetComponent<GameObjectContainer>().pars;
		var ui3dFxs = GetComponent<UI3DFxContainer>().ui3dFx;
		var buttons = GetComponent<UIButtonContainer>().buttons;
		
		lbNum = labels[0];
		lbPrice = labels[1];
		lbTips = labels[2];
		btnBuy = buttons[0];
		goSuccess = gameObjects [0];
		goMultiple = gameObjects [1];
		multiple = sprites [0];
		addSilver = labels [3];
		fx1 = ui3dFxs [0];
		fx2 = ui3dFxs [1];
		fx3 = ui3dFxs [2];
	}	

	protected override void DoInitShow (object[] pars, Action onFinished)
	{
		onUpdate = pars [0] as Action;
		HttpWrapper.instance.InitBuySilver (resp => {
			myResp = resp;
			InitValue();
			// The success panel starts hidden and is shown only after a purchase reply.
			goSuccess.SetActive(false);
			onFinished();
		});
	}

	public override void AfterReloadValue()
	{
		HttpWrapper.instance.InitBuySilver(resp => {
			myResp = resp;
			InitValue();
		});
	}
	
	protected override void DoShowUI () 
	{
		fx1.Play ();
	}
	
	protected override void DoAfterEnable()
	{
		Shadow.instance.BindBackgroundClickAction(OnCloseBtnClick);
	}

	void LoadValue (BuySilverResp resp) 
	{
		myResp = resp.resp;
		InitValue ();
		goSuccess.SetActive (true);
		// A multiplier of 1 or less hides the badge; 2 selects the sprite "ui_com_2bei".
		if (resp.multiple > 1) {
			goMultiple.SetActive (true);
			multiple.spriteName = string.Format ("ui_com_{0}bei", resp.multiple);
		} else {
			goMultiple.SetActive (false);
		}
		addSilver.text = resp.addSilver.ToString ();
		onUpdate ();
	}

	void InitValue () {
		PlayerInfo playerInfo = HttpWrapper.instance.PlayerInfo;
		var sysInfo = HttpWrapper.instance.SysInfo;
		lbNum.text = myResp.num.ToString ();
		lbPrice.text = myResp.price.ToString ();
		int maxCount = sysInfo.CurrentVIPBuyCount.silverCount;
		lbTips.text = string.Format (Localization.instance.Get ("buySilver_todayCount"), 
                             maxCount-myResp.buyCount, maxCount);
		// The button looks active only when purchases remain and the player level is at least
		// cashcowLevel; forceEnabled keeps it clickable so the click handler can explain why not.
		ButtonHelper.SetButtonActive (btnBuy, myResp.buyCount < maxCount 
		                              && playerInfo.Level >= sysInfo.cashcowLevel , true);
	}

	void UpdateValue () {
		onUpdate ();
		InitValue ();
	}

	/// <summary>
	/// All three effects are stopped before leaving the window.
	/// </summary>
	void OnCloseBtnClick(GameObject sender) {
		fx1.Stop ();
		fx2.Stop ();
		fx3.Stop ();
		ReturnBack(gameObject);
	}

	void OnStretchClick(GameObject sender) {
		// Dismissing the result hides the panel and switches from the result effect back to the
		// idle effect.
		goSuccess.SetActive (false);
		fx3.Stop ();
		fx1.Play ();
	}

	void OnBuyBtnClick(GameObject sender) {
		Localization loc = Localization.instance;
		SysInfo sysInfo = HttpWrapper.instance.SysInfo;
		PlayerInfo player = HttpWrapper.instance.PlayerInfo;
		if (player.Level < sysInfo.cashcowLevel) {
			FloatView.instance.Show (string.Format (loc.Get ("cashcowUnlock"), sysInfo.cashcowLevel), 
			                         true, 3f);
		} else if (myResp.buyCount >= sysInfo.CurrentVIPBuyCount.silverCount) {
			FloatView.instance.Show (loc.Get ("buysilvercountnotenough"), true, 3f);
		} else if (player.gold < myResp.price) {
			// buy gold
			Action update = UpdateValue;
			ShowAlertView (loc.Get ("BuyTitle"), loc.Get ("buy_gold"),
               	              loc.Get ("cancel"), null,
					loc.Get ("sure"), () => {
						ShowWindow (gameObject, "ui_win_pay", new object[]{update});
					},false
			);
		} else {
			fx1.Stop ();
			// If fx2 is already playing, a second click does nothing, which stops a repeat
			// purchase during the effect.
			if (!fx2.IsPlaying) {
				fx2.Play (anm);
			}
		}
	}

	void anm()
	{
		// The purchase is recorded before the request is sent; LoadValue then handles the reply.
		TDGAItem.OnPurchase("BuySilver", 1, myResp.price);
		HttpWrapper.instance.BuySilver (LoadValue);
		if (!fx3.IsPlaying) {
			fx3.Play ();
		}
	}
}
