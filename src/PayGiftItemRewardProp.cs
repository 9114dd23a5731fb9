/*
 * Shows one reward inside a pay-gift row. Awake takes a label, two sprites and a marker object
 * from the container components by index, and BindValue fills them from a RewardItem's name and
 * count.
 */
using System;
using UnityEngine;

public class PayGiftItemRewardProp :ItemBase
{
    public UILabel labelCount;
    public UISprite logo;
    public UISprite spItemFrame;
    public GameObject soul;
    protected override void Awake()
    {
        base.Awake();
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var gos = GetComponent<GameObjectContainer>().pars;

        this.labelCount = labels[2];
        this.logo = sprites[0];
        this.spItemFrame = sprites[1];
        this.soul = gos[0];
    }


    public void BindValue(RewardItem item)
    {
        isNull = false;
        AtlasHelper.BindDropSprite(logo, item.itemName);
        lbDesc.text = DropHelper.DropDescription(item.itemName);
        var color = DropHelper.DropColor(item.itemName);
        // Names starting with "soul_" show the marker and use StarFrame; all others use ItemFrame.
        // Both frames are keyed by the drop color.
        if (item.itemName.StartsWith("soul_"))
        {
            soul.SetActive(true);
            spItemFrame.spriteName = StarHelper.StarFrame(color);
        }
        else
        {
            soul.SetActive(false);
            spItemFrame.spriteName = StarHelper.ItemFrame(color);
        }
        labelCount.text = item.count + string.Empty;
        
        lbName.text =DropHelper.DropTitle(item.itemName);
    }
}
