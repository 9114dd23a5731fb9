/// <summary>
/// Checkable list that builds LieZhuanWuJiangItem cells from the "ui_item_liezhuanwujiang" prefab.
/// </summary>
public class LieZhuanWuJiangList : CheckedListBase<WuJiangBase>
{
    protected override string PrefabName
    {
        get
        {
            return "ui_item_liezhuanwujiang";
        }
    }

    protected override System.Type ItemType
    {
        get
        {
            return typeof(LieZhuanWuJiangItem);
        }
    }
}
