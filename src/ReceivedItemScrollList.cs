using System;
using UnityEngine;

/// <summary>
/// Rewards just received, one "ui_item_receiveditem" row each, shown by RewardItemProp.
/// </summary>
public class ReceivedItemScrollList : ScrollList<RewardItem>
{
    protected override string PrefabName
    {
        get { return "ui_item_receiveditem"; }
    }

    protected override Type ItemType
    {
        get { return typeof(RewardItemProp); }
    }

    protected override void BindValue(RewardItem val, GameObject obj)
    {
        obj.GetComponent<RewardItemProp>().BindValue(val);
    }
}
