using System;

/// <summary>
/// The bag's item grid, one "ui_win_package_content" slot per item.
/// </summary>
public class PackageContentList : ListBase<PackageItemInfo>
{
    protected override string PrefabName
    {
        get { return "ui_win_package_content"; }
    }

    protected override Type ItemType
    {
        get { return typeof(PackageItemProp); }
    }
}
