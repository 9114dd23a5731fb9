/*
 * Rank board row and list types: MoWangRankList supplies the row prefab name and MoWangRankItem as
 * the row type, and each row binds one MoWangRankPlayerInfo. The top three ranks get a rank sprite
 * and their own text colour in place of the number.
 */
using System;
using UnityEngine;

public class MoWangRankItem : ListItemBase<MoWangRankPlayerInfo>
{
	public UISprite background;
    public UILabel rank;
    public UILabel playerName;
    public UILabel hurt;
    public GameObject fenge;

    void Awake()
    {
        // Fields are taken by index, so the prefab needs at least three labels, one sprite, one
        // game object and one click wrapper.
        var labels = GetComponent<UILabelContainer>().labels;
		var sprites = GetComponent<UISpriteContainer>().sprites;
        var gameobjects = GetComponent<GameObjectContainer>().pars;
        var ocws = GetComponent<OnClickContainer>().onClickWrappers;

        onDetailClick = ocws[0];
		background = sprites[0];
        rank = labels[0];
		playerName = labels[1];
        hurt = labels[2];
		fenge = gameobjects[0];
    }

    protected override void DoBindValue(MoWangRankPlayerInfo val)
    {
		string color = "bbbcc0";
		// Any rank of 3 or lower enters here; e.g. rank 2 shows sprite ui_com_paiming2, hides the
		// number label and uses e864fa.
		if(val.rank <= 3)
		{
			if(val.rank == 1)
			{
				color = "ffcd00";
			}
			else if(val.rank == 2)
			{
				color = "e864fa";
			}
			else if(val.rank == 3)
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
		// Name and damage are wrapped in [colour]...[-] tags, the colour markup UILabel parses.
		playerName.text = "[" + color + "]" + val.playerName + "[-]";
		hurt.text = "[" + color + "]" + val.hurt + Localization.instance.Get("mowanghurt") + "[-]";
        // Divider shows on even ranks only: rank 4 shows it, rank 5 hides it.
        fenge.SetActive(val.rank % 2 == 0);
    }
}

public class MoWangRankList : ListBase<MoWangRankPlayerInfo>
{
    protected override string PrefabName
    {
        get
        {
            return "ui_item_mowangrank";
        }
    }

    protected override Type ItemType
    {
        get
        {
            return typeof(MoWangRankItem);
        }
    }
}
