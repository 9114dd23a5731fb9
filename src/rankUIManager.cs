/*
 * Shows one ranking: DoInitShow caches "ui_item_rank", then loads the top fifty of the given type
 * and fills a RankList. RankItem formats each row, and RankList ties that prefab name to RankItem.
 * A tap on a row is passed on to the action the opener gave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ranking window: pars[0] is the ERankType, pars[1] the opener's action for a tapped player.
/// </summary>
public class rankUIManager : UIManager
{
    // 显示的名次数
    private const int rankCount = 50;

    public RankList rankList;

    private Action<RankPlayerInfo> onDetail;

    protected override void InitOther()
    {
        ShowWindowAni = true;
        BackWindowAni = true;
        ShowShadow = true;

        var pars = GetComponent<GameObjectContainer>().pars;
        rankList = pars[0].AddComponent<RankList>();
        rankList.OnDetailClick = OnRankDetail;
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // Unboxing to int works for a boxed int or an int-based enum such as ERankType; any other
        // type throws InvalidCastException.
        int rankType = (int)pars[0];
        // With as, a missing or mismatched action gives null, which OnRankDetail skips.
        onDetail = pars[1] as Action<RankPlayerInfo>;
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(null, delegate
        {
            SingletonBehaviour<HttpWrapper>.instance.LoadRank(rankType, rankCount, delegate(RankInfos infos)
            {
                rankList.UpdateList(infos.infos);
                // onFinished is called without a null check, so the opener has to pass one.
                onFinished();
            }, null);
        }, "ui_item_rank");
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();
        rankList.Reposition();
    }

    protected override void DoAfterEnable()
    {
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
    }

    private void OnRankDetail(RankPlayerInfo info)
    {
        if (onDetail != null)
        {
            onDetail(info);
        }
    }

    private void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(gameObject);
    }
}

/// <summary>
/// One ranked player; ranks 1 to 3 show the medal sprite instead of the number, as the other rank
/// rows do.
/// </summary>
public class RankItem : ListItemBase<RankPlayerInfo>
{
    public UISprite background;
    public UILabel rank;
    public UILabel playerName;
    public GameObject fenge;

    void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var gameobjects = GetComponent<GameObjectContainer>().pars;
        var ocws = GetComponent<OnClickContainer>().onClickWrappers;

        onDetailClick = ocws[0];
        background = sprites[0];
        rank = labels[0];
        playerName = labels[1];
        fenge = gameobjects[0];
    }

    protected override void DoBindValue(RankPlayerInfo val)
    {
        // Rows below third stay grey; rank 2, for example, gets "e864fa" and the sprite
        // "ui_com_paiming2" in place of its number.
        string color = "bbbcc0";
        // A rank of 0 or below also enters this branch, keeps grey and asks for a sprite with that
        // number as its suffix.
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
        // NGUI colour markup: [rrggbb] sets the colour and [-] restores the previous one.
        playerName.text = "[" + color + "]" + val.nickName + "[-]";
        // The divider shows on even ranks only: rank 4 shows it, rank 5 does not.
        fenge.SetActive(val.rank % 2 == 0);
    }
}

public class RankList : ListBase<RankPlayerInfo>
{
    protected override string PrefabName
    {
        get
        {
            // Has to match the prefab name cached in rankUIManager.DoInitShow.
            return "ui_item_rank";
        }
    }

    protected override Type ItemType
    {
        get
        {
            return typeof(RankItem);
        }
    }
}
