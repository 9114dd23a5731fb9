using System;

/// <summary>
/// Shop list whose items are StoreItemProp components on the store content prefab.
/// </summary>
public class StoreItemList : ListBase<StoreItem>
{
    protected override string PrefabName
    {
        get { return "ui_win_store_content"; }
    }

    protected override Type ItemType
    {
        get { return typeof(StoreItemProp); }
    }
}
