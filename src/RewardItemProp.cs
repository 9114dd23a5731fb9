/*
 * Fills one reward cell with a name, an icon and a count. Its frame sprite depends on the item's
 * drop color, and a name starting with "soul_" switches to the star frame and shows the soul
 * marker. Awake takes labels and sprites from the containers by fixed index.
 */
using UnityEngine;

public class RewardItemProp : MonoBehaviour
{
    public UILabel lbName;
    public UILabel lbCount;
    public UISprite logo;
    public UISprite itemFrame;
    public UISprite soul;

    void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        lbName = labels[0];
        lbCount = labels[1];
        logo = sprites[0];
        itemFrame = sprites[1];
        soul = sprites[2];
    }

    public void BindValue(RewardItem item)
    {
        lbName.text = DropHelper.DropTitle(item.itemName);
        AtlasHelper.BindDropSprite(logo, item.itemName);
        // Adding an empty string turns the numeric count into label text.
        lbCount.text = item.count + string.Empty;
        int color = DropHelper.DropColor(item.itemName);
        if (item.itemName.StartsWith("soul_"))
        {
            itemFrame.spriteName = StarHelper.StarFrame(color);
            soul.gameObject.SetActive(true);
        }
        else
        {
            itemFrame.spriteName = StarHelper.ItemFrame(color);
            soul.gameObject.SetActive(false);
        }
    }
}
