using UnityEngine;

/// <summary>
/// The bag's detail panel for the selected item. Containers in prefab order: labels name, count,
/// description, sell price; sprites icon, frame; pars soul mark.
/// </summary>
public class PackageLeftInfoProp : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel count;
    public UILabel desc;
    public UILabel price;
    public UISprite icon;
    public UISprite frame;
    public GameObject soul;

    void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var gameObjects = GetComponent<GameObjectContainer>().pars;
        nameLabel = labels[0];
        count = labels[1];
        desc = labels[2];
        price = labels[3];
        icon = sprites[0];
        frame = sprites[1];
        soul = gameObjects[0];
    }

    public void BindValue(PackageItemInfo item)
    {
        nameLabel.text = DropHelper.DropTitle(item.itemId);
        count.text = item.count.ToString();
        desc.text = DropHelper.DropDescription(item.itemId);
        price.text = item.price.ToString();
        AtlasHelper.BindDropSprite(icon, item.itemId);
        int color = DropHelper.DropColor(item.itemId);
        soul.SetActive(item.itemId.StartsWith("soul_"));
        frame.spriteName = item.itemId.StartsWith("soul_") ? StarHelper.StarFrame(color) : StarHelper.ItemFrame(color);
    }
}
