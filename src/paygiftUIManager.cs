/*
 * Drives a tabbed store window with six pages: first-pay gift, month card, pay gifts, VIP gift,
 * growth fund and gift code. InitOther wires the serialized containers into fields and list
 * callbacks. DoInitShow picks the starting tab, caches prefabs and then runs RefreshValue and
 * ShowSelected. Each tab change or top-bar update calls RefreshValue, which requests data only for
 * the current tab, binds the reply into its panel, and then refreshes the red-dot hints and the
 * bottom tab bar. Claim buttons send a reward request, rebind the reply, update the top bar and
 * open a received-items view kept in viewObj.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LocalModels.Bean;

public class paygiftUIManager : UIManager
{
    /// <summary>
    /// Tab identifiers. Their integer values 0 to 5 are stored in currentIndex and are also
    /// compared with bottom-bar button indices in chooseObj, so the order of the buttons must
    /// follow this order.
    /// </summary>
    public enum EPayGift
    {
        FirstPayGift,
        MonthCard,
        PayGift,
        VipGift,
        GrowthFund,
        GiftCode
    }

    /// <summary>
    /// Cache group that DoInitShow loads this window's prefabs under.
    /// </summary>
    private const string groupName = "PayGift";

    public UIPanel payGiftPanel;
    public UIPanel monthCardPanel;
    public UIPanel firstPayGiftPanel;
    public UIPanel vipGiftPanel;
    public UIPanel giftCodePanel;
    public UIPanel growthFundPanel;

    public UI3DFX payGiftFX1;
    public UI3DFX monthCardFX1;
    public UI3DFX monthCardFX2;
    public UI3DFX monthCardFX3;
    public UI3DFX firstPayGiftFX1;
    public UI3DFX firstPayGiftFX2;
    public UI3DFX vipGiftFX1;
    public UI3DFX vipGiftFX2;
    public UI3DFX vipGiftFX3;

    public ButtonList bottomList;

    public PayGiftList scrollViewPayGift;
    public UI3DFX jiantoushang;
    public UI3DFX jiantouxia;

    public List<PayGiftItemRewardProp> rewards;
    public UIButton btnLingqu;
    public UILabel lbBtn;
    public GameObject xufei;
    public UILabel remainDay;

    public UIGrid gridFirstPay;
    public UIButton btnGetFirstPay;
    public UISprite btnIcon;

    public UILabel vipLevel;
    public List<PayGiftItemRewardProp> vipRewards;
    public UIButton btnVipLingqu;
    public UISprite vipBtnIcon;

    public UIInput input;

    public GrowthFundList growthFundList;
    public UILabel fundTotal;
    public UILabel fundDesp;
    public UI3DFX fundFx;

    public GameObject payGiftHint;
    public GameObject monthCardHint;
    public GameObject firstPayGiftHint;
    public GameObject vipGiftHint;
    public GameObject growthFundHint;

    /// <summary>
    /// Latest server replies, one per tab. Each is replaced when its tab is refreshed or its reward
    /// is claimed.
    /// </summary>
    private PayGiftResp payGiftResp;
    private MonthCardResp monthCardResp;
    private FirstPayGiftResp firstPayGiftResp;
    private VIPGiftResp vipGiftResp;
    /// <summary>
    /// Created up front because InitGrowthFund copies each reply into this same instance instead of
    /// replacing it.
    /// </summary>
    private GrowthFundResp growthFundResp = new GrowthFundResp();

    /// <summary>
    /// True until the first RefreshMonthCard reply arrives. It makes InitMonthCard issue a
    /// follow-up refresh request.
    /// </summary>
    private bool refreshMonthCard = true;

    /// <summary>
    /// Set once the first-pay reward grid has been filled, so later binds only update the claim
    /// button.
    /// </summary>
    private bool isFirstPayGridInited;

    /// <summary>
    /// Passed to ButtonList.ForeachEnable. It is true on the first LoadTab call and is cleared by
    /// chooseObj.
    /// </summary>
    private bool initButtonList = true;
    /// <summary>
    /// Index of the visible tab as an EPayGift value. It starts at 0, which is FirstPayGift.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// Most recent received-items view. It is handed back to ShowReceivedItemView on each claim and
    /// hidden when the tab changes.
    /// </summary>
    private GameObject viewObj;

    /// <summary>
    /// Gift key used both to request the growth fund state and to look up its price.
    /// </summary>
    private const string GrowthFund_Key = "item_growthfund_198";

    /// <summary>
    /// Fills every field from the component containers by fixed index, so the prefab's container
    /// arrays must keep this exact order. It also adds the list and reward components at runtime
    /// and hooks the pay-gift claim and growth-fund detail callbacks.
    /// </summary>
    protected override void InitOther ()
    {
        resetTopWindow = true;

        var labels = GetComponent<UILabelContainer> ().labels;
        var sprites = GetComponent<UISpriteContainer> ().sprites;
        var panels = GetComponent<UIPanelContainer> ().panels;
        var pars = GetComponent<GameObjectContainer> ().pars;
        var ui3dFxContainer = GetComponent<UI3DFxContainer> ();
        var btnContainer = GetComponent<UIButtonContainer> ();
        var gridContainer = GetComponent<UIGridContainer> ();
        var inputContainer = GetComponent<UIInputContainer> ();
        var buttonlistContainer = GetComponent<ButtonListContainer>().buttonLists;

        payGiftPanel = panels[0];
        monthCardPanel = panels[1];
        firstPayGiftPanel = panels[2];
        vipGiftPanel = panels[3];
        giftCodePanel = panels[4];
        growthFundPanel = panels[5];

        payGiftFX1 = ui3dFxContainer.ui3dFx[0];
        monthCardFX1 = ui3dFxContainer.ui3dFx[1];
        monthCardFX2 = ui3dFxContainer.ui3dFx[2];
        monthCardFX3 = ui3dFxContainer.ui3dFx[3];
        firstPayGiftFX1 = ui3dFxContainer.ui3dFx[4];
        firstPayGiftFX2 = ui3dFxContainer.ui3dFx[5];
        vipGiftFX1 = ui3dFxContainer.ui3dFx[6];
        vipGiftFX2 = ui3dFxContainer.ui3dFx[7];
        vipGiftFX3 = ui3dFxContainer.ui3dFx[8];

        // The pay-gift scroll view and the two arrow effects that InitPayGift starts playing.
        scrollViewPayGift = pars [0].AddComponent<PayGiftList> ();
        jiantoushang = ui3dFxContainer.ui3dFx [9];
        jiantouxia = ui3dFxContainer.ui3dFx [10];
        // Four fixed month-card reward slots. BindMonthCard hides any slot without a reward.
        rewards = new List<PayGiftItemRewardProp> () { 
            pars[1].AddComponent<PayGiftItemRewardProp>()  , 
            pars[2].AddComponent<PayGiftItemRewardProp>()  ,
            pars[3].AddComponent<PayGiftItemRewardProp>()  ,
            pars[4].AddComponent<PayGiftItemRewardProp>() 

        };
        btnLingqu = btnContainer.buttons [0];
        lbBtn = labels [0];
        xufei = pars [5];
        remainDay = labels [1];


        gridFirstPay = gridContainer.grids [0];
        btnGetFirstPay = btnContainer.buttons [1];
        btnIcon = sprites [0];

        vipLevel = labels [2];
        // Four fixed VIP reward slots, bound the same way by BindVIPGift.
        vipRewards = new List<PayGiftItemRewardProp> () { 
            pars[6].AddComponent<PayGiftItemRewardProp>()  , 
            pars[7].AddComponent<PayGiftItemRewardProp>()  ,
            pars[8].AddComponent<PayGiftItemRewardProp>()  ,
            pars[9].AddComponent<PayGiftItemRewardProp>() 

        };
        btnVipLingqu = btnContainer.buttons [2];
        vipBtnIcon = sprites [1];
        payGiftHint = pars [10];
        monthCardHint = pars [11];
        firstPayGiftHint = pars [12];
        vipGiftHint = pars [13];
        growthFundHint = pars [14];
        input = inputContainer.inputs [0];
        bottomList = buttonlistContainer [0];

        growthFundList = pars [15].AddComponent<GrowthFundList> ();
        fundTotal = labels [3];
        fundDesp = labels [4];
        fundFx = ui3dFxContainer.ui3dFx [11];


        // init scrollview payGift
        scrollViewPayGift.OnBtnClick = OnGetBtnClick;
        growthFundList.OnDetailClick = OnGrowthFundItemClick;
    }

    protected override void DoEnable ()
    {
        // Makes top-bar updates re-run RefreshValue while the window is enabled. DeActive unbinds
        // it by passing null.
        SingletonBehaviour<TopWindowContent>.instance.BindUpdateOther (RefreshValue);
    }

    protected override void DeActive ()
    {
        SingletonBehaviour<TopWindowContent>.instance.BindUpdateOther (null);
    }

    /// <summary>
    /// Keeps the default FirstPayGift tab only when the first-pay gift is offered; otherwise it
    /// opens on MonthCard. Panels are shown and data is requested only after the prefabs used by
    /// the lists and reward views have been cached, and onFinished is called last.
    /// </summary>
    protected override void DoInitShow (object[] pars, Action onFinished)
    {
        if (!SingletonBehaviour<HttpWrapper>.instance.ShowFirstPayGift())
        {
            currentIndex = (int)EPayGift.MonthCard;
        }

        List<string> assets = new List<string>();
        AddAsset(assets, "ui_item_paygift", "ui_item_paygift_reward",
                 "ui_win_receiveditemview", "ui_item_receiveditem", "ui_item_growthfund");

        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null,
            delegate()
            {
                RefreshValue();
                ShowSelected();
                onFinished();
            },
            assets.ToArray());
    }
    

    /// <summary>
    /// Re-requests the current tab's data after values are reloaded.
    /// </summary>
    public override void AfterReloadValue ()
    {
        RefreshValue();
    }

    #region change page event

    /// <summary>
    /// Ignores clicks on the tab already shown. Otherwise it switches panels first and then
    /// requests the new tab's data. The pay-gift list is repositioned because its panel has just
    /// been activated. Any open received-items view is hidden so it does not carry over to the new
    /// tab.
    /// </summary>
    void OnPageChanged(int index)
    {
        if (currentIndex == index) return;
        currentIndex = index;
        ShowSelected();
        RefreshValue();

        if (currentIndex == (int)EPayGift.PayGift)
        {
            scrollViewPayGift.Reposition();
        }
        if(viewObj != null)
        {
            if(viewObj.activeSelf == true)
            {
                viewObj.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Decides per bottom-bar button name whether it is shown. The VIP, first-pay and pay-gift
    /// buttons follow the HttpWrapper checks, and any other name is always shown. chooseObj is
    /// passed as the callback that restyles the buttons.
    /// </summary>
    void LoadTab()
    {
        var wrapper = SingletonBehaviour<HttpWrapper>.instance;

        bottomList.ForeachEnable(est =>
        {
            string btnName = est;
            switch (btnName)
            {
                case "vip":
                    return wrapper.ShowVIP();
                case "firstpaygift":
                    return wrapper.ShowFirstPayGift();
                case "paygift":
                    return wrapper.ShowPayGift();
            }
            return true;
        }, chooseObj,initButtonList);

    }


    /// <summary>
    /// Clears initButtonList, then restyles every visible candidate button. The button whose array
    /// index equals currentIndex gets the selected sprite, a warm text colour and a running effect.
    /// Every other visible button gets the normal sprite, a pale colour and a stopped effect. Each
    /// button must have the sprite as child 1 and the label as child 2.
    /// </summary>
    void chooseObj() 
    {
        if (initButtonList == true)
        {
            initButtonList = false;
        }
        for (int i = 0; i < bottomList.candiStatus.Length; i++)
        {
            if (bottomList.candiStatus[i] == true)
            {
                Transform obj = bottomList.candiButtons[i];
                UI3DFX ui3dfx = obj.gameObject.GetComponent<UI3DFX>();
                UISprite icon = (obj.GetChild(1)).GetComponent<UISprite>();
                UILabel text = (obj.GetChild(2)).GetComponent<UILabel>();
                if (i == currentIndex)
                {
                    icon.spriteName = "ui_main_xiatubiao2";
                    text.color = new Color(255 / 255f, 235 / 255f, 156 / 255f);
                    if (!ui3dfx.IsPlaying)
                    {
                        ui3dfx.Play();
                    }
                }
                else
                {
                    icon.spriteName = "ui_main_xiatubiao1";
                    text.color = new Color(242 / 255f, 242 / 255f, 1);
                    ui3dfx.Stop();
                }
            }
        }
    }

    /// <summary>
    /// The six click handlers below only map their bottom-bar button to an EPayGift value for
    /// OnPageChanged.
    /// </summary>
    void OnfirstpaygiftClick(GameObject sender)
    {
               OnPageChanged ((int)EPayGift.FirstPayGift);       
    }

    void OnmonthcardClick(GameObject sender)
    {
               OnPageChanged ((int)EPayGift.MonthCard);     
    }

    void OnpaygiftClick(GameObject sender)
    {
               OnPageChanged ((int)EPayGift.PayGift);       
    }

    void OnvipClick(GameObject sender)
    {
               OnPageChanged ((int)EPayGift.VipGift);       
    }

    void OngiftcodeClick(GameObject sender)
    {
               OnPageChanged ((int)EPayGift.GiftCode);     
    }

    void OngrowthfundClick(GameObject sender)
    {
               OnPageChanged ((int)EPayGift.GrowthFund);       
    }
    #endregion

    #region RefreshValue

    /// <summary>
    /// Activates exactly one of the six panels for currentIndex and starts that tab's effects. The
    /// gift-code tab has no effects to start.
    /// </summary>
    void ShowSelected()
    {
        if (currentIndex == (int)EPayGift.GiftCode)
        {
            firstPayGiftPanel.gameObject.SetActive(false);
            monthCardPanel.gameObject.SetActive(false);
            payGiftPanel.gameObject.SetActive(false);
            vipGiftPanel.gameObject.SetActive(false);
            giftCodePanel.gameObject.SetActive(true);
            growthFundPanel.gameObject.SetActive(false);
        }
        else if (currentIndex == (int)EPayGift.PayGift)
        {
            firstPayGiftPanel.gameObject.SetActive(false);
            monthCardPanel.gameObject.SetActive(false);
            payGiftPanel.gameObject.SetActive(true);
            vipGiftPanel.gameObject.SetActive(false);
            giftCodePanel.gameObject.SetActive(false);
            growthFundPanel.gameObject.SetActive(false);
            payGiftFX1.Play();
        }
        else if (currentIndex == (int)EPayGift.MonthCard)
        {
            firstPayGiftPanel.gameObject.SetActive(false);
            monthCardPanel.gameObject.SetActive(true);
            payGiftPanel.gameObject.SetActive(false);
            vipGiftPanel.gameObject.SetActive(false);
            giftCodePanel.gameObject.SetActive(false);
            growthFundPanel.gameObject.SetActive(false);
            monthCardFX1.Play();
            monthCardFX2.Play();
            monthCardFX3.Play();
        }
        else if (currentIndex == (int)EPayGift.FirstPayGift)
        {
            firstPayGiftPanel.gameObject.SetActive(true);
            monthCardPanel.gameObject.SetActive(false);
            payGiftPanel.gameObject.SetActive(false);
            vipGiftPanel.gameObject.SetActive(false);
            giftCodePanel.gameObject.SetActive(false);
            growthFundPanel.gameObject.SetActive(false);
            firstPayGiftFX1.Play();
            firstPayGiftFX2.Play();
        }
        else if (currentIndex == (int)EPayGift.VipGift)
        {
            firstPayGiftPanel.gameObject.SetActive(false);
            monthCardPanel.gameObject.SetActive(false);
            payGiftPanel.gameObject.SetActive(false);
            vipGiftPanel.gameObject.SetActive(true);
            giftCodePanel.gameObject.SetActive(false);
            growthFundPanel.gameObject.SetActive(false);
            vipGiftFX1.Play();
            vipGiftFX2.Play();
            vipGiftFX3.Play();
        }
        else if (currentIndex == (int)EPayGift.GrowthFund)
        {
            firstPayGiftPanel.gameObject.SetActive(false);
            monthCardPanel.gameObject.SetActive(false);
            payGiftPanel.gameObject.SetActive(false);
            vipGiftPanel.gameObject.SetActive(false);
            giftCodePanel.gameObject.SetActive(false);
            growthFundPanel.gameObject.SetActive(true);

            fundFx.Play();
        }
    }

    #region pay gift
    /// <summary>
    /// Requests the pay-gift list. On reply it stores and binds the list, then starts each arrow
    /// effect only if it is not already playing.
    /// </summary>
    void InitPayGift()
    {
        SingletonBehaviour<HttpWrapper>.instance.PayGift(
            delegate(PayGiftResp resp)
            {
                payGiftResp = resp;
                BindPayGift();
                if (!jiantoushang.IsPlaying) { jiantoushang.Play(); }
                if (!jiantouxia.IsPlaying) { jiantouxia.Play(); }
            }, null);
    }

    void BindPayGift()
    {
        scrollViewPayGift.UpdateList(payGiftResp.payGifts);
    }

    #endregion
    #region month card

    /// <summary>
    /// Binds the InitMonthCard reply at once. While refreshMonthCard is still true it also asks for
    /// RefreshMonthCard and binds that reply too. The flag is cleared only in the second callback,
    /// so every call made before that reply arrives issues another refresh.
    /// </summary>
    void InitMonthCard()
    {
        SingletonBehaviour<HttpWrapper>.instance.InitMonthCard(
            delegate(MonthCardResp resp)
            {
                monthCardResp = resp;

                BindMonthCard();
                
                if(refreshMonthCard)
                {
                    SingletonBehaviour<HttpWrapper>.instance.RefreshMonthCard(
                        delegate(MonthCardResp newResp) 
                        {
                            monthCardResp = newResp;
                            BindMonthCard();
                            refreshMonthCard = false;
                        }, null);
                }
                
            }, null);
    }

    /// <summary>
    /// Fills reward slots in order. For example, with three rewards, slots 0 to 2 are shown and
    /// slot 3 is hidden. Rewards beyond the fourth are not shown.
    /// </summary>
    void BindMonthCard()
    {
        for (int i = 0; i < rewards.Count; i++)
        {
            if (i < monthCardResp.rewardItemList.Count)
            {
                rewards[i].gameObject.SetActive(true);
                rewards[i].BindValue(monthCardResp.rewardItemList[i]);
            }
            else
            {
                rewards[i].gameObject.SetActive(false);
            }
        }
        LoadMonthCard();
    }

    /// <summary>
    /// A remainDays value of -1 or less shows the buy label, enables the button and hides the
    /// remaining-days row. For 0 days, the row reads "[ff0000]0[-]/30" in NGUI colour markup and
    /// the enabled button shows the renewal label. For 12 days, it reads "[ffffff]12[-]/30", and
    /// the claim button is enabled only if today's reward has not been received.
    /// </summary>
    void LoadMonthCard()
    {
        Localization localization = Localization.instance;

        if (monthCardResp.remainDays > -1)
        {
            xufei.SetActive(true);
            string daysColor = "ffffff";
            if (monthCardResp.remainDays == 0)
            {
                daysColor = "ff0000";
            }
            remainDay.text = string.Format("[{0}]{1}[-]/30", daysColor, monthCardResp.remainDays);

            if (monthCardResp.remainDays == 0)
            {
                lbBtn.text = localization.Get("monthCard_xufei");
                ButtonHelper.SetButtonActiveExt(btnLingqu, true, false);
            }
            else
            {
                lbBtn.text = localization.Get("monthCard_lingqu");
                ButtonHelper.SetButtonActiveExt(btnLingqu, !monthCardResp.received, false);
            }
        }
        else
        {
            lbBtn.text = localization.Get("monthCard_buy");
            ButtonHelper.SetButtonActiveExt(btnLingqu, true, false);
            xufei.SetActive(false);
        }
    }

    #endregion
    #region first pay gift

    /// <summary>
    /// Requests the first-pay gift state and binds it on reply.
    /// </summary>
    void InitFirstPayGift()
    {
        SingletonBehaviour<HttpWrapper>.instance.FirstPayGift(
            delegate(FirstPayGiftResp resp)
            {
                firstPayGiftResp = resp;

                BindFirstPayGift();

            }, null);
    }

    /// <summary>
    /// Builds the reward grid only on the first bind. It frees any existing children first, walking
    /// backwards so that removing a child does not shift the indices still to visit. Each reward
    /// gets a pooled prefab parented to the grid on the grid's layer, with its detail popup hidden.
    /// Later binds only refresh the button.
    /// </summary>
    void BindFirstPayGift()
    {
        if (!isFirstPayGridInited)
        {
            for (int i = gridFirstPay.transform.childCount - 1; i >= 0; i--)
            {
                LocalUtils.Utils.Free(gridFirstPay.transform.GetChild(i).gameObject);
            }
            foreach (var rewardItem in firstPayGiftResp.rewardItemList)
            {
                GameObject rewardGo = SingletonBehaviour<ObjectCache>.instance.
                    CreateObject("ui_item_paygift_reward", false) as GameObject;
                LocalUtils.Utils.SetActive(rewardGo, true);
                LocalUtils.Utils.MakeRelation(rewardGo, gridFirstPay.gameObject, true);
                PayGiftItemRewardProp rp = rewardGo.AddComponent<PayGiftItemRewardProp>();
                rp.BindValue(rewardItem);
                NGUITools.SetLayer(rewardGo.gameObject, gridFirstPay.gameObject.layer);
                rp.detailPanel.gameObject.SetActive(false);
            }
            gridFirstPay.Reposition();
            isFirstPayGridInited = true;
        }
        LoadFirstPayGift();
    }

    /// <summary>
    /// Maps ReceivedStatus to the claim button. With 0 the button is disabled with no icon. With 1
    /// it is shown and enabled with the claimable icon. With 2 it is shown, disabled and given the
    /// claimed icon. Any other value leaves the button as it was.
    /// </summary>
    void LoadFirstPayGift()
    {
        switch (firstPayGiftResp.ReceivedStatus)
        {
            case 0:
                btnIcon.spriteName = string.Empty;
                DisableButton(btnGetFirstPay.gameObject);
                break;
            case 1:
                btnGetFirstPay.gameObject.SetActive (true);
                EnableButton(btnGetFirstPay.gameObject);
                btnIcon.spriteName = "ui_com_lingjiang1";
                btnIcon.MakePixelPerfect();
                break;
            case 2:
                btnGetFirstPay.gameObject.SetActive (true);
                DisableButton(btnGetFirstPay.gameObject);
                btnIcon.spriteName = "ui_com_lingjiang2";
                btnIcon.MakePixelPerfect();
                break;
        }
    }

    #endregion
    #region vip

    /// <summary>
    /// Requests the VIP gift state and binds it on reply.
    /// </summary>
    void InitVIPGift()
    {
        SingletonBehaviour<HttpWrapper>.instance.InitVIPGift
            (delegate(VIPGiftResp resp)
         {
                 vipGiftResp = resp;
                 BindVIPGift();
         }, null);
    }

    /// <summary>
    /// Same slot rule as BindMonthCard, applied to the four VIP reward slots.
    /// </summary>
    void BindVIPGift()
    {
        for (int i = 0; i < vipRewards.Count; i++)
        {
            if (i < vipGiftResp.rewardItemList.Count)
            {
                vipRewards[i].gameObject.SetActive(true);
                vipRewards[i].BindValue(vipGiftResp.rewardItemList[i]);
            }
            else
            {
                vipRewards[i].gameObject.SetActive(false);
            }
        }
        LoadVIPGift();
    }

    /// <summary>
    /// Shows the player's VIP level. The button is enabled with the claimable icon until the gift
    /// is received, and disabled with the claimed icon after that.
    /// </summary>
    void LoadVIPGift()
    {
        vipLevel.text = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.VipLevel.ToString();
        if (!vipGiftResp.received)
        {
            EnableButton(btnVipLingqu.gameObject);
            vipBtnIcon.spriteName = "ui_com_lingjiang1";
        }
        else
        {
            DisableButton(btnVipLingqu.gameObject);
            vipBtnIcon.spriteName = "ui_com_lingjiang2";
        }
        vipBtnIcon.MakePixelPerfect();
    }

    #endregion
    #region growth fund

    /// <summary>
    /// Copies the reply into growthFundResp and then puts an extra entry at the front of levelItems
    /// to stand for the purchase. That entry's gold is the gift price times ten converted to int;
    /// for example, price 6 gives 60. It is marked Received once the fund is bought.
    /// </summary>
    void InitGrowthFund ()
    {
        SingletonBehaviour<HttpWrapper>.instance.InitGrowthFund (GrowthFund_Key, 
            delegate(GrowthFundResp resp){
                growthFundResp.CopyFrom(resp);

                GiftItem giftItem = SingletonBehaviour<HttpWrapper>.instance.GetGiftItem(GrowthFund_Key);
                GrowthFundLevelItem firstGrowthFundLevel = new GrowthFundLevelItem();
                firstGrowthFundLevel.gold = Convert.ToInt32(giftItem.price * 10);

                if(growthFundResp.isBought)
                {
                    firstGrowthFundLevel.status = (int)GrowthFundLevelItem.EType.Received;
                }
                growthFundResp.levelItems.Insert(0,firstGrowthFundLevel);
                // The gift item is passed on so the description can show its price.
                BindGrowthFund (giftItem);
            }, null);
    }

    /// <summary>
    /// Rebinds the list and then fills the total label with the sum of gold over all entries,
    /// including the inserted first one. For example, 60 + 100 + 200 shows 360. The description
    /// formats the localized text with the price and the price times ten.
    /// </summary>
    void BindGrowthFund (GiftItem giftItem)
    {
        growthFundList.UpdateList (growthFundResp.levelItems);
        growthFundList.Reposition ();
        growthFundList.playFx ();

       int total=0;
       foreach(var item in growthFundResp.levelItems)
        {
            total+=item.gold;
        }
       fundTotal.text = total.ToString();

       fundDesp.text = string.Format(Localization.instance.Get("growthfunddesp"),giftItem.price, giftItem.price*10);
    }
    #endregion

    /// <summary>
    /// Only the current tab's data is requested. The gift-code tab needs no request, so it only
    /// refreshes the hints and the tab bar.
    /// </summary>
    void RefreshValue()
    {
        switch (currentIndex)
        {
            case (int)EPayGift.PayGift:
                InitPayGift();
                break;
            case (int)EPayGift.MonthCard:
                InitMonthCard();
                break;
            case (int)EPayGift.FirstPayGift:
                InitFirstPayGift();
                break;
            case (int)EPayGift.VipGift:
                InitVIPGift();
                break;
            case (int)EPayGift.GrowthFund:
                InitGrowthFund();
                break;
        }

        LoadHint();
        LoadTab();
    }

    /// <summary>
    /// Sets the five red-dot hints from HttpWrapper's availability checks, independent of which tab
    /// is open.
    /// </summary>
    void LoadHint()
    {
        var httpWrapper = SingletonBehaviour<HttpWrapper>.instance;
        payGiftHint.SetActive(httpWrapper.HasPayGift());
        monthCardHint.SetActive(httpWrapper.HasMonthCard());
        firstPayGiftHint.SetActive(httpWrapper.HasFirstPayGift());
        vipGiftHint.SetActive(httpWrapper.HasVIPGift());
        growthFundHint.SetActive(httpWrapper.HasGrowthFund ());
    }


    #endregion

    #region event click

    /// <summary>
    /// After a successful claim, updates every list row whose gift id matches, refreshes the
    /// top-bar currencies and shows the gift's rewards. A failed reply changes nothing.
    /// </summary>
    public void OnGetBtnClick(PayGift item)
    {
        SingletonBehaviour<HttpWrapper>.instance.GetPayGift(item.id, delegate(bool success)
        {
            if (!success) { return; }

            //set button color
            PayGiftItemProp[] comPoleItems = scrollViewPayGift.GetComponentsInChildren<PayGiftItemProp>();
            foreach (PayGiftItemProp payGiftItemProp in comPoleItems)
            {
                if (payGiftItemProp.Value.id == item.id)
                {
                    scrollViewPayGift.UpdateValue(payGiftItemProp.Value);
                }
            }
            SingletonBehaviour<TopWindowContent>.instance.UpdateValue();//update gold diamond energy

            // show item view
            viewObj = ReceivedItemView.ShowReceivedItemView(gameObject, viewObj, item.rewarItemList, false);


        }, null);

    }

    /// <summary>
    /// When days remain, it claims today's reward; on success it rebinds from the returned card and
    /// shows its rewards. With 0 or fewer days it hands off to TopWindowContent.AddGold, matching
    /// the buy or renew label set by LoadMonthCard.
    /// </summary>
    void OnLingquBtnClick(GameObject sender)
    {
        if (monthCardResp.remainDays > 0)
        {
            SingletonBehaviour<HttpWrapper>.instance.GetMonthCard(monthCardResp.id,delegate(RewardMonthCardResp resp){
                if(resp.status)
                {
                    monthCardResp = resp.monthCard;
                    SingletonBehaviour<TopWindowContent>.instance.UpdateValue();//update gold diamond energy
                    LoadMonthCard();
                    viewObj = ReceivedItemView.ShowReceivedItemView(gameObject, viewObj, monthCardResp.rewardItemList, false);
                }
            }, null);
        }
        else
        {
            SingletonBehaviour<TopWindowContent>.instance.AddGold(this.gameObject);
        }

    }

    /// <summary>
    /// On success it takes the updated state from the reply, so LoadFirstPayGift can switch the
    /// button to its claimed look. The reward grid itself is not rebuilt.
    /// </summary>
    void OnGetFirstPayBtnClick(GameObject sender)
    {
        SingletonBehaviour<HttpWrapper>.instance.GetFirstPayGift(delegate(RewardFirstPayGiftResp resp){
            if(resp.status)
            {
                firstPayGiftResp = resp.firstPayGift;
                SingletonBehaviour<TopWindowContent>.instance.UpdateValue();//update gold diamond energy
                LoadFirstPayGift();
                viewObj = ReceivedItemView.ShowReceivedItemView(gameObject, viewObj, firstPayGiftResp.rewardItemList, false);
            }
        }, null);
    }

    /// <summary>
    /// Hands off to TopWindowContent.AddGold.
    /// </summary>
    void OnPayBtnClick(GameObject sender)
    {
        SingletonBehaviour<TopWindowContent>.instance.AddGold(this.gameObject);
    }

    /// <summary>
    /// On success it replaces vipGiftResp with the returned state, refreshes the button and shows
    /// the rewards.
    /// </summary>
    void OnVipLingquBtnClick(GameObject sender)
    {
        SingletonBehaviour<HttpWrapper>.instance.RewardVIPGift(delegate(RewardVIPGiftResp resp){
            if(resp.status)
            {
                vipGiftResp = resp.vipGiftResp;
                SingletonBehaviour<TopWindowContent>.instance.UpdateValue();//update gold diamond energy
                LoadVIPGift();
                viewObj = ReceivedItemView.ShowReceivedItemView(gameObject, viewObj, vipGiftResp.rewardItemList, false);
            }
        },null);
    }

    /// <summary>
    /// Hands off to TopWindowContent.VIPRight.
    /// </summary>
    void OnVIPRightBtnClick (GameObject sender)
    {
        SingletonBehaviour<TopWindowContent>.instance.VIPRight (gameObject);
    }

    #region gift code

    /// <summary>
    /// Trims the entered code and shows a three-second message without sending anything when it is
    /// empty. Any status other than success picks its message by the key "giftcode_" plus the
    /// status number; for example, status 2 reads "giftcode_2".
    /// </summary>
    void OnGiftCodeBtnClick (GameObject sender)
    {
        string code = input.value.Trim ();

        if (string.IsNullOrEmpty (code))
        {
            SingletonBehaviour<FloatView>.instance.Show (Localization.instance.Get ("giftcodenull"), true, 3f);
            return;
        }   
            
        SingletonBehaviour<HttpWrapper>.instance.RewardGiftCode (code, 
                delegate(GiftCodeResp resp){
                    if(resp.status == (int)GiftCodeResp.EType.Sucess)
                    {
                        SingletonBehaviour<TopWindowContent>.instance.UpdateValue ();
                        viewObj = ReceivedItemView.ShowReceivedItemView (gameObject, viewObj, resp.items, false);
                    }
                    else
                    {
                        SingletonBehaviour<FloatView>.instance.Show (Localization.instance.Get ("giftcode_" + resp.status), true, 3f);
                    }
                            
                }, 
                null);
    }

    #endregion 

    #region growth fund

    /// <summary>
    /// Only entries in the Right state can be claimed, and only when the player's level has reached
    /// the entry's level. For example, an entry at level 30 with a player at level 25 shows the
    /// level-too-low message instead. A successful claim reloads the whole fund and shows the
    /// entry's gold as a received item. Wrong and Received entries only show their message.
    /// </summary>
    void OnGrowthFundItemClick (GrowthFundLevelItem item)
    {
        int playerLevel = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level;
        if (item.status == (int)GrowthFundLevelItem.EType.Right)
        {
            if (playerLevel >= item.level)
            {
                SingletonBehaviour<HttpWrapper>.instance.RewardGrowthFund (growthFundResp.id, item.level, 
                        delegate(RewardGrowthFundResp resp){
                            if (resp.success)
                            {
                                InitGrowthFund ();

                                List<RewardItem> items = new List<RewardItem> ();
                                items.Add (new RewardItem (){ itemName = "money_gold", count = item.gold });
                                viewObj = ReceivedItemView.ShowReceivedItemView (gameObject, viewObj, items, false);
                            }

                        }, null);
            }
            else
            {
                SingletonBehaviour<FloatView>.instance.Show (Localization.instance.Get ("growthfundlevelnotenough"), true, 3f);
            }
        }else if(item.status == (int)GrowthFundLevelItem.EType.Wrong)
        {
            SingletonBehaviour<FloatView>.instance.Show (Localization.instance.Get ("growthfundnotbought"), true, 3f);
        }else if(item.status == (int)GrowthFundLevelItem.EType.Received)
        {
            SingletonBehaviour<FloatView>.instance.Show (Localization.instance.Get ("growthfundreceived"), true, 3f);
        }
    }



    #endregion

    /// <summary>
    /// Returns through the base class's ReturnBack.
    /// </summary>
    void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(sender);
    }

    /// <summary>
    /// Returns through the base class's ReturnHome, passing this window's own object rather than
    /// the sender.
    /// </summary>
    protected virtual void OnHomeClick(GameObject sender)
    {
        ReturnHome(gameObject);
    }
    #endregion
}



/// <summary>
/// List of GiftItem rows. It supplies ListBase with the "ui_item_pay" prefab and PayItemProp as the
/// component type for each row.
/// </summary>
public class PayItemList : ListBase<GiftItem>
{
    protected override string PrefabName
    {
        get
        {
            return "ui_item_pay";
        }
    }

    protected override Type ItemType
    {
        get
        {
            return typeof(PayItemProp);
        }
    }   
    

}
