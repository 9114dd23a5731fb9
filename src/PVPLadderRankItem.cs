/*
 * Ladder row for one PlayerBaseInfo. Awake fetches its widgets by index from container components,
 * and DoBindValue chooses a color and a rank display from the player's rank.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class PVPLadderRankItem : ListItemBase<PlayerBaseInfo>
{
    public UISprite background;
    public UILabel rank;
    public UILabel playerName;
    public UILabel level;
    public GameObject fenge;

    private void Awake()
    {
        List<UILabel> lbs = GetComponent<UILabelContainer>().labels;
        List<UISprite> ss = GetComponent<UISpriteContainer>().sprites;
        List<GameObject> gos = GetComponent<GameObjectContainer>().pars;
        List<OnClickWrapper> onclickwraps = GetComponent<OnClickContainer>().onClickWrappers;
        onDetailClick = onclickwraps[0];
        background = ss[0];
        rank = lbs[0];
        playerName = lbs[1];
        level = lbs[2];
        fenge = gos[0];
    }

    protected override void DoBindValue(PlayerBaseInfo val)
    {
        // This is the default color for ranks above 3. Ranks 1, 2 and 3 get their own NGUI color
        // codes, which are wrapped around the name and level below.
        string color = "bbbcc0";
        // The top three show a sprite named ui_com_paiming plus the rank in place of the number
        // label; rank 2, for example, uses ui_com_paiming2. Ranks of 0 or below also take this
        // branch, keeping the default color.
        if (val.rank <= 3)
        {
            if (val.rank == 1)
            {
                color = "ffcd00";
            }
            else if (val.rank == 2)
            {
                color = "e864fa";
            }
            else if (val.rank == 3)
            {
                color = "00ff00";
            }
            background.gameObject.SetActive(true);
            rank.gameObject.SetActive(false);
            background.spriteName = "ui_com_paiming" + val.rank;
        }
        else
        {
            background.gameObject.SetActive(false);
            rank.gameObject.SetActive(true);
            rank.text = val.rank.ToString();
        }
        playerName.text = string.Format("[{0}]{1}[-]", color, val.playerName);
        level.text = string.Format("[{0}]Lv.{1}[-]", color, val.level);
        // The divider is shown on even ranks, so it appears on every other row.
        fenge.SetActive(val.rank % 2 == 0);
    }
}
