/*
 * Fills one list entry's name, description and icon from an item and forwards clicks on it to a
 * caller-supplied handler along with that item. Awake must run before BindValue, which uses the
 * widgets Awake fetches.
 */
using System;
using UnityEngine;
public class HuSongItemProp : MonoBehaviour
{
    public UILabel itemName;
    public UILabel desp;
    public UISprite icon;
    public OnClickWrapper onClick;

    private Action<HuSongItem> onHuSongClick;
    private HuSongItem currentItem;

    private void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var clicks = GetComponent<OnClickContainer>().onClickWrappers;
        // Widgets are taken by fixed index, so the container order on the prefab must match these
        // slots.
        itemName = labels[0];
        desp = labels[1];
        icon = sprites[0];
        onClick = clicks[0];
    }

    private void OnClickEvent(GameObject obj)
    {
        if (onHuSongClick != null)
        {
            onHuSongClick(currentItem);
        }
    }

    public void BindValue(HuSongItem item,Action<HuSongItem> clickEvent)
    {
        onClick.onClick = OnClickEvent;
        onHuSongClick = clickEvent;
        currentItem = item;
        // Name and icon come from the same hubao table row, keyed by the item's type and grade.
        var key = HuBaoTbl.GetKey(item.type, item.grade);
        itemName.text = ResTableFullNameWrapper.GetItem("hubao", key, "name");
        desp.text = String.Format(Localization.instance.Get("hubaohour"), item.hour);
        icon.spriteName = ResTableFullNameWrapper.GetItem("hubao", key, "icon");
        icon.MakePixelPerfect();
    }
}
