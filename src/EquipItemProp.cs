/*
 * Shows one equipment row of a WuJiang: Awake takes the icon, frame, name, level and selection
 * marker from the container lists by index, and BindValue highlights the row when bindType equals
 * currentType and loads the weapon, cloth or accessory chosen by bindType.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipItemProp : MonoBehaviour 
{
    /// <summary>
    /// 物品logo
    /// </summary>
    public UISprite icon;

    /// <summary>
    /// 物品框
    /// </summary>
    public UISprite frame;

    /// <summary>
    /// 物品名
    /// </summary>
    public UILabel equipName;

    /// <summary>
    /// 等级
    /// </summary>
    public UILabel level;

    // 选中框

    public GameObject selected;

    private void Awake()
    {
        List<UILabel> labels = this.GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = this.GetComponent<UISpriteContainer>().sprites;
        List<GameObject> pars = this.GetComponent<GameObjectContainer>().pars;

        icon = sprites[0];
        frame = sprites[1];
        equipName = labels[0];
        level = labels[1];

        selected = pars[0];
    }

    public void BindValue(WuJiang wuJiang, int bindType, int currentType)
    {
        selected.SetActive(bindType == currentType);

        // bindType 3 is the weapon, 1 the cloth and 2 the accessory; any other value leaves the
        // row's content unchanged apart from the selection marker.
        switch (bindType)
        {
            case 3: // 武器
                LoadWeapon(wuJiang.weapon);
                break;
            case 1: // 衣服
                LoadEquip(wuJiang.cloth, wuJiang.detail.star);
                break;
            case 2: // 饰品
                LoadEquip(wuJiang.accessory, wuJiang.detail.star);
                break;
        }
    }

    private void LoadWeapon(Weapon weapon)
    {
		AtlasHelper.BindEquipSprite(icon, weapon.detail.modelName);
        equipName.text = ResTableFullNameWrapper.GetItem("equip", weapon.detail.modelName, "title");


        level.text = weapon.detail.level.ToString();
        // A weapon's frame uses its own star, while LoadEquip colors cloth and accessory by the
        // WuJiang's star.
        frame.spriteName = StarHelper.ItemFrame(weapon.detail.star);
    }

    private void LoadEquip(WuJiangEquipment equip, int wujiangStar)
    {
		AtlasHelper.BindEquipSprite(icon, equip.name);
		equipName.text = ResTableFullNameWrapper.GetItem("equip", equip.name, "title");

        // The level text is the raw number, with no prefix.
        level.text = equip.detail.level.ToString();
        frame.spriteName = StarHelper.ItemFrame(wujiangStar);
    }
}
