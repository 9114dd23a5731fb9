/*
 * Shows one pay-gift row. Awake takes its widgets from container components by index and adds a
 * reward view to each of four child objects. DoBindValue fills those views from the gift's
 * rewards. It then uses ReceivedStatus to choose the claim button's sprite, its enabled state and
 * the text colors, and writes a localized progress title.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PayGiftItemProp : ListItemBase<PayGift>
{

    public UIButton btnGet;
    public UILabel lbTitle;
    public UISprite spGetBtn;

    public List<PayGiftItemRewardProp> items;

    /// <summary>
    /// These colors persist between binds and are changed only by SetValue.
    /// </summary>
    private string colorLeft = "f6ea5d";
    private string colorRight = "f6ea5d";
    private string normalColor = "f6ea5d";


    private void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var gos = GetComponent<GameObjectContainer>().pars;
        var buttons = GetComponent<UIButtonContainer>().buttons;
        var onClicks = GetComponent<OnClickContainer>().onClickWrappers;

        this.onBtnClick = onClicks[0];
        this.btnGet = buttons[0];
        this.lbTitle = labels[0];
        this.spGetBtn = sprites[0];
        this.items = new List<PayGiftItemRewardProp>()
        {
            gos[0].AddComponent<PayGiftItemRewardProp>(),
            gos[1].AddComponent<PayGiftItemRewardProp>(),
            gos[2].AddComponent<PayGiftItemRewardProp>(),
            gos[3].AddComponent<PayGiftItemRewardProp>()
        };

    }

    protected override void DoBindValue(PayGift val)
    {
        // Slots past the gift's reward count are hidden, and rewards beyond the four slots are not
        // shown.
        for (int i = 0; i < items.Count; i++)
        {
            if (i < val.rewarItemList.Count)
            {
                items[i].gameObject.SetActive(true);
                items[i].BindValue(val.rewarItemList[i]);
            }
            else
            {
                items[i].gameObject.SetActive(false);
            }
        }

        // A status other than 0, 1 or 2 keeps the sprite, button state and colors from the
        // previous bind.
        switch (val.ReceivedStatus) 
        {
            case 0://不可领
                spGetBtn.spriteName = string.Empty;
                SetValue(false,"ff5a00","ffcd00","f6ea5d");
                break;
            case 1://可领取
                spGetBtn.spriteName = "ui_com_lingjiang1";
                spGetBtn.MakePixelPerfect();
                SetValue(true, "ff5a00", "00ff00", "f6ea5d");
                break;
            case 2://已领取
                spGetBtn.spriteName = "ui_com_lingjiang2";
                spGetBtn.MakePixelPerfect();
                SetValue(false, "ffffff", "ffffff", "ffffff");
                break;
        }
        // This caps the value on the bound PayGift itself, so the cap stays on the data object.
        // Example: 1200 of 1000 becomes 1000 of 1000.
        if (val.goldCount > val.needCount)
            val.goldCount = val.needCount;

        var desp = Localization.instance.Get("payGiftDesp");
        // The format receives the left color, the right color, the current count, the needed count
        // and the normal color, as arguments 0 to 4.
        lbTitle.text = string.Format(desp, colorLeft, colorRight,val.goldCount,val.needCount,normalColor);
    }

    /// <summary>
    /// Stores the colors that the title format reads, so it must run before the title is built.
    /// </summary>
    void SetValue(bool btnEnabled, string leftValue, string rightValue, string normalValue) 
    {
        var btn = btnGet.GetComponent<UIButton>();
        if (btn != null) 
        {
            btn.isEnabled = btnEnabled;
        }
        this.colorLeft = leftValue;
        this.colorRight = rightValue;
        this.normalColor = normalValue;
    }
}
