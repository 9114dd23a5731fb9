using UnityEngine;

/// <summary>
/// Detail of the chosen shop item before buying: icon, frame, name, description, count and the
/// total price. Containers in prefab order: labels name, description, count, total price;
/// sprites icon, frame; pars soul mark.
/// </summary>
public class StoreDetailProp : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel desc;
    public UILabel count;
    public UILabel total;
    public UISprite icon;
    public UISprite frame;
    public GameObject soul;

    void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var gameObjects = GetComponent<GameObjectContainer>().pars;
        nameLabel = labels[0];
        desc = labels[1];
        count = labels[2];
        total = labels[3];
        icon = sprites[0];
        frame = sprites[1];
        soul = gameObjects[0];
    }

    public void BindValue(StoreItem item)
    {
        nameLabel.text = DropHelper.DropTitle(item.itemId);
        desc.text = DropHelper.DropDescription(item.itemId);
        count.text = "x" + item.count;
        // The whole cost, as the store checks it: price times count.
        total.text = (item.price * item.count).ToString();
        AtlasHelper.BindDropSprite(icon, item.itemId);
        int color = DropHelper.DropColor(item.itemId);
        soul.SetActive(item.itemId.StartsWith("soul_"));
        frame.spriteName = item.itemId.StartsWith("soul_") ? StarHelper.StarFrame(color) : StarHelper.ItemFrame(color);
    }
}
