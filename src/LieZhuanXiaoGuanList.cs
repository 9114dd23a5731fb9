/*
 * Scroll list that builds LieZhuanGuanQiaItem cells from the "ui_item_liezhuanxiaoguan" prefab for
 * the stage list.
 */
using System;
using UnityEngine;

public class LieZhuanXiaoGuanList : ListBase<LieZhuanXiaoGuan>
{
    protected override string PrefabName
    {
        get
        {
            return "ui_item_liezhuanxiaoguan";
        }
    }

    protected override Type ItemType
    {
        get
        {
            return typeof(LieZhuanGuanQiaItem);
        }
    }
}
