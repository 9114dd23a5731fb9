/*
 * Sets up the unit list for the standard formation screen. It names the item prefab and the item
 * type and builds the placeholder entries.
 */
using UnityEngine;

using System;

public class FormationWuJiangList : FormationBaseList<FormationWuJiangEx>
{
    protected override string PrefabName
    {
        get
        {
            return "ui_item_formationwujiang";
        }
    }
    /// <summary>
    /// The placeholder has an empty name and isLock set to true, so the default isSkipSelect
    /// rejects it when clicked.
    /// </summary>
    protected override FormationWuJiangExt<FormationWuJiangEx> CreateEmptyItem()
    {
        WuJiangBase wuJiangData = new WuJiangBase()
        {
            name = string.Empty
        };
        FormationWuJiangEx wuJiangBase = new FormationWuJiangEx()
        {
            wuJiang = wuJiangData,            
        };
        FormationWuJiangExt<FormationWuJiangEx> formationWuJiangExt = new FormationWuJiangExt<FormationWuJiangEx>
        {
            wuJiangEx = wuJiangBase,
            isLock = true
        };

        return formationWuJiangExt;
    }

    protected override bool AddEmptyIfNotFull
    {
        get
        {
            return true;
        }
    }

    protected override Type ItemType
    {
        get
        {
            return typeof(FormationWuJiangItem);
        }
    }
}
