using UnityEngine;

/// <summary>
/// One bag slot: icon, frame, count and soul mark. Containers in prefab order: labels count;
/// sprites icon, frame; pars soul mark; click 0 selects the item.
/// </summary>
public class PackageItemProp : ListItemBase<PackageItemInfo>
{
    public UILabel count;
    public UISprite icon;
    public UISprite frame;
    public GameObject soul;

    void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var gameObjects = GetComponent<GameObjectContainer>().pars;
        var onclicks = GetComponent<OnClickContainer>().onClickWrappers;
        count = labels[0];
        icon = sprites[0];
        frame = sprites[1];
        soul = gameObjects[0];
        onDetailClick = onclicks[0];
    }

    protected override void DoBindValue(PackageItemInfo item)
    {
        count.text = item.count.ToString();
        AtlasHelper.BindDropSprite(icon, item.itemId);
        int color = DropHelper.DropColor(item.itemId);
        soul.SetActive(item.itemId.StartsWith("soul_"));
        frame.spriteName = item.itemId.StartsWith("soul_") ? StarHelper.StarFrame(color) : StarHelper.ItemFrame(color);
    }
}
