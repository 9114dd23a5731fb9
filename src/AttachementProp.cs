/*
 * Shows one attachment entry: its icon, quantity, name and description, inside a frame chosen by
 * the item's drop colour.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttachementProp : ItemBase
{

    public UISprite icon; //物品的图标
    public UISprite spItemFrame; //边框
    public UILabel count; //量词，

    public GameObject soul; //灵魂

    protected override void Awake()
    {
        base.Awake();
        List<UILabel> ls = base.GetComponent<UILabelContainer>().labels;
        List<GameObject> objs = base.GetComponent<GameObjectContainer>().pars;
        List<UISprite> sps = base.GetComponent<UISpriteContainer>().sprites;

        // Components are taken by index from the container lists, so the prefab's list order must
        // match these indexes.
        icon = sps[0];
        spItemFrame = sps[1];
        count = ls[2];
        soul = objs[0];

    }

    public void BindValue(Attachement attach)
    {
        AtlasHelper.BindDropSprite(icon, attach.ItemId);
        int curColor = DropHelper.DropColor(attach.ItemId);
        // Soul items show the soul marker and use the star frame. All other items use the item
        // frame. Both frames are keyed by the same colour value.
        if (attach.ItemId.StartsWith("soul_"))
        {
            soul.SetActive(true);
            spItemFrame.spriteName = StarHelper.StarFrame(curColor);
        }
        else
        {
            soul.SetActive(false);
            spItemFrame.spriteName = StarHelper.ItemFrame(curColor);
        }

        count.text = attach.ItemNum.ToString();
        lbName.text = DropHelper.DropTitle(attach.ItemId);
        lbDesc.text = DropHelper.DropDescription(attach.ItemId);
    }
}
