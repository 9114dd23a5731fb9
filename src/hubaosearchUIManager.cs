using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player found by a HuBao search and what he escorts: rob him (a pvp battle started from the
/// HuBao screen) or pay for another search. pars[0] is the HuBaoSearchResp, pars[1] the HuBao
/// screen's HuBaoResp.
/// </summary>
public class hubaosearchUIManager : UIManager
{
    public UILabel oppName;
    public UILabel oppLevel;
    public UILabel oppFight;
    public UILabel itemVal;
    public UILabel searchMoney;
    public UILabel robPower;
    public UISprite itemIcon;

    private HuBaoSearchResp searchResp;
    private HuBaoResp myResp;

    protected override void InitOther()
    {
        ShowWindowAni = true;
        BackWindowAni = true;
        ShowShadow = true;

        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;

        oppName = labels[0];
        oppLevel = labels[1];
        oppFight = labels[2];
        itemVal = labels[3];
        searchMoney = labels[4];
        robPower = labels[5];
        itemIcon = sprites[0];
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        searchResp = (HuBaoSearchResp)pars[0];
        myResp = (HuBaoResp)pars[1];
        LoadValue();
        onFinished();
    }

    protected override void DoAfterEnable()
    {
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
    }

    void LoadValue()
    {
        // The next search costs what the server answered.
        myResp.searchMoney = searchResp.searchMoney;

        PlayerBaseInfo opp = searchResp.oppInfo;
        oppName.text = opp.playerName;
        oppLevel.text = "Lv." + opp.level;
        oppFight.text = opp.fight.ToString();

        HuBaoItem item = searchResp.item;
        itemIcon.spriteName = ResTableFullNameWrapper.GetItem("hubao", HuBaoTbl.GetKey(item.type, item.grade), "icon");
        itemIcon.MakePixelPerfect();
        itemVal.text = item.val.ToString();

        searchMoney.text = myResp.searchMoney.ToString();
        robPower.text = myResp.robPower + "/" + myResp.maxRobPower;
    }

    private void OnSearchClick(GameObject sender)
    {
        if (SingletonBehaviour<TopWindowContent>.instance.CheckSilver(myResp.searchMoney))
        {
            if (CheckStatusHelper.CheckRobPower(myResp.robPower))
            {
                TDGAItem.OnUse("Silver", myResp.searchMoney);
                SingletonBehaviour<HttpWrapper>.instance.HuBaoSearch(resp =>
                {
                    if (resp.success)
                    {
                        searchResp = resp;
                        LoadValue();
                        SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
                    }
                });
            }
        }
    }

    /// <summary>
    /// The HuBao screen takes the opponent from message 29 and opens the pvp battle when the level
    /// has loaded; this window closes before the level starts.
    /// </summary>
    private void OnRobClick(GameObject sender)
    {
        if (!CheckStatusHelper.CheckRobPower(myResp.robPower))
        {
            return;
        }
        PlayerBaseInfo opp = searchResp.oppInfo;
        SingletonBehaviour<BattleLoading>.instance.ResetShow(delegate
        {
            ReturnBack(gameObject, delegate
            {
                MsgCenterT<int>.instance.Broadcast(hubaoUIManager.Notify_HuBaoBattle, opp);
                HuBaoBattleReq req = new HuBaoBattleReq();
                req.playerId = opp.playerID;
                SingletonBehaviour<TalkingData>.instance.MissionId = "PVP_HuBao";
                SingletonBehaviour<HttpWrapper>.instance.StartLevel<HuBaoBattleReq>("HuBaoBattle", req);
            });
        });
    }

    private void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(gameObject);
    }
}
