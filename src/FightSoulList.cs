/*
 * List of fight soul slots built from the ui_item_fightsoul prefab with FightSoulListItem rows,
 * padded with empty entries when not full. playFx replays each row's soul effect.
 */
using UnityEngine;

public class FightSoulList : ListBase<CheckedFightSoulItem>
{
    protected override CheckedFightSoulItem CreateEmptyItem()
    {
        return new CheckedFightSoulItem();
    }

    protected override bool AddEmptyIfNotFull
    {
        get { return true; }
    }

    protected override string PrefabName
    {
        get { return "ui_item_fightsoul"; }
    }

    protected override System.Type ItemType
    {
        get { return typeof(FightSoulListItem); }
    }
    
    public void playFx()
    {
        for (int i = 0; i < items.Count; ++i)
        {
            GameObject obj = items[i];
            FightSoulListItem item = obj.GetComponent<FightSoulListItem>();
            if (item != null)
            {
                item.showFx();
            }
        }
    }
}
