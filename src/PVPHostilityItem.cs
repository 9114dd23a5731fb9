/*
 * List row for one Hostility. Awake pulls its widgets from container components by index, and
 * DoBindValue fills the opponent's name, level and time from the bound record.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class PVPHostilityItem : ListItemBase<Hostility>
{
    public UILabel level;
    public UILabel playerName;
    public UILabel time;
    public GameObject fenge;

    /// <summary>
    /// Indices must match the order set on the prefab's containers: label 0 is the level, 1 the
    /// name and 2 the time.
    /// </summary>
    private void Awake()
    {
        List<UILabel> lbs = GetComponent<UILabelContainer>().labels;
        List<GameObject> gos = GetComponent<GameObjectContainer>().pars;
        List<OnClickWrapper> onclickwraps = GetComponent<OnClickContainer>().onClickWrappers;
        onDetailClick = onclickwraps[0];
        level = lbs[0];
        playerName = lbs[1];
        time = lbs[2];
        fenge = gos[0];
    }

    protected override void DoBindValue(Hostility val)
    {

        playerName.text = val.oppInfo.playerName;
        level.text = "Lv." + val.oppInfo.level;
        time.text = val.time;
        // The divider is shown only for even ids; for example, id 4 shows it and id 5 hides it.
        fenge.SetActive(val.id % 2 == 0);
    }
}
