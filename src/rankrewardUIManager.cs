/*
 * Shows a rank reward table from data the opener supplies, with no request of its own. After
 * "ui_item_rankreward" is cached, it shows the player's rank and fills a RankRewardList from the
 * records. Each RankRewardItem shows one record's rank and up to four rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rank reward window: the player's rank and the reward records the opener hands over in
/// pars[0] (a RankRewardListResp).
/// </summary>
public class rankrewardUIManager : UIManager
{
    public UILabel myRank;
    public GameObject unRank;
    public RankRewardList rewardList;

    private RankRewardListResp resp;

    protected override void InitOther()
    {
        ShowWindowAni = true;
        BackWindowAni = true;
        ShowShadow = true;

        var labels = GetComponent<UILabelContainer>().labels;
        var pars = GetComponent<GameObjectContainer>().pars;
        myRank = labels[0];
        rewardList = pars[0].AddComponent<RankRewardList>();
        unRank = pars[1];
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // The cast throws when pars[0] is not a RankRewardListResp.
        resp = (RankRewardListResp)pars[0];
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(null, delegate
        {
            // 未上榜时显示 unRank
            unRank.SetActive(resp.myRank <= 0);
            myRank.gameObject.SetActive(resp.myRank > 0);
            myRank.text = resp.myRank.ToString();
            rewardList.UpdateList(resp.records);
            // onFinished is called without a null check, so the opener has to pass one.
            onFinished();
        }, "ui_item_rankreward");
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();
        rewardList.Reposition();
    }

    protected override void DoAfterEnable()
    {
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
    }

    private void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(gameObject);
    }
}

/// <summary>
/// One reward record: the rank it was given for and up to four reward items.
/// </summary>
public class RankRewardItem : ListItemBase<RewardRecord>
{
    public UILabel rank;
    /// <summary>
    /// Four fixed slots; any reward past the fourth is not shown.
    /// </summary>
    public List<PayGiftItemRewardProp> items;

    void Awake()
    {
        var labels = GetComponent<UILabelContainer>().labels;
        var pars = GetComponent<GameObjectContainer>().pars;
        rank = labels[0];
        items = new List<PayGiftItemRewardProp>() {
            pars[0].AddComponent<PayGiftItemRewardProp>(),
            pars[1].AddComponent<PayGiftItemRewardProp>(),
            pars[2].AddComponent<PayGiftItemRewardProp>(),
            pars[3].AddComponent<PayGiftItemRewardProp>()
        };
    }

    protected override void DoBindValue(RewardRecord val)
    {
        rank.text = val.rank.ToString();
        // For example, a record with 2 rewards binds slots 0 and 1 and hides slots 2 and 3.
        for (int i = 0; i < items.Count; i++)
        {
            if (i < val.rewardItems.Count)
            {
                items[i].gameObject.SetActive(true);
                items[i].BindValue(val.rewardItems[i]);
            }
            else
            {
                items[i].gameObject.SetActive(false);
            }
        }
    }
}

public class RankRewardList : ListBase<RewardRecord>
{
    protected override string PrefabName
    {
        get
        {
            // Has to match the prefab name cached in rankrewardUIManager.DoInitShow.
            return "ui_item_rankreward";
        }
    }

    protected override Type ItemType
    {
        get
        {
            return typeof(RankRewardItem);
        }
    }
}
