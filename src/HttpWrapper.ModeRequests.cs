/*
 * Client calls for the game's side modes: daily tasks, mail, sign-in, summoning, free power, the
 * HengSao, QunXiong, MoWang, HuBao, TongTian and WangZhe modes, fight souls, ranks, VIP gifts and
 * growth funds. Most methods take one of two shapes. A local read hands data already held in the
 * shared caches (taskCache, mailCache, signCache, moWangCache, huBaoCache, tongTianCache,
 * wangZheCache, payCache and others) straight to onFinished. A server call fills a request object,
 * sends it through HttpRequest under an endpoint name, and in its success delegate writes the
 * returned playerInfo, heroes, package items and mode state into those caches before calling
 * onFinished, so a callback that reads the caches sees the server's new state. Several battle-end
 * handlers also set isInited to true once their cache updates are done, and U9Login goes to
 * HttpBehaviour directly.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;
using ICSharpCode.SharpZipLib.Zip;
using GameFramework;

public partial class HttpWrapper : SingletonBehaviour<HttpWrapper>
{
    /// <summary>
    /// Decides whether a daily task is shown. A task with clickReward set is dropped. For ids
    /// starting with "completeguanka" or "chapter", a param1Type of "1" makes param1 a stage number
    /// the player must have reached: with param1 "5", a CurrentDaGuanIndex of 4 hides the task and
    /// 5 shows it. For ids starting with "liezhuan", a param1Type of "0" or empty makes param1 a
    /// hero name that must be owned. Every other id, and either prefix with a blank param1, counts
    /// as valid.
    /// </summary>
    bool isValid(TaskContent task)
    {
        if ( task.clickReward )
            return false;

        // Both values are trimmed so that surrounding whitespace in the DailyTask table cannot
        // stop the "1" and "0" comparisons or the empty checks from matching.
        string param1Type = ResTableFullNameWrapper.GetItem("DailyTask", task.taskId, "param1Type" ).Trim();
        string param1 = ResTableFullNameWrapper.GetItem("DailyTask", task.taskId, "param1" ).Trim();

        if ( task.taskId.StartsWith("completeguanka") || task.taskId.StartsWith("chapter") )
        {
            if ( param1Type.Equals("1") )
            {
                if ( !string.IsNullOrEmpty(param1) )
                {
                    // int.Parse throws FormatException if param1 holds anything but an integer,
                    // and the exception leaves isValid and syncDailyTask without reaching the
                    // callback.
                    int guanka = int.Parse(param1);
                    return CurrentDaGuanIndex >= guanka;
                }
            }
            return true;
        }
        else if ( task.taskId.StartsWith("liezhuan") )
        {
            if ( param1Type.Equals("0") || string.IsNullOrEmpty(param1Type) )
            {
                if ( !string.IsNullOrEmpty(param1) )
                {
                    // A null lookup means the hero is not in wuJCache, so the task is hidden; a
                    // found entry without isWuJiang set is hidden as well.
                    WuJiangBase wuJiang = wuJCache.FindWuJiangInfo(param1);
                    return wuJiang != null && wuJiang.isWuJiang;
                }
            }
            return true;
        }

        return true;
    }

    /// <summary>
    /// Builds the task list from taskCache alone, with no server call. It keeps only the tasks
    /// isValid accepts and hands the sorted list to onFinished synchronously.
    /// </summary>
    public void syncDailyTask( Action<DailyTaskInfo> onFinished, Action onError = null )
    {
        DailyTaskInfo info = new DailyTaskInfo();
        for ( int i = 0; i < taskCache.taskContents.Count; ++i )
        {
            TaskContent task = taskCache.taskContents[i];
            if ( isValid(task) )
                info.tasks.Add( task );
        }

        // Orders by taskId with string.CompareTo, a culture-aware text comparison and not a
        // numeric one, so "chapter10" sorts before "chapter2".
        info.tasks.Sort( delegate(TaskContent t1, TaskContent t2) 
        {
            return t1.taskId.CompareTo( t2.taskId );
        }
        ); 

        if ( onFinished != null )
            onFinished( info );
    }

    /// <summary>
    /// Claims a daily task reward, sending the task id as accStr. On success the returned player
    /// info, heroes and package items are written to the caches first, then onFinished receives the
    /// server's success and levelup flags in that order.
    /// </summary>
    public void clickDailyTaskReward( string taskId, Action<bool, bool> onFinished, Action onError = null )
    {
        ServerAccept acc = new ServerAccept();
        acc.accStr = taskId;
        HttpRequest<ServerAccept, DailyTaskResp>( "clickReward", acc, delegate( DailyTaskResp resp )
        {
            playerInfo.CopyFrom(resp.playerInfo);
            var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
            var items = wuJCache.UpdatePackageItems(resp.packageItems);
            if ( onFinished != null )
                onFinished( resp.success, resp.levelup );
        }, onError, true, true, true, false );
    }

    /// <summary>
    /// Filters mailCache locally and sends nothing; the kept mails are copied one by one into a
    /// fresh PlayerMailInfo.
    /// </summary>
    public void getMailList(Action<PlayerMailInfo> onFinished, Action onError = null)
    {
        PlayerMailInfo mailInfo = new PlayerMailInfo();
        var mails = mailCache.FindMails(delegate( PlayerMailDetail mail)
        {
            // The deadline is compared as Unix milliseconds: if now minus the 1970 epoch is
            // 1,000,000 ms, a deadline of 1,000,001 is kept and one of exactly 1,000,000 is
            // dropped, because the difference must be strictly positive.
            return mail.deadline - (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds > 0;
        }
        );

        for ( int i = 0; i < mails.Length; i++ )
        {
            mailInfo.mails.Add(mails[i]);
        }

        if ( onFinished != null )
            onFinished(mailInfo);
    }

    /// <summary>
    /// Collects a mail attachment, with isPersonal and mailId naming the mail. Player, heroes and
    /// package items are refreshed from the response. The cached mail is replaced only when the
    /// server returns one. onFinished gets resp.status, an int whose values are not interpreted in
    /// this code.
    /// </summary>
    public void clickMailAttachement(bool isPersonal, long mailId, Action<int> onFinished, Action onError = null)
    {
        MailReq req = new MailReq();
        req.isPersonal = isPersonal;
        req.mailId = mailId;
        HttpRequest <MailReq, ClickMailAttachementResp>( "clickMailAttachement",  req, delegate(ClickMailAttachementResp resp)
        {
            playerInfo.CopyFrom(resp.playerInfo);
            var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
            var items = wuJCache.UpdatePackageItems(resp.packageItems);
            if ( resp.mail != null )
                mailCache.UpdateMail(resp.mail);
            if ( onFinished != null )
                onFinished(resp.status);
        }, onError, true, true, true, false);
    }

    /// <summary>
    /// Marks a mail as read; the whole returned PlayerMailDetail goes into mailCache.UpdateMail,
    /// and onFinished takes no arguments.
    /// </summary>
    public void readMail( bool isPersonal, long mailId, Action onFinished, Action onError = null )
    {
        MailReq req = new MailReq();
        req.isPersonal = isPersonal;
        req.mailId = mailId;
        HttpRequest<MailReq, PlayerMailDetail>( "readMail", req, delegate(PlayerMailDetail detail)
        {
            mailCache.UpdateMail( detail );
            if ( onFinished != null )
                onFinished();
        }, onError, true, true, true, false );
    }

    /// <summary>
    /// Syncs system notices with a request built by the caller. The server time is applied through
    /// UpdateTimeInfo before playerInfo is copied, and onFinished receives only resp.notice, not
    /// the extended response.
    /// </summary>
    public void syncSysInfo(ServerAccept req, Action<SysNotice> onFinished, Action onError = null)
    {
        HttpRequest<ServerAccept, SysNoticeEx>( "syncSysInfo", req, delegate ( SysNoticeEx resp )
        {
            UpdateTimeInfo(resp.time);
            playerInfo.CopyFrom(resp.playerInfo);
            if ( onFinished != null )
                onFinished(resp.notice);
        }, onError, true, true, false, false);
    }

    //签到
    public void GetSignInitResp(Action<SignInitResp> onFinished, Action onError = null)
    {
        // Returns the sign-in state held in signCache with no request; SignToday keeps it current
        // through UpdateSignInitResp.
        if(onFinished != null)
            onFinished(signCache.signInitResp);
    }
    /// <summary>
    /// Signs in for the given day. The same day value is passed with the response to
    /// signCache.UpdateSignInitResp, so the cached state records which day was signed. Only a
    /// single hero and a single package item are updated, not lists.
    /// </summary>
    public void SignToday(int day, Action<bool> onFinished, Action onError = null)
    {
        SignReq req = new SignReq();
        req.day = day;
        HttpRequest<SignReq, SignResp>("SignToday", req, delegate(SignResp resp)
        {
            playerInfo.CopyFrom(resp.playerInfo);
            var wjInfo = wuJCache.UpdateWuJiangInfo(resp.info);
            var itemInfo = wuJCache.UpdatePackageItem(resp.packageItem);
            signCache.UpdateSignInitResp(day, resp);
            if ( onFinished != null )
                onFinished(resp.success);
        }, onError,true,true,true,true);
    }

    //玩家等级提升
    public void getPlayerLevelUp(ServerAccept req, Action<PlayerLevelUpInfo> onFinished, Action onError = null)
    {
        // Fetches level-up data, calling HttpRequest with only the four leading arguments.
        // onFinished gets resp.levelupInfo after player, heroes and items are updated.
        HttpRequest<ServerAccept, PlayerLevelupInfoExt>( "getPlayerLevelUp", req, delegate ( PlayerLevelupInfoExt resp)
        {
            playerInfo.CopyFrom(resp.playerInfo);
            var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
            var items = wuJCache.UpdatePackageItems(resp.packageItems);
            if ( onFinished != null )
                onFinished( resp.levelupInfo );
        }, onError );
    }

    /// <summary>
    /// Hands the result of GetSummonWuJiangs to onFinished synchronously; nothing is sent.
    /// </summary>
    public void InitSummon( Action<List<WuJiangBase>> onFinished, Action onError = null )
    {
        if ( onFinished != null )
            onFinished( GetSummonWuJiangs() );
    }

    /// <summary>
    /// Summons a hero by name. Only the returned hero entry is written to wuJCache; playerInfo is
    /// not copied in this handler.
    /// </summary>
    public void SummonWuJiang( string wuJiangName, Action<bool> onFinished, Action onError = null )
    {
        SummonReq req = new SummonReq(){ name = wuJiangName };

        HttpRequest<SummonReq, SummonResp>( "SummonWuJiang", req, delegate(SummonResp resp)
        {
            var wujInfo = wuJCache.UpdateWuJiangInfo(resp.wuJiangBase);
            if ( onFinished != null )
                onFinished( resp.success );
        }, onError, true, true, true, true );
    }

    /// <summary>
    /// Sorts the list from GetAllWuJiangs in place and returns it. Both comparers put larger values
    /// first by comparing y to x: powerCountCompare uses AssetHelper.FreePowerCount and lvCompare
    /// uses level. They are passed to Sort&lt;WuJiangBase&gt;.By in that order.
    /// </summary>
    public List<WuJiangBase> GetFreePowerWuJiangs()
    {
        List<WuJiangBase> wuJiangs = GetAllWuJiangs();
        Func<WuJiangBase, WuJiangBase, int> lvCompare = delegate(WuJiangBase x, WuJiangBase y)
        {
            return y.level.CompareTo( x.level );
        };
        Func<WuJiangBase, WuJiangBase, int> powerCountCompare = delegate(WuJiangBase x, WuJiangBase y)
        {
            // With x at count 3 and y at count 1, 1.CompareTo(3) is negative, so x sorts ahead of
            // y.
            int yCount = AssetHelper.FreePowerCount( y );
            return yCount.CompareTo( AssetHelper.FreePowerCount( x ) );
        };
        wuJiangs.Sort( Sort<WuJiangBase>.By( new Func<WuJiangBase, WuJiangBase, int>[]{ powerCountCompare, lvCompare } ) );
        return wuJiangs;
    }

    /// <summary>
    /// Passes the cached freePowerInit synchronously; GetFreePower copies each server answer into
    /// it.
    /// </summary>
    public void InitFreePower( Action<FreePowerResp> onFinished, Action onError = null )
    {
        if ( onFinished != null )
            onFinished(freePowerInit);
    }

    /// <summary>
    /// Requests free power for slot id and the named hero. resp.freePowerResp is copied into
    /// freePowerInit so later InitFreePower calls see it, and the whole response goes to
    /// onFinished.
    /// </summary>
    public void GetFreePower( int id, string wuJiangName, Action<GetFreePowerResp> onFinished, Action onError = null )
    {
        GetFreePowerReq req = new GetFreePowerReq();
        req.id = id;
        req.wuJiangName = wuJiangName;
        HttpRequest<GetFreePowerReq, GetFreePowerResp>( "GetFreePower", req, delegate ( GetFreePowerResp resp )
        {
            freePowerInit.CopyFrom(resp.freePowerResp);
            playerInfo.CopyFrom(resp.playerInfo);
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    /// <summary>
    /// Passes both HengSao stage sets from hengsaoCache.initPb, changbanpo first and qixingguan
    /// second. onFinished must be non-null, since it is called without a check.
    /// </summary>
    public void LoadHengSaoDaGuanInfo( Action<HengSaoDaGuanAll, HengSaoDaGuanAll> onFinished, Action onError = null )
    {
        onFinished( hengsaoCache.initPb.changbanpo, hengsaoCache.initPb.qixingguan );
    }

    /// <summary>
    /// Reports a HengSao battle result. From the nested BattleEndResp the player info, hero
    /// details, heroes, package items and formation are applied. The stage and sub-stage info then
    /// go to hengsaoCache, isInited is set, and onFinished gets the inner battleEnd.resp.
    /// </summary>
    public void HengSaoBattleEnd(int daGuanId, int xiaoGuanId, bool isWin, int activeCount, Action<BattleEndResp> onFinished, Action onError = null)
    {
        HengSaoEndPB req = new HengSaoEndPB();
        req.daguanID = daGuanId;
        req.xiaoguanID = xiaoGuanId;
        req.isWin = isWin;
        req.activePlayerCount = activeCount;
        HttpRequest<HengSaoEndPB, HengSaoBattleEndResp>( "HengSaoBattleEnd", req, delegate( HengSaoBattleEndResp resp )
        {
            var battleEnd = resp.battleEndResp;
            playerInfo.CopyFrom(battleEnd.playerInfo);
            wuJCache.UpdateWuJiangDetails(battleEnd.wuJiangDetails);
            var wujiangs = wuJCache.UpdateWuJiangs(battleEnd.infos);
            var items = wuJCache.UpdatePackageItems(battleEnd.packageItems);
            wuJCache.formation.CopyFrom(battleEnd.formation);
            hengsaoCache.UpdateDaGuanInfo(resp.daGuanInfo);
            hengsaoCache.UpdateXiaoGuanInfo(resp.xiaoGuanInfo);
            isInited = true;
            if ( onFinished != null )
                onFinished( battleEnd.resp );
        }, onError );
    }

    /// <summary>
    /// Looks up the QunXiong formation for a stage id in the cached init data.
    /// </summary>
    public Formation QunXiongFormation(int daguanID)
    {
        return qunxiongCache.initPb.FindFormation( daguanID );
    }

    /// <summary>
    /// onFinished must be non-null; it receives the cached init object itself.
    /// </summary>
    public void LoadQunXiongInfo( Action<QunXiongInitPB> onFinished, Action onError = null )
    {
        onFinished( qunxiongCache.initPb );
    }

    /// <summary>
    /// Follows the same steps as HengSaoBattleEnd, except that no formation is copied and the stage
    /// info goes to qunxiongCache.
    /// </summary>
    public void QunXiongBattleEnd(int daGuanId, int xiaoGuanId, bool isWin, int activeCount, Action<BattleEndResp> onFinished, Action onError = null)
    {
        QunXiongEndPB req = new QunXiongEndPB();
        req.daguanID = daGuanId;
        req.xiaoguanID = xiaoGuanId;
        req.isWin = isWin;
        req.activePlayerCount = activeCount;
        HttpRequest<QunXiongEndPB, QunXiongBattleEndResp>( "QunXiongBattleEnd", req, delegate( QunXiongBattleEndResp resp )
        {
            var battleEnd = resp.battleEndResp;
            playerInfo.CopyFrom(battleEnd.playerInfo);
            wuJCache.UpdateWuJiangDetails(battleEnd.wuJiangDetails);
            var wujiangs = wuJCache.UpdateWuJiangs(battleEnd.infos);
            var items = wuJCache.UpdatePackageItems(battleEnd.packageItems);
            qunxiongCache.UpdateDaGuanInfo(resp.daGuanInfo);
            qunxiongCache.UpdateXiaoGuanInfo(resp.xiaoGuanInfo);
            isInited = true;
            if ( onFinished != null )
                onFinished( battleEnd.resp );
        }, onError );
    }

    /// <summary>
    /// onFinished must be non-null; it receives the cached moWangCache.resp.
    /// </summary>
    public void InitMoWangResp( Action<MoWangResp> onFinished, Action onError = null )
    {
        onFinished( moWangCache.resp );
    }

    public MoWangResp GetMoWangResp()
    {
        return moWangCache.resp;
    }

    /// <summary>
    /// Fetches MoWang state for the current player id. The response goes only to onFinished and
    /// moWangCache is left as it was, so GetMoWangResp and InitMoWangResp keep returning the
    /// earlier data.
    /// </summary>
    public void LoadMoWangResp( Action<MoWangResp> onFinished, Action onError = null )
    {
        MoWangReq req = new MoWangReq();
        req.playerId = playerInfo.playerId;
        HttpRequest<MoWangReq, MoWangResp>( "LoadMoWangResp", req, delegate( MoWangResp resp )
        {
            if ( onFinished != null )
                onFinished( resp );
        }, onError, true, true, true, false );
    }

    /// <summary>
    /// Sends the damage dealt. moWangCache is updated from the nested moWangResp before isInited is
    /// set and the callback runs.
    /// </summary>
    public void MoWangBattleEnd(int hurt, Action<MoWangBattleEndResp> onFinished, Action onError = null)
    {
        MoWangBattleEndReq req = new MoWangBattleEndReq();
        req.hurt = hurt;
        HttpRequest<MoWangBattleEndReq, MoWangBattleEndResp>( "MoWangBattleEnd", req, delegate( MoWangBattleEndResp resp )
        {
            moWangCache.UpdateMoWangResp(resp.moWangResp);
            isInited = true;
            if ( onFinished != null )
                onFinished(resp);
        }, onError );
    }

    /// <summary>
    /// Buys a MoWang buff of the given type. Player info and the MoWang state are both refreshed
    /// before onFinished gets the success flag.
    /// </summary>
    public void MoWangBuff(int buffType, Action<bool> onFinished, Action onError = null)
    {
        MoWangBuffReq req = new MoWangBuffReq();
        req.buffType = buffType;
        HttpRequest<MoWangBuffReq, MoWangBuffResp>( "MoWangBuff", req, delegate( MoWangBuffResp resp )
        {
            playerInfo.CopyFrom(resp.playerInfo);
            moWangCache.UpdateMoWangResp(resp.moWangResp);
            if ( onFinished != null )
                onFinished( resp.success );
        }, onError, true, true, true, false );
    }

    /// <summary>
    /// Builds a new RankRewardListResp from the cached reward records and the player's cached rank.
    /// The records are added into the response's own list, so the cache's list is not handed out,
    /// though the record objects are shared.
    /// </summary>
    public RankRewardListResp GetMoWangReward()
    {
        RankRewardListResp resp = new RankRewardListResp();
        foreach(RewardRecord record in moWangCache.rewards)
        {
            resp.records.Add( record );
        }
        resp.myRank = moWangCache.resp.myRank;
        return resp;
    }

    /// <summary>
    /// Builds the same shape as GetMoWangReward from wangZheCache, taking the rank from
    /// wangZheInfo.info.rank.
    /// </summary>
    public RankRewardListResp GetWangZheReward()
    {
        RankRewardListResp resp = new RankRewardListResp();
        foreach(RewardRecord record in wangZheCache.wangZheInfo.records)
        {
            resp.records.Add( record );
        }
        resp.myRank = wangZheCache.wangZheInfo.info.rank;
        return resp;
    }

    /// <summary>
    /// Requests a page of the MoWang ranking from start with count entries. onFinished is passed
    /// straight through as the success handler, so no cache is touched.
    /// </summary>
    public void GetMoWangRank( int start, int count, Action<MoWangRankResp> onFinished, Action onError = null )
    {
        MoWangRankReq req = new MoWangRankReq();
        req.start = start;
        req.count = count;
        HttpRequest<MoWangRankReq, MoWangRankResp>( "GetMoWangRank" , req, onFinished, onError );
    }

    /// <summary>
    /// Reads the formation out of the cached MoWang response on each access.
    /// </summary>
    public Formation MoWangFormation
    {
        get
        {
            return moWangCache.resp.formation;
        }
    }

    /// <summary>
    /// Sums fight over the formation's heroes that wuJCache knows; unknown names add nothing. Slots
    /// worth 1200 and 800 plus one unknown name give 2000, and an empty formation gives 0.
    /// </summary>
    public int GetFormationFight(Formation formation)
    {
        int fightCount = 0;
        for(int i = 0; i < formation.wuJiangs.Count; ++i)
        {
            string wuJiang = formation.wuJiangs[i].wuJiang;
            WuJiangBase wuJiangBase = wuJCache.FindWuJiangInfo(wuJiang);
            if ( wuJiangBase != null )
                fightCount += wuJiangBase.fight;
        }
        return fightCount;
    }

    //战魂
    public FightSoulItem[] checkFightSouls()
    {
        // Returns whatever array fightSoulCache.getFightSoulItems produces.
        return fightSoulCache.getFightSoulItems();
    }

    public int FightSoulCount()
    {
        return fightSoulCache.size();
    }

    /// <summary>
    /// Counts cached fight souls matching both type and star; FindAll builds a new list whose Count
    /// is returned.
    /// </summary>
    public int FightSoulCount( int type, int star )
    {
        return fightSoulCache.soulItems.FindAll(delegate(FightSoulItem fightSoul){
            return fightSoul.type == type && fightSoul.star == star;
        }
        ).Count;
    }

    /// <summary>
    /// Equips soul soulId into slot pos of the hero. On success the hero detail is replaced, then
    /// fightSoulCache is cleared and refilled from resp.soulItems. Because the clear comes first,
    /// any soul the response does not list drops out of the cache.
    /// </summary>
    public void EquipFightSoul( string wuJiang, int pos, int soulId, Action<bool> onFinished, Action onError = null )
    {
        EquipFightSoulReq req = new EquipFightSoulReq();
        req.wuJiang = wuJiang;
        req.pos = pos;
        req.soulId = soulId;
        HttpRequest<EquipFightSoulReq, EquipFightSoulResp>( "EquipFightSoul", req, delegate( EquipFightSoulResp resp )
        {
            var wujiang = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            fightSoulCache.clear();
            fightSoulCache.UpdateFightSouls(resp.soulItems);
            if ( onFinished != null )
                onFinished( resp.success );
        }, onError, true, true, true, true );
    }

    /// <summary>
    /// Feeds the souls in eatIds into the hero's slot pos. The cache is changed incrementally,
    /// removing each id the server reports in removedSoulIds, which is the server's list and not
    /// eatIds. onFinished gets success first, then isLevelup.
    /// </summary>
    public void eatFightSoul( string wuJiang, int pos, List<int> eatIds, Action<bool, bool> onFinished, Action onError = null )
    {
        EatFightSoulReq req = new EatFightSoulReq();
        req.wuJiang = wuJiang;
        req.pos = pos;
        req.eatSoulIds = eatIds;
        HttpRequest <EatFightSoulReq, EatFightSoulResp>( "EatFightSoul", req, delegate( EatFightSoulResp resp )
        {
            var wujiang = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            foreach (var soulId in resp.removedSoulIds)
                fightSoulCache.removeFightSoul(soulId);
            if ( onFinished != null )
                onFinished( resp.success, resp.isLevelup );
        }, onError, true, true, true, true );
    }

    /// <summary>
    /// One-step equip for a hero: the returned hero detail is applied, the added soul items are
    /// merged into the cache, and then each reported removed id is taken out, in that order.
    /// </summary>
    public void equipFightSoulOne( string wuJiang, Action<bool> onFinished, Action onError = null )
    {
        EquipFightSoulOneReq req = new EquipFightSoulOneReq();
        req.wuJiang = wuJiang;
        HttpRequest<EquipFightSoulOneReq, EquipFightSoulOneResp>( "EquipFightSoulOne", req, delegate ( EquipFightSoulOneResp resp )
        {
            var wujiang = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            fightSoulCache.UpdateFightSouls(resp.addedSoulItems);
            foreach (var soulId in resp.removedSoulIds)
                fightSoulCache.removeFightSoul(soulId);
            if ( onFinished != null )
                onFinished( resp.success );
        }, onError, true, true, true, true );
    }

    // Hu Bao
    public void InitHuBao( Action<HuBaoResp> onFinished, Action onError = null )
    {
        // onFinished must be non-null; it receives the cached huBaoCache.resp.
        onFinished( huBaoCache.resp );
    }

    /// <summary>
    /// Loads HuBao state for the current player. Each successful load increments
    /// huBaoCache.updateIndex, but the response itself is passed only to onFinished and is not
    /// stored.
    /// </summary>
    public void LoadHuBao( Action<HuBaoResp> onFinished, Action onError = null )
    {
        HuBaoReq req = new HuBaoReq();
        req.playerId = playerInfo.playerId;
        HttpRequest<HuBaoReq, HuBaoResp>( "LoadHuBaoResp", req, delegate( HuBaoResp resp )
        {
            ++huBaoCache.updateIndex;
            if ( onFinished != null )
                onFinished( resp );
        }, onError, true, true, true, true );
    }

    /// <summary>
    /// Returns the cache's own list, so changes a caller makes to it change the cache.
    /// </summary>
    public List<HuSongItem> GetHuSongItems()
    {
        return huBaoCache.huSongItems;
    }

    /// <summary>
    /// Starts an escort with the caller's request; the item in the EndHuSongResp answer replaces
    /// the cached HuBao item.
    /// </summary>
    public void StartHuSong(StartHuSongReq req, Action<bool> onFinished, Action onError = null)
    {
        HttpRequest<StartHuSongReq, EndHuSongResp>( "StartHuSong", req, delegate ( EndHuSongResp resp )
        {
            huBaoCache.UpdateHuBaoItem( resp.item );
            if ( onFinished != null )
                onFinished( resp.success );
        }, onError );
    }

    /// <summary>
    /// Collects the reward at slot pos. The HuBao item, player info and a single package item are
    /// updated before the whole response is passed on.
    /// </summary>
    public void GetHuBaoReward(int pos, Action<HuBaoRewardResp> onFinished, Action onError = null)
    {
        HuBaoRewardReq req = new HuBaoRewardReq();
        req.pos = pos;
        HttpRequest<HuBaoRewardReq, HuBaoRewardResp>( "GetHuBaoReward", req, delegate( HuBaoRewardResp resp )
        {
            huBaoCache.UpdateHuBaoItem( resp.item );
            playerInfo.CopyFrom( resp.playerInfo );
            var item = wuJCache.UpdatePackageItem( resp.packageItem );
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    /// <summary>
    /// Searches with the current player id; the result goes only to onFinished.
    /// </summary>
    public void HuBaoSearch(Action<HuBaoSearchResp> onFinished, Action onError = null)
    {
        HuBaoSearchReq req = new HuBaoSearchReq();
        req.playerId = playerInfo.playerId;
        HttpRequest<HuBaoSearchReq, HuBaoSearchResp>( "HuBaoSearch", req, delegate( HuBaoSearchResp resp )
        {
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    /// <summary>
    /// Reports a HuBao battle against playerId. Player info and the whole cached HuBao response are
    /// replaced, then isInited is set before the callback.
    /// </summary>
    public void HuBaoBattleEnd(string playerId, bool isWin, Action<HuBaoBattleEndResp> onFinished, Action onError = null)
    {
        HuBaoBattleEndReq req = new HuBaoBattleEndReq();
        req.playerId = playerId;
        req.isWin = isWin;
        HttpRequest<HuBaoBattleEndReq, HuBaoBattleEndResp>( "HuBaoBattleEnd", req, delegate( HuBaoBattleEndResp resp )
        {
            playerInfo.CopyFrom( resp.playerInfo );
            huBaoCache.UpdateHuBaoResp( resp.resp );
            isInited = true;
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    /// <summary>
    /// Requests rob records with the given count and passes the response through without caching
    /// it.
    /// </summary>
    public void GetRobRecords(int count, Action<RobRecordResp> onFinished, Action onError = null)
    {
        RobRecordReq req = new RobRecordReq();
        req.count = count;
        HttpRequest<RobRecordReq, RobRecordResp>( "GetRobRecords", req, delegate( RobRecordResp resp )
        {
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    /// <summary>
    /// Returns true if the hero appears in the formation of any HuBao item whose status is not 0;
    /// items with status 0 are skipped whatever their formation holds. The name match is an exact
    /// string Equals.
    /// </summary>
    public bool HuBaoWuJiangExist(string wuJiangName)
    {
        foreach(HuBaoItem item in huBaoCache.resp.items)
        {
            if ( item.status == 0 )
                continue;
            if ( item.formation.wuJiangs.Exists( delegate (FormationPos pos ){
                return pos.wuJiang.Equals(wuJiangName);
            }
            
            ) )
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads the formation out of the cached HuBao response on each access.
    /// </summary>
    public Formation HuBaoFormation
    {
        get
        {
            return huBaoCache.resp.formation;
        }
    }

    /// <summary>
    /// Linear search that returns the first entry whose pos matches, or null when none does.
    /// </summary>
    public FormationPos FindFormationPos(Formation formation, int pos)
    {
        for( int i = 0; i < formation.wuJiangs.Count; ++i)
        {
            if ( formation.wuJiangs[i].pos == pos )
            {
                return formation.wuJiangs[i];
            }
        }
        return null;
    }

    // Tong Tian Ta
    public TongTianInfo GetTongTianInfo()
    {
        return tongTianCache.info;
    }

    /// <summary>
    /// Delegates the floor lookup by id to tongTianCache.findFloor.
    /// </summary>
    public TongTianFloorItem GetTongTianFloorItem(int floorID)
    {
        return tongTianCache.findFloor(floorID);
    }

    /// <summary>
    /// Resets TongTian with an empty ServerAccept; only the cached TongTian info is replaced from
    /// the response.
    /// </summary>
    public void ResetTongTian(Action onFinished, Action onError = null)
    {
        ServerAccept req = new ServerAccept();
        HttpRequest<ServerAccept, TongTianResetResp>( "ResetTongTian", req, delegate(TongTianResetResp resp)
        {
            tongTianCache.UpdateTongTianInfo(resp.info);
            if ( onFinished != null )
                onFinished();
        }, onError, true, true, true, true );
    }

    /// <summary>
    /// Returns the hero name at formation position pos, or string.Empty when no name is there or
    /// that hero is dead, so callers see a dead hero's slot as empty.
    /// </summary>
    private string checkTongTianWuJiangName(TongTianInfo info, int pos)
    {
        string name = info.formation.checkWuJiangName(pos);
        if ( string.IsNullOrEmpty( name ) )
            return string.Empty;

        if ( info.isDead(name) )
            return string.Empty;
        return name;
    }

    /// <summary>
    /// Builds the TongTian formation view locally, with no request. Every cached entry with
    /// isWuJiang set is wrapped with its dead flag. The names at formation positions 1 to 4 fill
    /// wuJiang0 to wuJiang3, then the list is sorted.
    /// </summary>
    public void TongTianFormation( Action<FormationResp<TongTianWuJiangEx>> onFinished, Action onError = null )
    {
        FormationResp<TongTianWuJiangEx> resp = new FormationResp<TongTianWuJiangEx>();
        TongTianInfo info = tongTianCache.info;

        List<WuJiangBase> wuJiangs = wuJCache.FindWuJiangs(delegate(WuJiangBase wuJiang){
            return wuJiang.isWuJiang;
        }
        );

        for(int i = 0; i < wuJiangs.Count;++i)
        {
            TongTianWuJiangEx wuJiangEx = new TongTianWuJiangEx();
            wuJiangEx.wuJiang = wuJiangs[i];
            wuJiangEx.isDead = info.isDead( wuJiangs[i].name );
            resp.wuJiangs.Add( wuJiangEx );
        }

        resp.wuJiang0 = checkTongTianWuJiangName(info, 1);
        resp.wuJiang1 = checkTongTianWuJiangName(info, 2);
        resp.wuJiang2 = checkTongTianWuJiangName(info, 3);
        resp.wuJiang3 = checkTongTianWuJiangName(info, 4);

        // Sorts by fight, highest first, pushing dead heroes down by subtracting 999999. A living
        // hero at 500 stays at 500 while a dead one at 5000 becomes -994999, so the living one
        // comes first; two dead heroes keep their order by fight.
        resp.wuJiangs.Sort(delegate(TongTianWuJiangEx item1, TongTianWuJiangEx item2) {
            float fight1 = item1.wuJiang.fight ;
            float fight2 = item2.wuJiang.fight ;

            if ( item1.isDead )
                fight1 -= 999999;
            if ( item2.isDead )
                fight2 -= 999999;

            return fight2.CompareTo( fight1 );
        });

        if ( onFinished != null )
            onFinished( resp );
    }

    /// <summary>
    /// Applies the battle result to player info, TongTian info, floor items and fight souls. The
    /// battle info is cleared only when resp.resp.isGameOver is true, and this runs after the info
    /// update, so the clear is the last change.
    /// </summary>
    public void TongTianBattleEnd(TongTianBattleEndReq req, Action<TongTianBattleEndRespEx> onFinished, Action onError = null)
    {
        HttpRequest<TongTianBattleEndReq, TongTianBattleEndRespEx>( "TongTianBattleEnd", req, delegate( TongTianBattleEndRespEx resp )
        {
            playerInfo.CopyFrom(resp.playerInfo);
            tongTianCache.UpdateTongTianInfo(resp.info);
            tongTianCache.UpdateFloorItems(resp.floors);
            fightSoulCache.UpdateFightSouls(resp.fightSoulItems);
            if ( resp.resp.isGameOver )
                tongTianCache.clearBattleInfo();
            isInited = true;
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    /// <summary>
    /// Sends TongTianSaoDang for the current player, then applies the returned player info,
    /// TongTian info and fight souls before the callback.
    /// </summary>
    public void TongTianSaoDang(Action<TongTianSaoDangResp> onFinished, Action onError = null)
    {
        TongTianSaoDangReq req = new TongTianSaoDangReq();
        req.playerId = playerInfo.playerId;
        HttpRequest<TongTianSaoDangReq, TongTianSaoDangResp>( "TongTianSaoDang", req, delegate( TongTianSaoDangResp resp )
        {
            playerInfo.CopyFrom(resp.playerInfo);
            tongTianCache.UpdateTongTianInfo(resp.info);
            fightSoulCache.UpdateFightSouls(resp.fightSoulItems);
            if ( onFinished != null )
                onFinished( resp );
        }, onError, true, true, true, false );
    }

    /// <summary>
    /// Returns the result of Copied() on the cached WangZhe info rather than the cached object.
    /// </summary>
    public WangZhePB GetWangZheInfo()
    {
        return wangZheCache.wangZheInfo.Copied();
    }

    /// <summary>
    /// Sends the new formations. On success the cache is updated with the same list the caller
    /// passed in, not with data from the response. A rejected change leaves the cached formations
    /// as they were.
    /// </summary>
    public void wangzheChangeFormation(List<Formation> formations, Action<bool> onFinished, Action onError = null)
    {
        WangZheChangeFormationReq req = new WangZheChangeFormationReq();
        req.formations = formations;
        HttpRequest<WangZheChangeFormationReq, WangZheChangeFormationResp>( "WangZheChangeFormation", req, delegate( WangZheChangeFormationResp resp )
        {
            if ( resp.success )
                wangZheCache.UpdateFormation(formations);
            if ( onFinished != null )
                onFinished( resp.success );
        }, onError );
    }

    /// <summary>
    /// Loads the WangZhe rank, stores it with UpdateRank and passes the int on.
    /// </summary>
    public void LoadWangZheRank(Action<int> onFinished, Action onError = null)
    {
        ServerAccept req = new ServerAccept();
        HttpRequest<ServerAccept, WangZheRank>( "LoadWangZheRank", req, delegate( WangZheRank resp )
        {
            wangZheCache.UpdateRank(resp.rank);
            if ( onFinished != null )
                onFinished( resp.rank );
        }, onError );
    }

    /// <summary>
    /// Buys WangZhe attempts; the WangZhe info and player info are both refreshed from the
    /// response.
    /// </summary>
    public void BuyWangZheCount(Action<bool> onFinished, Action onError = null)
    {
        ServerAccept req = new ServerAccept();
        HttpRequest<ServerAccept, BuyWangZheResp>( "BuyWangZheCount", req, delegate( BuyWangZheResp resp )
        {
            wangZheCache.UpdateInfo(resp.wangZheInfo);
            playerInfo.CopyFrom(resp.playerInfo);
            if ( onFinished != null )
                onFinished( resp.success );
        }, onError );
    }

    /// <summary>
    /// Asks for an opponent. The formations are sent only when changed is true; otherwise an empty
    /// list goes out with changeFormation false. The response is passed through without caching.
    /// </summary>
    public void LoadOpp(List<Formation> formations, bool changed, Action<SelectWangZheOppResp> onFinished, Action onError = null)
    {
        WangZheSelectOppReq req = new WangZheSelectOppReq();
        req.changeFormation = changed;
        if (changed)
        {
            req.formations = formations;
        }
        else
        {
            req.formations = new List<Formation>();
        }
        HttpRequest <WangZheSelectOppReq, SelectWangZheOppResp>( "SelectWangZheOpp", req, delegate ( SelectWangZheOppResp resp )
        {
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    /// <summary>
    /// Builds the request the same way as LoadOpp, adds the chosen oppId, and passes the response
    /// through.
    /// </summary>
    public void StartWangZheBattle(string oppId, List<Formation> formations, bool changed, Action<WangZheBattleResp> onFinished, Action onError = null)
    {
        WangZheBattleReq req = new WangZheBattleReq();
        req.changeFormation = changed;
        if (changed)
        {
            req.formations = formations;
        }
        else
        {
            req.formations = new List<Formation>();
        }
        req.oppId = oppId;
        HttpRequest<WangZheBattleReq, WangZheBattleResp>( "WangZheBattle", req, delegate ( WangZheBattleResp resp )
        {
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    /// <summary>
    /// Reports the win and loss counts against oppId; the WangZhe info is refreshed from the
    /// response.
    /// </summary>
    public void WangZheBattleEnd(string oppId, int winCount, int loseCount, Action<WangZheBattleEndResp> onFinished, Action onError = null)
    {
        WangZheBattleEndReq req = new WangZheBattleEndReq();
        req.oppId = oppId;
        req.winCount = winCount;
        req.loseCount = loseCount;
        HttpRequest<WangZheBattleEndReq, WangZheBattleEndResp>( "WangZheBattleEnd", req, delegate ( WangZheBattleEndResp resp )
        {
            wangZheCache.UpdateInfo(resp.wangZheInfo);
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    /// <summary>
    /// Loads count entries of the ranking selected by type and passes them through without caching.
    /// </summary>
    public void LoadRank(int type, int count, Action<RankInfos> onFinished, Action onError = null)
    {
        RankReq req = new RankReq();
        req.rankType = type;
        req.count = count;
        HttpRequest<RankReq, RankInfos>( "LoadRank", req, delegate( RankInfos infos )
        {
            if ( onFinished != null )
                onFinished( infos );
        }, onError, true, true, true, true );
    }

    /// <summary>
    /// Sends the four hero names in slot order; the Formation the server returns is stored in
    /// pvpCache.
    /// </summary>
    public void PVPChangeFormation(string wuJiang1, string wuJiang2, string wuJiang3, string wuJiang4, Action onFinished, Action onError = null)
    {
        ChangeFormationReq req = new ChangeFormationReq();
        req.wuJiang1 = wuJiang1;
        req.wuJiang2 = wuJiang2;
        req.wuJiang3 = wuJiang3;
        req.wuJiang4 = wuJiang4;
        HttpRequest<ChangeFormationReq, Formation>( "PVPChangeFormation", req, delegate(Formation formation)
        {
            pvpCache.UpdateFormation(formation);
            if ( onFinished != null )
                onFinished();
        }, onError );
    }

    //充值返奖
    public void RewardVIPLevelGift(int vipLevel, Action<bool> onFinished, Action onError = null)
    {
        // Claims the gift for a VIP level. The gift item, player info, package items and heroes
        // are updated before onFinished gets success.
        RewardVIPLevelGiftReq req = new RewardVIPLevelGiftReq();
        req.vipLevel = vipLevel;
        HttpRequest<RewardVIPLevelGiftReq, RewardVIPLevelGiftResp>( "RewardVIPLevelGift", req, delegate( RewardVIPLevelGiftResp resp)
        {
            payCache.UpdateVIPLevelGiftItem(resp.item);
            playerInfo.CopyFrom(resp.playerInfo);
            var items = wuJCache.UpdatePackageItems(resp.packageItems);
            var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
            if ( onFinished != null )
                onFinished( resp.success );
        }, onError );
    }
    /// <summary>
    /// Finds the cached gift item for vipLevel; List.Find returns the type's default value when no
    /// item matches.
    /// </summary>
    public VIPLevelGiftItem GetVIPLevelGiftItem(int vipLevel)
    {
        return payCache.vipLevelGiftResp.items.Find(delegate(VIPLevelGiftItem item){
            return item.vipLevel == vipLevel;
        }
        );
    }

    //Daguan Reward
    public void GetDaguanReward(int daguanId, Action<bool> onFinished, Action onError = null)
    {
        // Claims a stage reward. The returned stage detail goes to pveCache, then player info,
        // package items and heroes are updated.
        GetDaguanRewardReq req = new GetDaguanRewardReq();
        req.daguanID = daguanId;
        HttpRequest<GetDaguanRewardReq, GetDaguanRewardResp>( "GetDaguanReward", req, delegate( GetDaguanRewardResp resp ) {
            var daguan = pveCache.UpdateDaGuanDetailInfo(resp.daguan);
            playerInfo.CopyFrom(resp.playerInfo);
            var items = wuJCache.UpdatePackageItems(resp.packageItems);
            var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
            if ( onFinished != null )
                onFinished( resp.success );
        }, onError );
    }

    //WuJiang Reward
    public RewardWuJiangInitResp GetRewardWuJiangInit()
    {
        // Returns the cached rewardWuJiangInit object itself.
        return rewardWuJiangInit;
    }

    /// <summary>
    /// Claims the hero reward. Only the rewardWuJiangStatus field of rewardWuJiangInit is
    /// overwritten, not the whole object, and the returned hero entry is written to wuJCache.
    /// </summary>
    public void RewardWuJiang(Action<bool> onFinished, Action onError = null)
    {
        ServerAccept req = new ServerAccept();
        HttpRequest<ServerAccept, RewardWuJiangResp>( "RewardWuJiang", req, delegate(RewardWuJiangResp resp)
        {
            rewardWuJiangInit.rewardWuJiangStatus = resp.rewardWuJiangStatus;
            var wuJ = wuJCache.UpdateWuJiangInfo(resp.info);
            if ( onFinished != null )
                onFinished( resp.success );
        }, onError );
    }

    public void U9Login(U9LoginRequest req, Action<UserLoginResponse> onFinished, Action onError = null)
    {
        // This call goes straight to HttpBehaviour, not through HttpRequest; onFinished must be
        // non-null.
        SingletonBehaviour<HttpBehaviour>.instance.Request<U9LoginRequest, UserLoginResponse>("u9Login", req, delegate(string err, UserLoginResponse resp) {
            // A non-null err calls onError, if given, and returns, so onFinished runs only when
            // err is null; the six trailing flags are passed to Request as they stand.
            if (err != null)
            {
                if (onError != null)
                    onError();
                return;
            }
            onFinished(resp);
        },
        true, true, true, false, false, false);
    }

    /// <summary>
    /// Redeems a gift code. Player info, heroes and package items are updated, and the full
    /// response is passed on.
    /// </summary>
    public void RewardGiftCode(string code, Action<GiftCodeResp> onFinished, Action onError = null)
    {
        GiftCodeReq req = new GiftCodeReq();
        req.code = code;
        HttpRequest<GiftCodeReq, GiftCodeResp>( "RewardGiftCode", req, delegate( GiftCodeResp resp )
        {
            playerInfo.CopyFrom(resp.playerInfo);
            var wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
            var items = wuJCache.UpdatePackageItems(resp.packageItems);
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    /// <summary>
    /// Passes whatever payCache.FindGrowthFundResp returns for id, synchronously and without a
    /// request.
    /// </summary>
    public void InitGrowthFund( string id, Action<GrowthFundResp> onFinished, Action onError = null )
    {
        if ( onFinished != null )
            onFinished( payCache.FindGrowthFundResp( id ) );
    }

    //成长基金
    public void RewardGrowthFund(string id, int level, Action<RewardGrowthFundResp> onFinished, Action onError = null)
    {
        // Claims the growth fund reward for id at level. The nested fund response goes to
        // payCache, then player info is copied before the callback.
        RewardGrowthFundReq req = new RewardGrowthFundReq();
        req.id = id;
        req.level = level;
        HttpRequest<RewardGrowthFundReq, RewardGrowthFundResp>( "RewardGrowthFund", req, delegate ( RewardGrowthFundResp resp )
        {
            payCache.UpdateGrowthFund(resp.resp);
            playerInfo.CopyFrom(resp.playerInfo);
            if ( onFinished != null )
                onFinished( resp );
        }, onError, true, true, true, true );
    }

    /// <summary>
    /// Unity calls OnApplicationQuit before the application exits; PlayerPrefs.Save writes pending
    /// preference changes to disk so they survive the quit.
    /// </summary>
    void OnApplicationQuit()
    {
        UnityEngine.PlayerPrefs.Save();
    }

    /// <summary>
    /// Predicate that is true for entries with isWuJiang set, the same test TongTianFormation
    /// writes inline.
    /// </summary>
    private static bool IsWuJiang(WuJiangBase wuJiang)
    {
        return wuJiang.isWuJiang;
    }
}
