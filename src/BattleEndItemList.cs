/*
 * Lists battle drop items, each shown by a BattleEndItemProp created from the named prefab.
 */
using System;
using LocalModels.Bundles;

public class BattleEndItemList : ListBase<BattleDropItem>
{

    protected override string PrefabName
    {
        get
        {
            return "ui_win_battleend_itemContent";
        }
    }

    protected override Type ItemType
    {
        get
        {
            return typeof(BattleEndItemProp);
        }
    }
}
