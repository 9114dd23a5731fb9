/// <summary>
/// 背包物品类型 (PackageItemInfo.itemType)，背包按它分页、排序
/// </summary>
public static class DGameConst
{
    // 武将碎片
    public const int ITEM_TYPE_SOUL = ItemType.ITEM_SOUL;
    // 物品
    public const int ITEM_TYPE_WUPIN = 2;
    // 消耗品
    public const int ITEM_TYPE_XIAOHAO = 3;
    // 材料
    public const int ITEM_TYPE_MATERAIL = 4;
    // 精华
    public const int ITEM_TYPE_JINGHUA = 5;
    public const int ITEM_TYPE_JINGHUA_TIAN = 6;
}
