/*
 * Configures the AlwaysAttack formation list: its row prefab and item type, plus locked,
 * empty-named placeholder entries that pad the list when it is not full.
 */
using System;

public class AlwaysAttackFormationWuJiangList : FormationBaseList<AlwaysAttackWuJiangEx>
{
    protected override string PrefabName
    {
        get { return "ui_item_alwaysattackformationwujiang"; }
    }

    protected override FormationWuJiangExt<AlwaysAttackWuJiangEx> CreateEmptyItem()
    {
        // The list item checks this name with IsNullOrEmpty to treat the entry as a placeholder
        // and hide its blood, dead and cover visuals.
        WuJiangBase wuJiang = new WuJiangBase() { name = string.Empty };
        AlwaysAttackWuJiangEx wuJiangEx = new AlwaysAttackWuJiangEx()
        {
            wuJiang = wuJiang
        };

        return new FormationWuJiangExt<AlwaysAttackWuJiangEx>()
        {
            wuJiangEx = wuJiangEx,
            isLock = true
        };
    }

    protected override bool AddEmptyIfNotFull
    {
        get { return true; }
    }

    protected override Type ItemType
    {
        get { return typeof(AlwaysAttackFormationWuJiangItem); }
    }
}
