using UnityEngine;

/// <summary>
/// One shop slot: icon, frame, name, count, price in the shop's currency and a sold-out mark.
/// Containers in prefab order: labels name, count, price; sprites icon, frame, currency;
/// pars sold-out mark, soul mark; click 0 opens the detail; effect 0 is the slot's glow.
/// </summary>
public class StoreItemProp : ListItemBase<StoreItem>
{
    public UILabel nameLabel;
    public UILabel count;
    public UILabel price;
    public UISprite icon;
    public UISprite frame;
    public UISprite moneyIcon;
    public GameObject soldOut;
    public GameObject soul;
    public UI3DFX fx;

    void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var gameObjects = GetComponent<GameObjectContainer>().pars;
        var onclicks = GetComponent<OnClickContainer>().onClickWrappers;
        var fxs = GetComponent<UI3DFxContainer>().ui3dFx;

        nameLabel = labels[0];
        count = labels[1];
        price = labels[2];
        icon = sprites[0];
        frame = sprites[1];
        moneyIcon = sprites[2];
        soldOut = gameObjects[0];
        soul = gameObjects[1];
        onDetailClick = onclicks[0];
        fx = fxs[0];
    }

    /// <summary>
    /// The glow plays on slots that can still be bought.
    /// </summary>
    public void playFx()
    {
        if (Value != null && !Value.isBought)
        {
            if (!fx.IsPlaying)
            {
                fx.Play(null);
            }
        }
        else
        {
            fx.Stop();
        }
    }

    protected override void DoBindValue(StoreItem item)
    {
        nameLabel.text = DropHelper.DropTitle(item.itemId);
        count.text = "x" + item.count;
        price.text = (item.price * item.count).ToString();
        AtlasHelper.BindDropSprite(icon, item.itemId);
        int color = DropHelper.DropColor(item.itemId);
        soul.SetActive(item.itemId.StartsWith("soul_"));
        frame.spriteName = item.itemId.StartsWith("soul_") ? StarHelper.StarFrame(color) : StarHelper.ItemFrame(color);
        moneyIcon.spriteName = MoneyIcon(item.typeId);
        soldOut.SetActive(item.isBought);
    }

    /// <summary>
    /// The currency of each shop, as the store windows show it.
    /// </summary>
    static string MoneyIcon(string typeId)
    {
        switch (typeId)
        {
            case "yuanbao":
                return "ui_com_yuanbao1";
            case "jjc":
                return "ui_com_rongyu1";
            case "wz":
                return "ui_com_wangzhe0";
            default:
                return "ui_com_shengwang1";
        }
    }
}
