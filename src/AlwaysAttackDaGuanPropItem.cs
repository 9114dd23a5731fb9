/*
 * Drives one DaGuan tile in the AlwaysAttack list. Awake takes the icon, title, backing sprite and
 * click wrapper from container components by fixed index, so the prefab must keep that order.
 * BindValue stores the item and callback, then shows either the open look or the closed look by
 * comparing the item id with the current DaGuan.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlwaysAttackDaGuanPropItem : MonoBehaviour
{
    //图标
    public UISprite icon;

    //标题
    public UILabel title;

    //背景
    public UISprite iconBack;

    //点击事件
    public OnClickWrapper onClick;

    AlwaysAttackDaGuanItem data;

    System.Action<AlwaysAttackDaGuanItem> onClickEvent;

    void Awake()
    {
        List<UILabel> labels = this.GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = this.GetComponent<UISpriteContainer>().sprites;
        List<OnClickWrapper> onClickWrappers = this.GetComponent<OnClickContainer>().onClickWrappers;
        icon = sprites[0];
        title = labels[0];
        iconBack = sprites[1];
        onClick = onClickWrappers[0];
    }

    /// <summary>
    /// Passes the item stored by the last BindValue call to the callback, and does nothing if no
    /// callback was given.
    /// </summary>
    void doOnClick(GameObject obj)
    {
        if (onClickEvent != null)
        {
            onClickEvent(data);
        }
    }

    /// <summary>
    /// 绑定值
    /// </summary>
    public void BindValue(AlwaysAttackDaGuanItem data, System.Action<AlwaysAttackDaGuanItem> onClickEvent, int currentDaguan)
    {
        onClick.onClick = doOnClick;
        this.data = data;
        this.onClickEvent = onClickEvent;
        // Ids up to and including currentDaguan are open. With currentDaguan 3, id 3 shows its
        // title and icon and accepts clicks, while id 4 gets the disabled icon and its collider is
        // switched off.
        if (data.id <= currentDaguan)
        {
            title.text = ResTableFullNameWrapper.GetItem("alwaysAttack", "AlwaysAttack_" + data.id.ToString(), "title");
            icon.gameObject.SetActive(true);
            icon.spriteName = ResTableFullNameWrapper.GetItem("alwaysAttack", "AlwaysAttack_" + data.id.ToString(), "icon");
            icon.MakePixelPerfect();
            iconBack.spriteName = "ui_gongcheng_di1";
            iconBack.MakePixelPerfect();
            this.gameObject.collider.enabled = true;
        }
        else
        {
            title.text = string.Empty;
            icon.spriteName = ResTableFullNameWrapper.GetItem("alwaysAttack", "AlwaysAttack_" + data.id.ToString(), "disbleicon");
            icon.MakePixelPerfect();
            iconBack.spriteName = "ui_gongcheng_di1_1";
            iconBack.MakePixelPerfect();
            this.gameObject.collider.enabled = false;
        }
    }
}
