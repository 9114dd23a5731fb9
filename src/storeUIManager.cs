/*
 * Drives a store window with tabs for the yuanbao, jjc and gcbz currencies, plus a wz tab that
 * opens a separate window instead. DoInitShow picks the store type, caches assets, then sets tab
 * states, hints and the sellable package items. A page change sets curType, fetches the refresh
 * schedule, requests the item list from HttpWrapper and restarts the AutoRefresh timer, and
 * initList draws the response. Buying and refreshing check the balance, log analytics through
 * TDGAItem and call HttpWrapper, updating views in the callback. curType, storeResp and
 * currentItem are shared state that these handlers read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class storeUIManager : BaseUIManager
{
	public StoreItemList storeItemList;
	public UILabel left;
	public UILabel typeLabel;
	public UISprite typeIcon;
	public UILabel refreshMoney;
	public UISprite refreshIcon;
	public UILabel nextAutoRefresh;
	public StoreDetailProp detailProp;
	public PackageItemScrollList packageItemList;
	public UILabel totalSilver;
	public UIPanel sellItemsPanel;
	public UIPageItem yuanbaoTab;
	public UIPageItem jjcTab;
	public UIPageItem gcbzTab;
	public UIPageItem wzTab;
	public UIPageTable pageTable;

	/// <summary>
	/// Store type keys, passed to the HttpWrapper store calls and appended to localization keys
	/// such as store_type_jjc.
	/// </summary>
	public const string TYPE_YUANBAO = "yuanbao";

	public const string TYPE_JJC = "jjc";

	public const string TYPE_GCBZ = "gcbz";

	public const string TYPE_WZ = "wz";

	/// <summary>
	/// Currency sprite names; MoneyIcon returns the same literals for the matching store types.
	/// </summary>
	public const string ICON_YUANBAO = "ui_com_yuanbao1";

	public const string ICON_JJC = "ui_com_rongyu1";

	public const string ICON_GCBZ = "ui_com_shengwang1";

	public const string ICON_WZ = "ui_com_wangzhe0";

	/// <summary>
	/// Item table, loaded once on the first DoInitShow and kept afterwards.
	/// </summary>
	private IResTable itemsRes;

    /// <summary>
    /// Set by DoInitShow and OnPageChanged; MoneyIcon, MoneyVal and every server call read it.
    /// </summary>
    private string curType;

    private StoreResp storeResp;

    /// <summary>
    /// Filled by LoadPackageItems; the sell panel shows and sells exactly these items.
    /// </summary>
    private List<PackageItemInfo> packageItems;

    /// <summary>
    /// Refresh schedule for curType; initList and AutoRefresh read it, and initList needs at least
    /// one entry.
    /// </summary>
    private List<StoreRefreshItem> refreshItems;

    /// <summary>
    /// Set by ClickOnItem; the confirm buy handler and getRewardItems use it.
    /// </summary>
    private StoreItem currentItem;

    /// <summary>
    /// Received-items view, passed back to ShowReceivedItemView on the next purchase and hidden
    /// when another item is clicked.
    /// </summary>
    private GameObject viewObj;

    /// <summary>
    /// Widgets come from container components by fixed index, so each container list's order must
    /// match these assignments; the list, detail and package scripts are added at runtime to pars 4
    /// to 6.
    /// </summary>
    protected override void InitOther()
    {
        this.resetTopWindow = true;
        List<UILabel> labels = base.GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = base.GetComponent<UISpriteContainer>().sprites;
        List<UIPanel> panels = base.GetComponent<UIPanelContainer>().panels;
        List<GameObject> pars = base.GetComponent<GameObjectContainer>().pars;
        List<UIPageItem> pageItems = base.GetComponent<UIPageItemContainer>().pageItems;
        List<UIPageTable> pageTables = base.GetComponent<UIPageTableContainer>().pageTables;
        List<ButtonList> buttonLists = base.GetComponent<ButtonListContainer>().buttonLists;
        this.bottomList = buttonLists[0];
        this.zhaoXiangHint = pars[0];
        this.pvpHint = pars[1];
        this.freeLookForHint = pars[2];
        this.huoDongHint = pars[3];
        this.storeItemList = pars[4].AddComponent<StoreItemList>();
        this.left = labels[0];
        this.typeLabel = labels[1];
        this.typeIcon = sprites[0];
        this.detailProp = pars[5].AddComponent<StoreDetailProp>();
        this.packageItemList = pars[6].AddComponent<PackageItemScrollList>();
        this.totalSilver = labels[2];
        this.sellItemsPanel = panels[0];
        this.yuanbaoTab = pageItems[0];
        this.jjcTab = pageItems[1];
        this.gcbzTab = pageItems[2];
        this.wzTab = pageItems[3];
        this.pageTable = pageTables[0];
        this.refreshMoney = labels[3];
        this.refreshIcon = sprites[1];
        this.nextAutoRefresh = labels[4];
        // Tab changes and item detail clicks route back into this manager.
        this.pageTable.doOnShow = new Action<int, GameObject>(this.OnPageChanged);
        this.storeItemList.OnDetailClick = new Action<StoreItem>(this.ClickOnItem);
    }

    protected override void DoShow3D()
    {
        SingletonBehaviour<MainSceneLoader>.instance.ShowScene(true);
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        // While the window is enabled, top window updates also refresh the balance label; DeActive
        // unbinds this and stops the refresh timer.
        SingletonBehaviour<TopWindowContent>.instance.BindUpdateOther(new Action(this.UpdateValue));
    }

    protected override void DeActive()
    {
        SingletonBehaviour<TopWindowContent>.instance.BindUpdateOther(null);
        base.StopCoroutine("AutoRefresh");
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();
        if (this.packageItems.Count > 0)
        {
            this.packageItemList.Reposition();
        }
    }

    /// <summary>
    /// objs[0], when present, must be a store type string, otherwise yuanbao is used. onFinished
    /// runs only inside the cache callback, after tabs, hints and package items are set.
    /// </summary>
    protected override void DoInitShow(object[] objs, Action onFinished)
    {
        if (objs.Length > 0)
        {
            this.curType = (string)objs[0];
        }
        else
        {
            this.curType = "yuanbao";
        }
        if (this.itemsRes == null)
        {
            this.itemsRes = ResTableContainer.GetResTable("item");
        }
        List<string> toGet = new List<string>();
        this.AddAsset(toGet, new string[]
        {
            "ui_win_store_content",
            "ui_item_package",
            "ui_win_receiveditemview",
            "ui_item_receiveditem"
        });
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(null, delegate
        {
            this.detailProp.gameObject.SetActive(false);
            this.LoadTab();
            this.LoadHint();
            this.LoadPackageItems();
            onFinished();
        }, toGet.ToArray());
    }

    /// <summary>
    /// Any type other than yuanbao or jjc checks the gcbz tab. The jjc, gcbz and wz tabs stay
    /// hidden until the player's level reaches the matching unlock level in SysInfo.
    /// </summary>
    private void LoadTab()
    {
        if (this.curType == "yuanbao")
        {
            this.yuanbaoTab.OnChecked(true);
            this.jjcTab.OnChecked(false);
            this.gcbzTab.OnChecked(false);
        }
        else if (this.curType == "jjc")
        {
            this.yuanbaoTab.OnChecked(false);
            this.jjcTab.OnChecked(true);
            this.gcbzTab.OnChecked(false);
        }
        else
        {
            this.yuanbaoTab.OnChecked(false);
            this.jjcTab.OnChecked(false);
            this.gcbzTab.OnChecked(true);
        }
        PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        this.jjcTab.gameObject.SetActive(playerInfo.Level >= sysInfo.unlockPvpLadderLevel);
        this.gcbzTab.gameObject.SetActive(playerInfo.Level >= sysInfo.unlockLilianLevel);
        this.wzTab.gameObject.SetActive(playerInfo.Level >= sysInfo.unlockWangZheLevel);
    }

    private void LoadPackageItems()
    {
        // Only items whose id starts with item_xiaohao_huanqian are offered for selling; the panel
        // is hidden when there are none.
        this.packageItems = SingletonBehaviour<HttpWrapper>.instance.GetPackageItems((PackageItemInfo item) => item.itemId.StartsWith("item_xiaohao_huanqian"));
        if (this.packageItems.Count > 0)
        {
            this.sellItemsPanel.gameObject.SetActive(true);
            this.packageItemList.UpdateList(this.packageItems, 0);
            // Sum of price times count, e.g. one item at price 50 with count 2 and one at 30 with
            // count 1 give 130.
            int totalPrice = 0;
            using (List<PackageItemInfo>.Enumerator enumerator = this.packageItems.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    PackageItemInfo item = enumerator.Current;
                    totalPrice += item.price * item.count;
                }
            }
            this.totalSilver.text = totalPrice.ToString();
        }
        else
        {
            this.sellItemsPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Asynchronous; the list is redrawn only when the response arrives, and it replaces storeResp.
    /// </summary>
    private void LoadList()
    {
        SingletonBehaviour<HttpWrapper>.instance.InitStore(this.curType, delegate(StoreResp resp)
        {
            this.storeResp = resp;
            this.initList(this.storeResp.items);
        }, null);
    }

    /// <summary>
    /// Indexes 1 to 3 select yuanbao, jjc and gcbz; 4 opens the wz store window and returns without
    /// loading. Any other index keeps the current type and reloads it.
    /// </summary>
    private void OnPageChanged(int index, GameObject target)
    {
        if (index != 1)
        {
            if (index != 2)
            {
                if (index != 3)
                {
                    if (index == 4)
                    {
                        this.ChangeWindow(base.gameObject, "ui_win_wzstore", new object[]
                        {
                            "wz"
                        }, false, null);
                        return;
                    }
                }
                else
                {
                    this.curType = "gcbz";
                }
            }
            else
            {
                this.curType = "jjc";
            }
        }
        else
        {
            this.curType = "yuanbao";
        }
        this.refreshItems = SingletonBehaviour<HttpWrapper>.instance.GetStoreRefreshItemList(this.curType);
        this.LoadList();
        // Stopping first leaves a single timer running after each tab switch.
        base.StopCoroutine("AutoRefresh");
        base.StartCoroutine("AutoRefresh");
    }

    [DebuggerHidden]
    private IEnumerator AutoRefresh()
    {
        StoreRefreshItem nextItem = this.refreshItems.Find((StoreRefreshItem i) => i.time > 0L);
        while (nextItem != null)
        {
            if (nextItem.time < 0L)
            {
                this.LoadList();
                yield break;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Draws balance, refresh cost and the next refresh time, then the items. The label uses the
    /// first entry with a positive time after the today text; with none, it falls back to the first
    /// entry after the tomorrow text.
    /// </summary>
    private void initList(List<StoreItem> items)
    {
        this.left.text = this.MoneyVal.ToString();
        // The refresh cost is checked against the tab's own currency, so both icons use MoneyIcon.
        this.refreshIcon.spriteName = (this.typeIcon.spriteName = this.MoneyIcon);
        this.typeIcon.MakePixelPerfect();
        this.refreshIcon.MakePixelPerfect();
        this.refreshMoney.text = this.storeResp.refreshMoney.ToString();
        this.nextAutoRefresh.text = string.Empty;
        Localization instance = Localization.instance;
        using (List<StoreRefreshItem>.Enumerator enumerator = this.refreshItems.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                StoreRefreshItem item = enumerator.Current;
                if (item.time > 0L)
                {
                    this.nextAutoRefresh.text = instance.Get("today") + item.timeStr;
                    break;
                }
            }
        }
        if (string.IsNullOrEmpty(this.nextAutoRefresh.text))
        {
            this.nextAutoRefresh.text = instance.Get("tomorrow") + this.refreshItems[0].timeStr;
        }
        this.typeLabel.text = Localization.instance.Get("store_type_" + this.curType);
        this.storeItemList.UpdateList(items, 0);
        this.storeItemList.Reposition();
    }

    /// <summary>
    /// Any type other than yuanbao or jjc, wz included, gets the gcbz icon.
    /// </summary>
    private string MoneyIcon
    {
        get
        {
            if (this.curType.Equals("yuanbao"))
            {
                return "ui_com_yuanbao1";
            }
            if (this.curType.Equals("jjc"))
            {
                return "ui_com_rongyu1";
            }
            return "ui_com_shengwang1";
        }
    }

    /// <summary>
    /// Read from PlayerInfo on every access: gold for yuanbao, honor for jjc, popularity for any
    /// other type.
    /// </summary>
    private int MoneyVal
    {
        get
        {
            PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
            if (this.curType.Equals("yuanbao"))
            {
                return playerInfo.gold;
            }
            if (this.curType.Equals("jjc"))
            {
                return playerInfo.honor;
            }
            return playerInfo.popularity;
        }
    }

    /// <summary>
    /// Sold-out items show a 3-second float message and leave currentItem and the detail view
    /// unchanged.
    /// </summary>
    public void ClickOnItem(StoreItem item)
    {
        if (this.viewObj != null)
        {
            if (this.viewObj.activeSelf)
            {
                this.viewObj.SetActive(false);
            }
        }
        if (item.isBought)
        {
            SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("storeitemsoldout"), true, 3f);
            return;
        }
        this.currentItem = item;
        this.detailProp.gameObject.SetActive(true);
        this.detailProp.BindValue(item);
    }

    private void OnconfirmBuyBtnClick(GameObject sender)
    {
        // Total cost is price times count, e.g. price 20 and count 5 need 100 of the tab's
        // currency. Yuanbao buys are logged as purchases, other currencies as use of that
        // currency.
        if (this.CheckMoney(this.currentItem.price * this.currentItem.count))
        {
            if (this.curType.Equals("yuanbao"))
            {
                TDGAItem.OnPurchase(string.Format("BuyStoreItem_{0}", this.currentItem.id), this.currentItem.count, (double)(this.currentItem.price * this.currentItem.count));
            }
            else
            {
                TDGAItem.OnUse(this.curType, this.currentItem.count);
            }
            // On success the callback closes the detail view and shows the received items.
            SingletonBehaviour<HttpWrapper>.instance.buyStoreItem(this.currentItem.id, this.currentItem.count, delegate(bool success)
            {
                if (!success)
                {
                    return;
                }
                this.detailProp.gameObject.SetActive(false);
                // Updates the bought item's entry in the list without fetching the whole store
                // again.
                this.storeItemList.UpdateValue(this.currentItem);
                this.viewObj = ReceivedItemView.ShowReceivedItemView(base.gameObject, this.viewObj, this.getRewardItems(), false);
                SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
            }, null);
        }
    }

    /// <summary>
    /// Checks only against the locally known balance; a price equal to the balance passes. On
    /// failure a warning names the tab's currency and false is returned.
    /// </summary>
    private bool CheckMoney(int price)
    {
        if (price > this.MoneyVal)
        {
            Localization instance = Localization.instance;
            this.ShowWarning(Localization.instance.Get("store_buy_error"), string.Format(Localization.instance.Get("store_buy_error_notEnough"), instance.Get("store_type_" + this.curType)), instance.Get("sure"), null, false);
            return false;
        }
        return true;
    }

    /// <summary>
    /// One-entry reward list built from the bought item for the received-items view.
    /// </summary>
    private List<RewardItem> getRewardItems()
    {
        return new List<RewardItem>
        {
            new RewardItem
            {
                itemName = this.currentItem.itemId,
                count = this.currentItem.count
            }
        };
    }

    private void UpdateValue()
    {
        this.left.text = this.MoneyVal.ToString();
    }

    private void OnDetailCloseClick(GameObject sender)
    {
        this.detailProp.gameObject.SetActive(false);
    }

    private void OnStretchClick(GameObject sender)
    {
        this.OnDetailCloseClick(sender);
    }

    private void OnSellBtnClick(GameObject sender)
    {
        // Selling sends every listed item id in one request.
        if (this.packageItems.Count == 0)
        {
            return;
        }
        PackageSellItems packageSellItems = new PackageSellItems();
        using (List<PackageItemInfo>.Enumerator enumerator = this.packageItems.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                PackageItemInfo item = enumerator.Current;
                packageSellItems.itemIds.Add(item.itemId);
                // Each item's count is logged as used before the request is sent.
                TDGAItem.OnUse(item.itemId, item.count);
            }
        }
        SingletonBehaviour<HttpWrapper>.instance.sellItems(packageSellItems, delegate(bool success)
        {
            // Reloads the sellable items and the top bar whether or not the sale succeeded.
            this.LoadPackageItems();
            SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
        }, null);
    }

    private void OnSellCloseBtnClick(GameObject sender)
    {
        this.sellItemsPanel.gameObject.SetActive(false);
    }

    private void OnRefreshBtnClick(GameObject sender)
    {
        // The balance is checked before the dialog; logging and the refresh request run only when
        // the player confirms.
        if (this.CheckMoney(this.storeResp.refreshMoney))
        {
            Localization instance = Localization.instance;
            this.ShowBuyCountAlertView(instance.Get("tip"), instance.Get("refreshstore"), this.storeResp.refreshMoney, instance.Get("cancel"), null, instance.Get("sure"), delegate
            {
                if (this.curType.Equals("yuanbao"))
                {
                    TDGAItem.OnPurchase(string.Format("RefreshStore_{0}", this.curType), this.storeResp.refreshMoney, 1.0);
                }
                else
                {
                    TDGAItem.OnUse(string.Format("RefreshStore_{0}", this.curType), this.storeResp.refreshMoney);
                }
                SingletonBehaviour<HttpWrapper>.instance.RefreshStore(this.curType, delegate(StoreRefreshResp resp)
                {
                    // A successful refresh replaces storeResp and redraws the list; a failed one
                    // leaves the current list shown.
                    if (resp.success)
                    {
                        this.storeResp = resp.storeResp;
                        this.initList(this.storeResp.items);
                        SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
                    }
                }, null);
            }, false, this.MoneyIcon);
        }
    }
}
