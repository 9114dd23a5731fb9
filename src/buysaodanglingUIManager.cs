/*
 * Purchase dialog for saodangling items. InitValue reads the price and maximum count from SysInfo
 * and wires the slider. The add and reduce buttons and the slider keep buyCount, its count label
 * and the total price in step. Buying checks gold, asks for confirmation and sends the request. On
 * success it shows the received items, runs the onUpdate callback from pars[0] and refreshes the
 * top window values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LocalUtils;

public class buysaodanglingUIManager : UIManager {
    public UILabel priceLabel;
    public UILabel countLabel;
    public UILabel totalPriceLabel;

    public UISlider slider;

    private int buyCount; // 购买次数
    private int price;
    private int max;
    private float sliderValue;

    /// <summary>
    /// The caller's refresh callback from pars[0]; it may be null, and is then skipped.
    /// </summary>
    private System.Action onUpdate;

    private GameObject viewObj;

    public buysaodanglingUIManager() 
    { }

    void Awake() {
        this.ShowWindowAni = true;
        this.BackWindowAni = true;
        this.ShowShadow = true;
		this.resetTopWindow = true;

        List<UILabel> labels = this.GetComponent<UILabelContainer>().labels;
        List<UISlider> sliders = this.GetComponent<UISliderContainer>().sliders;
        this.priceLabel = labels[0];
        this.countLabel = labels[1];
        this.totalPriceLabel = labels[2];

        this.slider = sliders[0];
    }

    protected override void DoInitShow(object[] pars, System.Action onFinished) {
        this.onUpdate = pars[0] as System.Action;
        this.InitValue();
        onFinished();
    }

    protected override void DoAfterEnable()
    {
        // Clicking the shadow background closes the dialog the same way the close button does.
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(this.OnCloseBtnClick);
    }

    public void InitValue() {
        var sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        this.max = sysInfo.saodanglingMaxBuyCount;
        this.price = sysInfo.saodanglingPrice;
        this.priceLabel.text = this.price + string.Empty;
        this.countLabel.text = 1 + "/" + max;
        this.totalPriceLabel.text = this.price + string.Empty;
        this.buyCount = 1;
        this.slider.value = 0;
        this.sliderValue = 0;
        // max+1 steps place stops at 0, 1/max, ..., 1; with max 10 that gives 11 stops, one per
        // count from 0 to 10.
        this.slider.numberOfSteps = max + 1;
        // Cleared first so that repeated InitValue calls don't stack handlers.
        this.slider.onChange.Clear();
        EventDelegate.Add(this.slider.onChange, () => {
            // sliderValue stays 0 after InitValue, so any position away from 0 sets buyCount =
            // round(value * max). For example, with max 10, a value of 0.3 gives a count of 3 and
            // a total of 3 * price.
            if (!Utils.Equals(this.sliderValue, this.slider.value, 0.001f)) {
                this.buyCount = (int)Math.Round((double)this.slider.value * this.max);
                this.countLabel.text = this.buyCount + "/" + this.max;
                this.totalPriceLabel.text = (this.price * this.buyCount).ToString();
            }
            else {
                // A drag to the zero end is moved to 1/max, the stop for a count of 1.
                this.slider.value = 1.0f / max;
            }
        });
    }

    void OnCloseBtnClick(GameObject sender) {
        this.ReturnBack(gameObject);
    }

    void OnBuyBtnClick(GameObject sender) {
        var lang = Localization.instance;
        // The total cost is buyCount * price, and the confirmation only appears if CheckGold
        // accepts it.
        if (SingletonBehaviour<TopWindowContent>.instance.CheckGold(this.buyCount * this.price)) {
                this.ShowBuyCountAlertView(
                    lang.Get("tip"),
                    string.Format(lang.Get("confirmbuysaodangling"), this.buyCount),
                    this.buyCount * this.price,
                    lang.Get("cancel"),
                    null,
                    lang.Get("sure"),
                    () => {
						TDGAItem.OnPurchase("BuySaodangling", buyCount, price);
                        SingletonBehaviour<HttpWrapper>.instance.BuySaodangling(this.buyCount, success => {
                            if (success) {
                                var rewards = new List<RewardItem>();
                                rewards.Add(new RewardItem(){ itemName = "item_xiaohao_saodangling", count = this.buyCount });
								// viewObj is passed back in so the received-items view can be
								// reused across purchases.
								this.viewObj = ReceivedItemView.ShowReceivedItemView(this.gameObject, this.viewObj, rewards, false);
                                if (this.onUpdate != null) {
                                    this.onUpdate();
                                }
								SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
                            }
                        });
                    },
                    false,
                    "ui_com_yuanbao1"
                );
        }
    }

    void OnAddClick(GameObject sender) {
        // The count stays within 1..max, and the slider is moved to buyCount/max to match it.
        if (this.buyCount >= this.max) {
            return;
        }
        this.buyCount++;
        this.countLabel.text = this.buyCount + "/" + this.max;
        this.totalPriceLabel.text = (this.price * this.buyCount).ToString();
        slider.value = (float)this.buyCount / this.max;
    }

    void OnReduceClick(GameObject sender) {
        if (this.buyCount <= 1) {
            return;
        }
        this.buyCount--;
        this.countLabel.text = this.buyCount + "/" + this.max;
        this.totalPriceLabel.text = (this.price * this.buyCount).ToString();
        slider.value = (float)this.buyCount / this.max;
    }
}
