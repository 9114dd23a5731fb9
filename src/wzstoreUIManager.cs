/*
 * Runs the store window for the "wz" currency: it fetches the item list through HttpWrapper, fills
 * the labels and the item list, and lets the player inspect, buy or refresh items. InitOther wires
 * the controls by fixed index and hooks up page and item clicks. DoInitShow caches the window's
 * assets and then loads the list, and every store reply is shown through initList. ClickOnItem
 * sets currentItem, which the buy confirmation and ShowSuccess read later. Buying and refreshing
 * are each gated by CheckMoney against moneyWZ, and AutoRefresh polls once a second and reloads
 * the list when the tracked refresh time has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class wzstoreUIManager : BaseUIManager
{
	public WangZheStoreItemList storeItemList;
	public UILabel left,typeLabel;
	public UILabel refreshMoney;
	public UILabel nextAutoRefresh;
	public StoreDetailProp detailProp;
	public GameObject successPanel;
	public UI3DFX fx;
	public UISprite frame,typeIcon;
	public UISprite refreshIcon;
	public UILabel nameLabel,countLabel;
	public UIPageTable pageTable;
	
	/// <summary>
	/// Loaded on the first DoInitShow and reused on every later show.
	/// </summary>
	IResTable itemsRes;
	string curType;
	StoreResp storeResp;
	
	/// <summary>
	/// Refresh schedule from HttpWrapper; both initList and AutoRefresh scan it for the first entry
	/// whose time is greater than 0.
	/// </summary>
	List<StoreRefreshItem> refreshItems;
	/// <summary>
	/// Set by ClickOnItem; the buy callback and ShowSuccess read it, so the player must pick an
	/// item before buying.
	/// </summary>
	StoreItem currentItem;
	
	protected override void InitOther ()
	{
		resetTopWindow = true;
		
		// Every control comes from these containers by position, so reordering a container's list
		// in the scene binds the fields below to the wrong objects.
		List<UILabel> uilabelContainer = GetComponent<UILabelContainer>().labels;
		List<UISprite> uiSpriteContainer = GetComponent<UISpriteContainer>().sprites;
		List<UI3DFX> ui3dFxContainer = GetComponent<UI3DFxContainer>().ui3dFx;
		List<GameObject> gameObjLists = GetComponent<GameObjectContainer>().pars;
		List<UIPageTable> pageTables = GetComponent<UIPageTableContainer>().pageTables;
		List<ButtonList> buttonLists = GetComponent<ButtonListContainer>().buttonLists;
		
		bottomList = buttonLists[0];
		zhaoXiangHint = gameObjLists[0];
		pvpHint = gameObjLists[1];
		freeLookForHint = gameObjLists[2];
		huoDongHint = gameObjLists[3];
		// The list and detail behaviours are added at runtime to the fifth and sixth GameObjects
		// rather than looked up on them.
		storeItemList = gameObjLists[4].AddComponent<WangZheStoreItemList>();
		
		left = uilabelContainer[0];
		typeLabel = uilabelContainer[1];
		typeIcon = uiSpriteContainer[0];
		
		detailProp = gameObjLists[5].AddComponent<StoreDetailProp>();
		successPanel = gameObjLists[6];
		fx = ui3dFxContainer[0];
		
		frame = uiSpriteContainer[1];
		nameLabel = uilabelContainer[2];
		countLabel = uilabelContainer[3];
		pageTable = pageTables[0];
		
		refreshMoney = uilabelContainer[4];
		refreshIcon = uiSpriteContainer[2];
		nextAutoRefresh = uilabelContainer[5];
		// Page switches and item detail clicks are routed back into OnPageChanged and ClickOnItem.
		pageTable.doOnShow = OnPageChanged;
		
		storeItemList.OnDetailClick = ClickOnItem;
	}
	
	protected override void DoShow3D ()
	{
		SingletonBehaviour<MainSceneLoader>.instance.ShowScene (true);
	}
	
	protected override void DoEnable ()
	{
		base.DoEnable ();
		
		// Lets the top window refresh the currency label through UpdateValue while this window is
		// enabled; DeActive unbinds it by passing null.
		SingletonBehaviour<TopWindowContent>.instance.BindUpdateOther(UpdateValue);
	}
	
	protected override void DeActive ()
	{
		SingletonBehaviour<TopWindowContent>.instance.BindUpdateOther(null);
		StartCoroutine("AutoRefresh");
	}
	
	protected override void DoShowUI ()
	{
		base.DoShowUI ();
		storeItemList.playFx();
	}
	
	protected override void DoInitShow (object[] objs, System.Action onFinished)
	{
		curType = "wz";
		// The refresh schedule is fetched before the asset cache runs its callback, so initList
		// can read it once the list arrives.
		refreshItems = SingletonBehaviour<HttpWrapper>.instance.GetStoreRefreshItemList(curType);
		
		if(itemsRes == null)
		{
			itemsRes = ResTableContainer.Load("item");
		}
		
		List<string> assets = new List<string>();
		
		AddAsset(assets, "ui_win_wzstore_content", "ui_win_receiveditemview", "ui_item_receiveditem");
		
		SingletonBehaviour<ObjectCache>.instance.CacheAssets(null, delegate() {
			detailProp.gameObject.SetActive(false);
			successPanel.SetActive(false);
			
			LoadHint();
			LoadList();
			onFinished();
		}, assets.ToArray());
	}
	
	void LoadList()
	{
		// Each reply replaces storeResp before initList runs, because initList reads refreshMoney
		// from the field rather than from its argument.
		SingletonBehaviour<HttpWrapper>.instance.InitStore(curType, delegate(StoreResp resp) {
			storeResp = resp;
			
			initList(storeResp.items);
		}
		);
	}
	
	void OnPageChanged(int index,GameObject target)
	{
		// Indexes 1 to 3 hand over to the general store window with that store's type key; index 0
		// and any other index keep this window in place.
		switch(index)
		{
		case 1:
			ChangeWindow(this.gameObject,"ui_win_store",new object[]{"yuanbao"},false,null);
			break;
		case 2:
			ChangeWindow(this.gameObject,"ui_win_store",new object[]{"jjc"},false,null);
			break;
		case 3:
			ChangeWindow(this.gameObject,"ui_win_store",new object[]{"gcbz"},false,null);
			break;
		}
	}
	
	IEnumerator AutoRefresh()
	{
		// Tracks only the first entry whose time is positive; if there is none, the loop never
		// runs and the coroutine ends at once.
		StoreRefreshItem tempItem = refreshItems.Find(i => i.time > 0);
		
		while(tempItem != null)
		{
			// Depends on time being lowered by other code; it reloads only once time drops below
			// zero, so at exactly 0 it keeps waiting, and a run of 2, 1, 0, -1 reloads on the
			// fourth check.
			if( tempItem.time< 0)
			{
				LoadList();
				yield break;
			}
			
			yield return new WaitForSeconds(1f);
		}
	}
	
	void initList(List<StoreItem> items)
	{
		PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
		left.text = playerInfo.moneyWZ.ToString();
		// One sprite name serves both the currency icon and the refresh-cost icon, and
		// MakePixelPerfect resizes each to fit its sprite.
		typeIcon.spriteName = refreshIcon.spriteName = "ui_com_wangzhe0";
		typeIcon.MakePixelPerfect();
		refreshIcon.MakePixelPerfect();
		refreshMoney.text = storeResp.refreshMoney.ToString();
		
		Localization localization = Localization.instance;
		
		// With times of -5, 300 and 900, the 300 entry is the first positive one, so the label
		// shows "today" plus its timeStr.
		foreach(StoreRefreshItem item in refreshItems)
		{
			if(item.time > 0)
			{
				nextAutoRefresh.text = localization.Get("today")+item.timeStr;
				break;
			}
		}
		
		// The fallback tests the label's current text, not whether the loop found a match, and it
		// reads refreshItems[0], so it needs at least one entry.
		if(string.IsNullOrEmpty(nextAutoRefresh.text))
		{
			nextAutoRefresh.text = localization.Get("tomorrow")+refreshItems[0].timeStr;
		}
		
		typeLabel.text = Localization.instance.Get("store_type_"+curType);
		
		storeItemList.UpdateList(items);
		storeItemList.Reposition();
		storeItemList.playFx();
		
		StartCoroutine("AutoRefresh"); 
	}
	
	public void ClickOnItem(StoreItem item)
	{
		// A bought item only shows a floating notice; it never opens the detail panel or changes
		// currentItem.
		if(item.isBought)
		{
			SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("storeitemsoldout"),
			                                            true, 3);
			return;
		}
		
		currentItem = item;
		detailProp.gameObject.SetActive(true);
		detailProp.BindValue(item);
	}
	
	void OnconfirmBuyBtnClick(GameObject sender)
	{
		// Checks the full cost, so a price of 50 with a count of 3 is checked as 150 against
		// moneyWZ.
		if (CheckMoney(currentItem.price * currentItem.count))
		{
			TDGAItem.OnUse(curType, currentItem.count);
			// On success the callback shows the success panel and updates the values.
			SingletonBehaviour<HttpWrapper>.instance.buyStoreItem(currentItem.id,currentItem.count, delegate(bool success) {    
			                                                      	if (!success)
			                                                      		return;
			                                                      	ShowSuccess();
			                                                      	
			                                                      	// currentItem is read when the reply arrives, so it
			                                                      	// is whatever item is selected at that moment.
			                                                      	storeItemList.UpdateValue(currentItem);
			                                                      	
			                                                      	SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
			                                                      }
			);
		}
	}
	
	void ShowSuccess()
	{
		detailProp.gameObject.SetActive(false);
		successPanel.SetActive(true);
		
		// The type is the third character from the end of itemId and the star is the last
		// character, so "x412" gives type 4 and star 2; an id shorter than three characters, or a
		// non-digit in either place, makes this throw.
		int tplType = int.Parse(currentItem.itemId.Substring(currentItem.itemId.Length-3,1));
		int tplStar = int.Parse(currentItem.itemId.Substring(currentItem.itemId.Length-1,1));

		nameLabel.text = Localization.instance.Get("fightsoul_" + tplType);
		nameLabel.color = FightSoulHelper.StarColor(tplStar);
		FightSoulHelper.PlayFightSoulFX(fx, tplType, tplStar);
		
		countLabel.text = "x"+currentItem.count;
	}
	
	bool CheckMoney(int price)
	{
		PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
		// Money equal to the price passes; only a price above moneyWZ shows the warning, which
		// names the currency through "store_type_" plus curType.
		if (price > playerInfo.moneyWZ)
		{
			Localization localization = Localization.instance;
			ShowWarning(localization.Get("store_buy_error"),
			            string.Format(Localization.instance.Get("store_buy_error_notEnough"),localization.Get("store_type_"+curType)),
			            localization.Get("sure"), null,false);
			
			return false;
		}
		
		return true;
	}
	
	private List<RewardItem> getRewardItems()
	{
		// Wraps currentItem as a single RewardItem carrying its itemId and count.
		List<RewardItem> items = new List<RewardItem>
		{
			new RewardItem
			{
				itemName = currentItem.itemId,
				count = currentItem.count
			}
		};
		
		return items;
	}
	void UpdateValue()
	{
		left.text = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.moneyWZ.ToString() ;
	}
	void OnDetailCloseClick(GameObject sender)
	{
		detailProp.gameObject.SetActive(false);
	}
	
	void OnStretchClick(GameObject sender)
	{
		OnDetailCloseClick(sender);
	}
	
	void OnSuccessCloseClick(GameObject sender)
	{
		successPanel.SetActive(false);
	}
	
	void OnSureClick(GameObject sender)
	{
		OnSuccessCloseClick(sender);
	}
	
	void OnRefreshBtnClick(GameObject sender)
	{
		// Money is checked before the confirm dialog opens and is not checked again when the
		// player confirms.
		if(CheckMoney(storeResp.refreshMoney))
		{
			Localization localization = Localization.instance;
			
			ShowBuyCountAlertView(localization.Get("tip"),
			              localization.Get("refreshstore"),
			              storeResp.refreshMoney,
			              localization.Get("cancel"), null,
			              localization.Get("sure"),delegate() {
				
				TDGAItem.OnUse(string.Format("RefreshStore_{0}",curType), storeResp.refreshMoney);
				SingletonBehaviour<HttpWrapper>.instance.RefreshStore(curType, delegate(StoreRefreshResp resp) {
					// A failed refresh leaves storeResp and the shown list as they were.
					if(resp.success)
					{
						storeResp = resp.storeResp;
						initList(storeResp.items);
						
						SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
					}
				});
				
			},false,"ui_com_wangzhe0");
		}
		
	}
}
