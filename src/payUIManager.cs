/*
 * InitOther builds the recharge window from its prefab containers. DoInitShow caches the assets,
 * fetches the gift list, binds the current-level block and the rights page, then opens the pay or
 * VIP page. A purchase goes from CreateBuyOrder to the SDK pay call to OnBought. OnBought
 * refreshes the top bar, both VIP blocks and the opener, and opens a level-up window when the
 * level rose. The rights page keeps its own rightLevel, which the arrow buttons move and
 * BindVipRight redraws. Claiming a level gift rebinds that page and shows the received items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Recharge window: the gift items on sale (paid through an order and the SDK) and the VIP page
/// with the current level, the money still to pay and each level's rights and gift.
/// </summary>
public class payUIManager : UIManager
{
    /// <summary>
    /// Group under which DoInitShow caches the pay item and received-item assets.
    /// </summary>
    private const string groupName = "Pay";

    public UIPanel payPanel;
    public UIPanel vipPanel;

    public PayItemList payItemList;

    public UISprite spVipIcon;
    public UISprite spCurrentLevel1;
    public UISprite spCurrentLevel2;
    public UISprite spNextLevel1;
    public UISprite spNextLevel2;
    public UISprite spRightLevel1;
    public UISprite spRightLevel2;
    public UILabel lbNeedPay;
    public UILabel lbMoney;
    public UISlider moneySlider;
    public GameObject needPayObj;
    public GameObject maxLevel;
    public VIPRightProp vipRight;

    /// <summary>
    /// The opener's refresh action, run after each confirmed purchase and again on close; null
    /// skips it.
    /// </summary>
    private Action onUpdate;
    /// <summary>
    /// The level shown on the rights page, kept between 1 and SysInfo.maxVipLevel by the arrow
    /// handlers.
    /// </summary>
    private int rightLevel;
    /// <summary>
    /// The VIP level before the latest purchase, compared after payment to decide on the level-up
    /// window.
    /// </summary>
    private int oldVipLevel;
    /// <summary>
    /// The received-item view, handed back to ShowReceivedItemView on each claim.
    /// </summary>
    private GameObject viewObj;

    protected override void InitOther()
    {
        this.ShowWindowAni = true;
        this.BackWindowAni = true;
        this.ShowShadow = true;

        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
        List<UIPanel> panels = GetComponent<UIPanelContainer>().panels;
        List<UISlider> sliders = GetComponent<UISliderContainer>().sliders;

        this.payPanel = panels[0];
        this.vipPanel = panels[1];

        this.payItemList = pars[0].AddComponent<PayItemList>();
        this.vipRight = pars[1].AddComponent<VIPRightProp>();
        this.needPayObj = pars[2];
        this.maxLevel = pars[3];

        this.spVipIcon = sprites[0];
        this.spCurrentLevel1 = sprites[1];
        this.spCurrentLevel2 = sprites[2];
        this.spNextLevel1 = sprites[3];
        this.spNextLevel2 = sprites[4];
        this.spRightLevel1 = sprites[5];
        this.spRightLevel2 = sprites[6];

        this.lbNeedPay = labels[0];
        this.lbMoney = labels[1];
        this.moneySlider = sliders[0];

        this.payItemList.OnBtnClick = OnBuyItem;
    }

    /// <summary>
    /// Shows a VIP level with two digit sprites ("ui_com_vip_wenzi" plus the digit); a one-digit
    /// level hides the second. The icon, when given, is the VIP badge, hidden at level 0.
    /// </summary>
    public static void BindVipLevel(int level, UISprite sprite1, UISprite sprite2, UISprite icon)
    {
        // Example: level 7 sets wenzi7 and hides sprite2; level 12 sets wenzi1 on sprite1 and
        // wenzi2 on sprite2.
        if (level < 10)
        {
            sprite1.spriteName = "ui_com_vip_wenzi" + level;
            sprite2.gameObject.SetActive(false);
        }
        else
        {
            sprite1.spriteName = "ui_com_vip_wenzi" + (level / 10);
            sprite2.gameObject.SetActive(true);
            sprite2.spriteName = "ui_com_vip_wenzi" + (level % 10);
            // MakePixelPerfect resizes a sprite to its newly set image, so sprite2 is resized only
            // when shown.
            sprite2.MakePixelPerfect();
        }
        sprite1.MakePixelPerfect();
        if (icon != null)
        {
            icon.gameObject.SetActive(level > 0);
        }
    }

    /// <summary>
    /// pars[0] is the opener's refresh action; a second entry true opens the VIP page.
    /// </summary>
    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        this.onUpdate = pars[0] as Action;
        // A single-entry pars opens the pay page. When pars[1] is present it must be a bool, or
        // the cast throws.
        bool showVip = pars.Length > 1 && (bool)pars[1];

        List<string> assets = new List<string>();
        AddAsset(assets, "ui_item_pay", "ui_win_receiveditemview", "ui_item_receiveditem");
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, delegate()
        {
            SingletonBehaviour<HttpWrapper>.instance.GetGiftList(delegate(List<GiftItem> gifts)
            {
                payItemList.UpdateList(gifts);
                BindVip();
                // The rights page starts at the player's level, or at 1 for VIP 0, because it
                // never goes below 1.
                rightLevel = System.Math.Max(1, SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.VipLevel);
                BindVipRight();
                ShowPage(showVip);
                onFinished();
            }, null);
        }, assets.ToArray());
    }

    public override void AfterReloadValue()
    {
        RefreshValue();
    }

    protected override void DoAfterEnable()
    {
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
    }

    void ShowPage(bool showVip)
    {
        payPanel.gameObject.SetActive(!showVip);
        vipPanel.gameObject.SetActive(showVip);
        if (!showVip)
        {
            payItemList.Reposition();
        }
    }

    void RefreshValue()
    {
        BindVip();
        BindVipRight();
    }

    void BindVip()
    {
        PlayerInfo info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        BindVipLevel(info.VipLevel, spCurrentLevel1, spCurrentLevel2, spVipIcon);
        lbMoney.text = string.Format("{0}/{1}", info.currentMoney, info.nextVipNeedMoney);
        // Progress is currentMoney over nextVipNeedMoney, clamped to 0 through 1. For example, 300
        // of 1000 gives 0.3. A target of zero or less shows a full bar.
        moneySlider.value = info.nextVipNeedMoney > 0 ? Mathf.Clamp01(info.currentMoney / (float)info.nextVipNeedMoney) : 1f;
        // At or above maxVipLevel only the max marker shows, and the next-level sprites are not
        // rebound. Below it, lbNeedPay shows the difference, for example 1000 - 300 = 700, and the
        // next level shown is level + 1.
        if (info.VipLevel >= sysInfo.maxVipLevel)
        {
            needPayObj.SetActive(false);
            maxLevel.SetActive(true);
        }
        else
        {
            needPayObj.SetActive(true);
            maxLevel.SetActive(false);
            lbNeedPay.text = (info.nextVipNeedMoney - info.currentMoney).ToString();
            BindVipLevel(info.VipLevel + 1, spNextLevel1, spNextLevel2, null);
        }
    }

    /// <summary>
    /// The rights page shows one level at a time, from 1 to the highest level.
    /// </summary>
    void BindVipRight()
    {
        VIPLevelGiftItem item = SingletonBehaviour<HttpWrapper>.instance.GetVIPLevelGiftItem(rightLevel);
        BindVipLevel(rightLevel, spRightLevel1, spRightLevel2, null);
        // A level with no gift item hides the rights view rather than leaving the previous level's
        // binding on screen.
        vipRight.gameObject.SetActive(item != null);
        if (item != null)
        {
            vipRight.BindValue(item, OnVipLevelGift);
        }
    }

    void OnVipLevelGift(VIPLevelGiftItem item)
    {
        // 0 not yet reached, 1 to be taken, 2 taken
        if (item.status != 1)
        {
            // Only status 1 sends a claim; clicks on other statuses do nothing.
            return;
        }
        SingletonBehaviour<HttpWrapper>.instance.RewardVIPLevelGift(item.vipLevel, delegate(bool success)
        {
            if (!success)
            {
                return;
            }
            // After a successful claim the top bar refreshes, the rights page is rebound from
            // HttpWrapper and the rewards are shown.
            SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
            BindVipRight();
            viewObj = ReceivedItemView.ShowReceivedItemView(gameObject, viewObj, item.rewardItems, false);
        }, null);
    }

    /// <summary>
    /// A purchase is an order from the server paid through the SDK; the item is delivered only
    /// when the server confirms the order as paid.
    /// </summary>
    void OnBuyItem(GiftItem item)
    {
        // The level is saved before the order is created, so OnBought can tell whether this
        // purchase raised it.
        oldVipLevel = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.VipLevel;
        SingletonBehaviour<HttpWrapper>.instance.CreateBuyOrder(new CreateOrderReq(item.id), delegate(CreateOrderResp resp)
        {
            // The server's order id goes to the SDK pay call, and OnBought is its result callback.
            SingletonBehaviour<HttpWrapper>.instance.pay(item, resp.orderId, OnBought);
        }, null);
    }

    void OnBought(BuyGiftItemResp resp)
    {
        SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
        RefreshValue();
        if (onUpdate != null)
        {
            onUpdate();
        }
        // Only a rise in level opens ui_win_viplevelup, and that window receives the old level.
        if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.VipLevel > oldVipLevel)
        {
            ShowWindow(gameObject, "ui_win_viplevelup", new object[] { oldVipLevel }, true, null);
        }
    }

    public void OnVipBtnClick(GameObject sender)
    {
        ShowPage(true);
    }

    void OnPayBtnClick(GameObject sender)
    {
        ShowPage(false);
    }

    void OnLeftBtnClick(GameObject sender)
    {
        // The arrows step rightLevel by one and stop at 1 and at maxVipLevel. At a bound the click
        // does nothing.
        if (rightLevel <= 1)
        {
            return;
        }
        rightLevel--;
        BindVipRight();
    }

    void OnRightBtnClick(GameObject sender)
    {
        if (rightLevel >= SingletonBehaviour<HttpWrapper>.instance.SysInfo.maxVipLevel)
        {
            return;
        }
        rightLevel++;
        BindVipRight();
    }

    void OnCloseBtnClick(GameObject sender)
    {
        // The opener's refresh also runs on close, whether or not anything was bought.
        if (onUpdate != null)
        {
            onUpdate();
        }
        ReturnBack(gameObject);
    }
}
