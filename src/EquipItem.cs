/*
 * Shows one equipment slot: Awake picks the title label and the logo and frame sprites by
 * container index, and BindValue fills them from the equip table, coloring the frame by star.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 装备控件
/// </summary>
public class EquipItem : ItemBase
{
    /// <summary>
    /// 物品logo
    /// </summary>
    public UISprite logo;

    /// <summary>
    /// 物品框
    /// </summary>
    public UISprite frame;

    /// <summary>
    /// 标题
    /// </summary>
    public UILabel title;

    protected override void Awake()
    {
        base.Awake();

        List<UILabel> labels = this.GetComponent<UILabelContainer>().labels;

        List<UISprite> sprites = this.GetComponent<UISpriteContainer>().sprites;
        // Only labels[2] is taken here; lbName and lbDesc used below are not set in this Awake.
        title = labels[2];

        logo = sprites[0];
        frame = sprites[1];
    }

    /// <summary>
    /// 绑定显示值
    /// </summary>
    /// <param name="equipName"></param>
    /// <param name="star"></param>
    /// <param name="equipLevel">装备没有解锁传0</param>
    /// <param name="breakLevel"></param>
    public void BindValue(string equipName, int star, int equipLevel, int breakLevel = 0)
    {
        if (!string.IsNullOrEmpty(equipName))
        {
            isNull = false;

			AtlasHelper.BindEquipSprite(logo, equipName);
            frame.spriteName = StarHelper.ItemFrame(star);

            string title = ResTableFullNameWrapper.GetItem("equip", equipName, "title");

            // With equipLevel 0 or less the title shows the star-colored name plus a yellow break
            // line, e.g. breakLevel 2 adds "\n[ffcd00]+2[-]"; a positive level shows only the
            // level, e.g. "Lv.5" for 5.
            if (equipLevel <= 0)
            {
				this.title.text = string.Format("[{0}]{1}[-]{2}", StarHelper.LabelColor(star), title, breakLevel > 0 ? "\n[ffcd00]+" + breakLevel + "[-]" : string.Empty);
            }
            else
            {
                this.title.text = "Lv." + equipLevel;
            }

            // lbName always gets the plain title, without color markup.
            lbName.text = title;
            lbDesc.text = ResTableFullNameWrapper.GetItem("equip", equipName, "desp");
        }
        else //空装备
        {
            isNull = true;
            frame.spriteName = StarHelper.ItemFrame(-1);
            this.title.text = string.Empty;
        }
    }
}
