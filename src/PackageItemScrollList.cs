using System;

/// <summary>
/// The exchange items the store offers to sell, one "ui_item_package" slot each.
/// </summary>
public class PackageItemScrollList : ListBase<PackageItemInfo>
{
    protected override string PrefabName
    {
        get { return "ui_item_package"; }
    }

    protected override Type ItemType
    {
        get { return typeof(PackageItemProp); }
    }
}
