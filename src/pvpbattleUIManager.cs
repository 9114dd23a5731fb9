/*
 * Drives the PvP battle HUD: it shows both sides' names, heads and health bars, and picks the
 * result window when a battle ends. AddPerson records each spawned soldier and adds its maximum
 * life to its side's total. DecreaseBlood sums the current life of that side's soldiers against
 * that total. In sequence mode it counts wins and losses, loads the next level until the series is
 * decided, then opens the result window with the tally.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class pvpbattleUIManager : BattleBaseUIManager {

    public UILabel myName;
    public UISprite myHead;
    public UISprite myBlood;
    public UILabel enemyName;
    public UISprite enemyHead;
    public UISprite enemyBlood;

    List<Soldier> mySoldiers = new List<Soldier>();
    List<Soldier> enemySoldiers = new List<Soldier>();
    int myTotalLife;
    int enemyTotalLife;

    /// <summary>
    /// Opponent fields are read from DoInitShow's parameters and handed back through
    /// LevelLoadedObj.
    /// </summary>
    string oppId = string.Empty;
    string oppName = string.Empty;
    string oppHead = string.Empty;

    bool isSeqBattle = false;
    List<LevelInfo> levelInfos;
    int count = 0;
    int winCount = 0;
    int loseCount = 0;

    protected override void InitOther()
    {
        base.InitOther();
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;

        myName = labels[4];
        myHead = sprites[2];
        myBlood = sprites[3];
        enemyName = labels[5];
        enemyHead = sprites[4];
        enemyBlood = sprites[5];
    }

    /// <summary>
    /// Must run before any soldier is added, since it zeroes both life totals; both bars start
    /// full.
    /// </summary>
    void init()
    {
        myTotalLife = 0;
        enemyTotalLife = 0;

        var playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        myName.text = playerInfo.nickName;
        BindHead(myHead, playerInfo.headTexture);
        myBlood.fillAmount = 1;

        enemyName.text = oppName;
        BindHead(enemyHead, oppHead);
        enemyBlood.fillAmount = 1;
    }

    /// <summary>
    /// An empty head name falls back to a default sprite.
    /// </summary>
    void BindHead(UISprite head, string headName)
    {
        AtlasHelper.BindDropSprite(head, (string.IsNullOrEmpty(headName) ? "wujiang_qxjg2" : headName));
    }

    /// <summary>
    /// pars[1] to pars[3] are the opponent's id, name and head. With six or more entries, pars[4]
    /// switches on sequence mode and pars[5] lists its levels. init runs before the base method.
    /// </summary>
    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        oppId = (string)pars[1];
        oppName = (string)pars[2];
        oppHead = (string)pars[3];
        if(pars.Length >= 6)
        {
            isSeqBattle = (bool)pars[4];
            levelInfos = (List<LevelInfo>)pars[5];
        }
        init();

        base.DoInitShow(pars, onFinished);
    }

    protected override void BattleEnd(object obj)
    {
        base.BattleEnd(obj);

        var endInfo = (BattleEndInfo)obj;

        // The series ends after two wins, two losses or three battles; win, loss, win gives count
        // 3 and winCount 2. Otherwise levelInfos[count] loads next, so after the first battle
        // entry 1 loads with the second argument true.
        if (isSeqBattle)
        {
            count++;
            if (endInfo.isWin)
                winCount++;
            else
                loseCount++;
            if (winCount >= 2 || loseCount >= 2 || count >= 3)
            {
                SingletonBehaviour<LevelBehaviour>.instance.C();
                ShowWindow(gameObject, "ui_win_pvpbattleend", new object[] { oppId, winCount, loseCount });
            }
            else
            {
                SingletonBehaviour<BattleLoading>.instance.ResetShow(() => {
                    MsgCenterT<int>.instance.Broadcast(3);
                    SingletonBehaviour<LevelBehaviour>.instance.StartSeqLevel(levelInfos[count], count == 1);       
                });          
            }
        }
        else
        {
           
            // Outside a series, the request type picks the result window, with the generic PvP
            // window as the default.
            if (endInfo.info is HuBaoBattleReq)
            {
                ShowWindow(gameObject, "ui_win_hubaobattleend", new object[] { endInfo });
            }
            else if (endInfo.info is TongTianBattleReq)
            {
                ShowWindow(gameObject, "ui_win_tongtianbattleend", new object[] { endInfo });
            }
            else
                ShowWindow(gameObject, "ui_win_pvpbattleend", new object[] { endInfo });
        }    
    }

    protected override void AddPerson(object obj)
    {
        base.AddPerson(obj);

        var soldier = (Soldier)obj;

        if(soldier.Camp == Soldier.CampType.my)
        {
            mySoldiers.Add(soldier);
            myTotalLife += soldier.MaxLife;
        }
        else
        {
            enemySoldiers.Add(soldier);
            enemyTotalLife += soldier.MaxLife;
        }
    }

    /// <summary>
    /// Null entries are skipped when summing; 300 life left of 1000 total gives a fill of 0.3.
    /// </summary>
    protected override void DecreaseBlood(object obj)
    {
        base.DecreaseBlood(obj);

        var soldier = (Soldier)((object[])obj)[0];

        if(soldier.Camp == Soldier.CampType.my)
        {
            int my = 0;
            for(int i = 0; i < mySoldiers.Count; i++)
            {
                if(mySoldiers[i] != null)
                {
                    my += mySoldiers[i].Life;
                }
            }
            myBlood.fillAmount = (float)my / myTotalLife;
        }
        else
        {
            int enemy = 0;
            for(int i = 0; i < enemySoldiers.Count; i++)
            {
                if(enemySoldiers[i] != null)
                {
                    enemy += enemySoldiers[i].Life;
                }
            }
            enemyBlood.fillAmount = (float)enemy / enemyTotalLife;
        }
    }

    /// <summary>
    /// Bundles the opponent's id, name and head with the sequence flag and level list.
    /// </summary>
    protected override object[] LevelLoadedObj
    {
        get
        {
            return new object[]{oppId, oppName, oppHead,isSeqBattle,levelInfos};
        }
    }
}
