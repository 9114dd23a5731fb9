/*
 * Shows one drop slot: Awake takes its four sprites from UISpriteContainer by index, and BindValue
 * fills logo, name, description, frame and the soul and jinengshu overlays through DropHelper, or
 * resets the logo, frame and overlays for an empty name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 掉落物品控件
/// </summary>
public class DropItem : ItemBase
{
    /// <summary>
    /// 物品框
    /// </summary>
    public UISprite itemFrame;

    /// <summary>
    /// 物品logo
    /// </summary>
    public UISprite logo;

    /// <summary>
    /// 将魂
    /// </summary>
    public UISprite soul;

    public UISprite jinengshu;

    protected override void Awake()
    {
        base.Awake();

        // The container's sprite order must be frame, logo, soul, jinengshu; a list shorter than
        // four throws here.
        List<UISprite> sprites = this.GetComponent<UISpriteContainer>().sprites;
        itemFrame = sprites[0];
        logo = sprites[1];
        soul = sprites[2];
        jinengshu = sprites[3];
    }

    public void BindValue(string itemName)
    {
        if (!string.IsNullOrEmpty(itemName))
        {
            isNull = false;

			AtlasHelper.BindDropSprite(logo, itemName);
            lbName.text = DropHelper.DropTitle(itemName); //名字
            lbDesc.text = DropHelper.DropDescription(itemName);

            soul.gameObject.SetActive(itemName.StartsWith("soul_"));

            int color = DropHelper.DropColor(itemName);

            // soul_ and wujiang_ drops get a star frame, all others an item frame; the soul
            // overlay ends visible only for soul_ names.
            if (itemName.StartsWith("soul_") || itemName.StartsWith("wujiang_"))
            {
                soul.gameObject.SetActive(itemName.StartsWith("soul_"));
                itemFrame.spriteName = StarHelper.StarFrame(color);
            }
            else
            {
                soul.gameObject.SetActive(false);
                itemFrame.spriteName = StarHelper.ItemFrame(color);
            }

            // 技能书
            if (itemName.StartsWith("skill_"))
            {
                jinengshu.gameObject.SetActive(true);
                jinengshu.spriteName = DropHelper.jinengshuIcon(itemName);
            }
            else
            {
                jinengshu.gameObject.SetActive(false);
            }
        }
        else
        {
            // An empty name marks the slot as null and shows the frame for color -1 with both
            // overlays hidden.
            logo.spriteName = string.Empty;
            isNull = true;
            
            itemFrame.spriteName = StarHelper.ItemFrame(-1);
            soul.gameObject.SetActive(false);

            jinengshu.gameObject.SetActive(false);
        }
      
    }
}
