/*
 * Defines protobuf messages for selling and using items, and the package window manager.
 * DoInitShow fetches the player's items, caches the window assets and builds the ALL tab. A tab
 * change refilters allItems into currentItems, sorts it, rebinds the list and selects the first
 * entry. Use and sell send a request; on reply they refresh currentItem from client data and drop
 * it from both lists when none are left. They then either rebuild the view or rebind that one
 * entry.
 */
using Pathfinding.Serialization.JsonFx;
using Pathfinding.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ProtoBuf.ProtoContract()]
public class PackageSellItems
{
    [ProtoBuf.ProtoMember(1, IsRequired = true)]
    public List<string> itemIds;

    /// <summary>
    /// The constructor starts the id list empty rather than null.
    /// </summary>
    public PackageSellItems() 
    {
        itemIds = new List<string>();
    }
}

[ProtoBuf.ProtoContract()]
public class PackageUseItem
{
    [ProtoBuf.ProtoMember(1,IsRequired = true)]
    public string itemId;
    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public int useCount;
}

[ProtoBuf.ProtoContract()]
public class PackageSellItem
{
    [ProtoBuf.ProtoMember(1, IsRequired = true)]
    public string itemId;
    [ProtoBuf.ProtoMember(2, IsRequired = true)]
    public int sellCount;
}


public class packageUIManager : BaseUIManager
{

    public enum ETABTYPE
    {
        ALL=0,
        WUPIN,	
        XIAOHAOPIN,	
        CAILIAO,	
        JIANGHUN,
    }
    #region filed
    public const int PRICE_JIANGHUN = 10000;
    public const int PACKAGE_PAGENUM = 18;
    public const int PACKAGE_ROWNUM = 6;
    public PackageContentList packageContentList;
    public PackageLeftInfoProp leftProp;
    public PackageSellDetailProp sellProp;
    public UIPageTable pageTable;

    /// <summary>
    /// Holds the same PackageItemInfo objects as allItems, so changes made through currentItem show
    /// in both lists.
    /// </summary>
    private List<PackageItemInfo> currentItems = new List<PackageItemInfo>();
    private PackagePlayerItems allItems;
    private PackageItemInfo currentItem;
    /// <summary>
    /// The received-items view from the last sale, reused by the next sale and hidden on
    /// reselection.
    /// </summary>
    private GameObject viewObj;
    ETABTYPE currentType;
    #endregion
    


    /// <summary>
    /// Widgets are found by fixed container index, so the prefab's container order must match these
    /// indices.
    /// </summary>
    protected override void InitOther()
    {
        resetTopWindow = true;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
        List<ButtonList> buttonLists = GetComponent<ButtonListContainer>().buttonLists;
        List<UIPageTable> pageTables = GetComponent<UIPageTableContainer>().pageTables;
        bottomList = buttonLists[0];
        zhaoXiangHint = pars[0];
        pvpHint = pars[1];
        freeLookForHint = pars[2];
        huoDongHint = pars[3];
        packageContentList = pars[4].AddComponent<PackageContentList>();
        leftProp = pars[5].AddComponent<PackageLeftInfoProp>();
        sellProp = pars[6].AddComponent<PackageSellDetailProp>();
        pageTable = pageTables[0];
        pageTable.doOnShow = OnPageChanged;
        packageContentList.OnDetailClick = OnItemClick;
    }

    protected override void DoShow3D()
    {
        MainSceneLoader.instance.ShowScene(true);
    }

    protected override void DoShowUI()
    {
        packageContentList.Reposition();
    }

    protected override void DoInitShow(object[] objs, Action onFinished)
    {
        var assets = new List<string>()
        {
            "ui_win_package_content",
            "ui_win_receiveditemview",
            "ui_item_receiveditem"
        };
        // The item list arrives first and the assets are cached after it, so allItems is set
        // before initInfo reads it and before onFinished runs.
        HttpWrapper.instance.listPackageItems(resp =>
        {
            ObjectCache.instance.CacheAssets(null, () =>
            {
                currentType = ETABTYPE.ALL;
                allItems = resp;
                initInfo();
                //load hint
                LoadHint();
                onFinished();
            }, assets.ToArray());
        });
    }

    void initInfo()
    {
        InitList();
        initLeftInfo();
        sellProp.gameObject.SetActive(false);
    }

    private void InitList()
    {
        switch (currentType)
        {
            case ETABTYPE.ALL:
                // FindAll with an always-true test returns a new list, so sorting currentItems
                // leaves allItems.items in its own order.
                currentItems = allItems.items.FindAll(item => true);
                break;
            case ETABTYPE.CAILIAO:
                currentItems = allItems.items.FindAll(item => item.itemType == DGameConst.ITEM_TYPE_MATERAIL);
                break;
            case ETABTYPE.WUPIN:
                currentItems = allItems.items.FindAll(item => item.itemType == DGameConst.ITEM_TYPE_WUPIN);
                break;
            case ETABTYPE.JIANGHUN:
                currentItems = allItems.items.FindAll(item => item.itemType == DGameConst.ITEM_TYPE_JINGHUA);
                break;
            case ETABTYPE.XIAOHAOPIN:
                // This tab takes every item whose type is none of the three used by the other
                // filtered tabs.
                currentItems = allItems.items.FindAll(item => 
                item.itemType !=  DGameConst.ITEM_TYPE_MATERAIL &&
                item.itemType !=  DGameConst.ITEM_TYPE_WUPIN &&
                item.itemType !=  DGameConst.ITEM_TYPE_JINGHUA
                );
                break;
        }
        SortList();
        packageContentList.UpdateList(currentItems,0);
        packageContentList.Reposition();
    }

    /// <summary>
    /// Each comparer compares y with x, so larger type ranks, colors and counts come first.
    /// </summary>
    private void SortList() 
    {
        Func<PackageItemInfo, PackageItemInfo, int> CompareCount = (x, y) =>
        {
            return y.count.CompareTo(x.count);
        };

        Func<PackageItemInfo, PackageItemInfo, int> CompareColor = (x, y) =>
        {
            var xs = DropHelper.DropColor(x.itemId);
            var ys = DropHelper.DropColor(y.itemId);
            return ys.CompareTo(xs);
        };

        Func<PackageItemInfo, PackageItemInfo, int> CompareType = (x, y) =>
        {
            var xs = GetItemTypeSortValue(x);
            var ys = GetItemTypeSortValue(y);
            return ys.CompareTo(xs);
        };
        
        currentItems.Sort(Sort<PackageItemInfo>.By(CompareType, CompareColor, CompareCount));
        
    }

    /// <summary>
    /// Sort ranks run from souls at 5 down to materials at 0; materials whose id starts with
    /// "skill_" rank 1. JINGHUA and any unlisted type share -1.
    /// </summary>
    private int GetItemTypeSortValue(PackageItemInfo item) 
    {
        switch (item.itemType)
        {
            case DGameConst.ITEM_TYPE_SOUL:
                return 5;
            case DGameConst.ITEM_TYPE_JINGHUA_TIAN:
                return 4;
            case DGameConst.ITEM_TYPE_WUPIN:
                return 3;
            case DGameConst.ITEM_TYPE_XIAOHAO:
                return 2;
            case DGameConst.ITEM_TYPE_MATERAIL:
                if (item.itemId.StartsWith("skill_"))
                    return 1;
                return 0;
            case DGameConst.ITEM_TYPE_JINGHUA:
                return -1;
            default:
                return -1;
        }
    }

    public void OnItemClick(PackageItemInfo item)
    {
        // A received-items view left open by a sale is hidden when the selection changes.
        if (viewObj != null) 
        {
            if (viewObj.activeSelf)
                viewObj.SetActive(false);
        }
        currentItem = item;
        leftProp.BindValue(item);
    }

    private void OnPageChanged(int index, GameObject target)
    {
        // Tab indices 2 to 5 map to the filtered tabs; any other index, including 0 and 1, shows
        // all items.
        switch (index)
        {
            case 2:
                currentType = ETABTYPE.WUPIN;
                break;
            case 3:
                currentType = ETABTYPE.XIAOHAOPIN;
                break;
            case 4:
                currentType = ETABTYPE.CAILIAO;
                break;
            case 5:
                currentType = ETABTYPE.JIANGHUN;
                break;
            default:
                currentType = ETABTYPE.ALL;
                break;
        }
        InitList();
        // Reselects the first item; an empty filtered list hides the detail panel.
        initLeftInfo();
    }
    void OnSellBtnClick(GameObject sender)
    {
        sellProp.gameObject.SetActive(true);
        sellProp.BindValue(currentItem);
    }

    void OnUseBtnClick(GameObject sender)
    {
        // Soul items are not used here. Instead the detail window opens and its level-up runs once
        // the switch completes.
        if (currentItem.itemType == DGameConst.ITEM_TYPE_SOUL) 
        {
            ChangeWindow(sender, "ui_win_wujiangdetail", new object[0], true, () => {
                (SingletonBehaviour<UIController>.instance.uiManager as wujiangdetailUIManager).ClickLevelup();
            });
            return;
        }
        // The count is read before the request: at 1 or below, the last unit is gone and the whole
        // view is rebuilt; otherwise only this entry is rebound.
        var count = currentItem.count;
        TDGAItem.OnUse(currentItem.itemId, 1);
        HttpWrapper.instance.useItem(currentItem.itemId, 1, success =>
        {
            UpdateCurrentItem();
            if (count <= 1)
                initInfo();
            else
            {
                leftProp.BindValue(currentItem);
                packageContentList.UpdateValue(currentItem);
            }
            TopWindowContent.instance.UpdateValue();
        });

    }
    void OnconfirmSellClick(GameObject sender)
    {
        var count = currentItem.count;
        TDGAItem.OnUse(currentItem.itemId,count);
        HttpWrapper.instance.sellItem(currentItem.itemId, sellProp.Total, success =>
        {
            // Proceeds use the price from before the refresh. Example: price 50 and Total 3 give
            // 150.
            var num =  currentItem.price * sellProp.Total;
            UpdateCurrentItem();
            // Selling at least the count held before the request empties the item, so both lists
            // are rebuilt.
            if (sellProp.Total >= count)
                initInfo();
            else
            {
                leftProp.BindValue(currentItem);
                packageContentList.UpdateValue(currentItem);
            }
            viewObj = ReceivedItemView.ShowReceivedItemView(gameObject, viewObj, getRewardItems(num), false);
            TopWindowContent.instance.UpdateValue();
            sellProp.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Updates currentItem in place with CopyFrom, so the shared object in both lists changes. When
    /// none is left, the item is removed from both lists, but currentItem still refers to it until
    /// the next selection.
    /// </summary>
    void UpdateCurrentItem() 
    {
        var http = HttpWrapper.instance;
        if (currentItem.itemId.StartsWith("soul_"))
        {
            // Substring(5) strips the "soul_" prefix before the lookup, and a converted count of
            // zero or less means none is left.
            var _soul = http.transSoulToPackageItem(http.GetWuJiang(currentItem.itemId.Substring(5)));
            if (_soul.count <= 0)
            {
                allItems.items.Remove(currentItem);
                currentItems.Remove(currentItem);
            }
            else
            {
                currentItem.CopyFrom(_soul);
            }
        }
        else 
        {
            var _item = http.GetPackageItem(currentItem.itemId);
            // A null from GetPackageItem is treated as the item being gone.
            if (_item == null)
            {
                allItems.items.Remove(currentItem);
                currentItems.Remove(currentItem);
            }
            else
            {
                currentItem.CopyFrom(_item);
            }
        }

    }

    /// <summary>
    /// Wraps the sale proceeds as one money_silver reward for the received-items view.
    /// </summary>
    private List<RewardItem> getRewardItems(int totalCount)
    {
        var list = new List<RewardItem>()
        {
            new RewardItem()
            {
                itemName = "money_silver",
                count = totalCount
            }
        };
        return list;
    }

    /// <summary>
    /// Selects the first item, or hides the detail panel when currentItems is empty.
    /// </summary>
    public void initLeftInfo() 
    {
        if (currentItems.Count == 0)
        {
            leftProp.gameObject.SetActive(false);
            return;
        }
        leftProp.gameObject.SetActive(true);
        OnItemClick(currentItems[0]);
    }


    void OnsellDetailCloseClick(GameObject sender)
    {
        sellProp.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stretching the panel also closes the sell detail.
    /// </summary>
    void OnStretchClick(GameObject sender)
    {
        OnsellDetailCloseClick(sender);
    }
}
