/*
 * Ladder list that builds its rows from the ui_item_pvpladderrank prefab and drives each row with
 * a PVPLadderRankItem.
 */
using UnityEngine;
using System;

public class PVPLadderRankList : ListBase<PlayerBaseInfo>
{
    protected override string PrefabName
    {
        get
        {
            return "ui_item_pvpladderrank";
        }
    }

    protected override Type ItemType
    {
        get
        {
            return typeof(PVPLadderRankItem);
        }
    }
}
