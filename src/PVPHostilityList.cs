/*
 * Hostility list that builds its rows from the ui_item_pvphositility prefab and drives each row
 * with a PVPHostilityItem.
 */
using UnityEngine;
using System;

public class PVPHostilityList : ListBase<Hostility>
{
    protected override string PrefabName
    {
        get
        {
            return "ui_item_pvphositility";
        }
    }

    protected override Type ItemType
    {
        get
        {
            return typeof(PVPHostilityItem);
        }
    }
}
