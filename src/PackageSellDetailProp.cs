using UnityEngine;

/// <summary>
/// The sell dialog: how many of the selected item to sell (1 up to the whole stack) and the silver
/// it brings. Containers in prefab order: labels name, chosen count, silver; sprites icon, frame;
/// clicks add one, take one, whole stack.
/// </summary>
public class PackageSellDetailProp : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel countLabel;
    public UILabel silver;
    public UISprite icon;
    public UISprite frame;

    private PackageItemInfo item;
    private int total;

    /// <summary>
    /// The chosen count.
    /// </summary>
    public int Total
    {
        get { return total; }
    }

    void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var onclicks = GetComponent<OnClickContainer>().onClickWrappers;
        nameLabel = labels[0];
        countLabel = labels[1];
        silver = labels[2];
        icon = sprites[0];
        frame = sprites[1];
        onclicks[0].onClick = OnAddClick;
        onclicks[1].onClick = OnReduceClick;
        onclicks[2].onClick = OnMaxClick;
    }

    public void BindValue(PackageItemInfo item)
    {
        this.item = item;
        nameLabel.text = DropHelper.DropTitle(item.itemId);
        AtlasHelper.BindDropSprite(icon, item.itemId);
        frame.spriteName = StarHelper.ItemFrame(DropHelper.DropColor(item.itemId));
        SetTotal(1);
    }

    void SetTotal(int n)
    {
        total = System.Math.Min(System.Math.Max(n, 1), System.Math.Max(1, item.count));
        countLabel.text = total + "/" + item.count;
        silver.text = (item.price * total).ToString();
    }

    void OnAddClick(GameObject sender)
    {
        SetTotal(total + 1);
    }

    void OnReduceClick(GameObject sender)
    {
        SetTotal(total - 1);
    }

    void OnMaxClick(GameObject sender)
    {
        SetTotal(item.count);
    }
}
