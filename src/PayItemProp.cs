using UnityEngine;

/// <summary>
/// One recharge offer: icon, name, amount and price. Containers in prefab order: labels name,
/// count, price; sprites icon; click 0 is the buy button.
/// </summary>
public class PayItemProp : ListItemBase<GiftItem>
{
    public UILabel nameLabel;
    public UILabel count;
    public UILabel price;
    public UISprite icon;

    void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var onclicks = GetComponent<OnClickContainer>().onClickWrappers;
        nameLabel = labels[0];
        count = labels[1];
        price = labels[2];
        icon = sprites[0];
        onBtnClick = onclicks[0];
    }

    protected override void DoBindValue(GiftItem item)
    {
        nameLabel.text = DropHelper.DropTitle(item.itemId);
        count.text = "x" + item.count;
        price.text = item.price.ToString();
        AtlasHelper.BindDropSprite(icon, item.itemId);
    }
}
