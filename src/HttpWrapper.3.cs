using System;
using System.Collections.Generic;

using ProtoBuf;
using ICSharpCode.SharpZipLib.Zip;
using GameFramework;

public partial class HttpWrapper : SingletonBehaviour<HttpWrapper>
{
    /// <summary>
    /// Decides whether a cached daily task is listed. Tasks whose reward is already claimed are
    /// hidden. Chapter tasks whose param1Type is "1" are hidden until CurrentDaGuanIndex reaches
    /// param1. Liezhuan tasks whose type is "0" or empty are hidden unless the named entry exists
    /// and has isWuJiang set. Every other task is shown.
    /// </summary>
    bool isValid(TaskContent task)
    {
        if ( task.clickReward )
            return false;

        // Both table cells are trimmed so that stray whitespace in the table does not break the
        // Equals checks or int.Parse below. Trim throws if GetItem returns null, so both cells
        // must be present for every task id.
        string param1Type = ResTableFullNameWrapper.GetItem("DailyTask", task.taskId, "param1Type" ).Trim();
        string param1 = ResTableFullNameWrapper.GetItem("DailyTask", task.taskId, "param1" ).Trim();

        if ( task.taskId.StartsWith("completeguanka") || task.taskId.StartsWith("chapter") )
        {
            if ( param1Type.Equals("1") )
            {
                if ( !string.IsNullOrEmpty(param1) )
                {
                    // int.Parse throws on a non-numeric param1. That exception escapes
                    // syncDailyTask and no task list is delivered.
                    int guanka = int.Parse(param1);
                    // With param1 "5", the task stays hidden at index 4 and appears at index 5.
                    return CurrentDaGuanIndex >= guanka;
                }
            }
            return true;
        }
        else if ( task.taskId.StartsWith("liezhuan") )
        {
            // An empty type column is treated the same as type "0".
            if ( param1Type.Equals("0") || string.IsNullOrEmpty(param1Type) )
            {
                if ( !string.IsNullOrEmpty(param1) )
                {
                    WuJiangBase wuJiang = wuJCache.FindWuJiangInfo(param1);
                    return wuJiang != null && wuJiang.isWuJiang;
                }
            }
            return true;
        }

        return true;
    }

    public void syncDailyTask( Action<DailyTaskInfo> onFinished, Action onError )
    {
        // The list is built from the local cache without any server request. onError is never
        // called here.
        DailyTaskInfo info = new DailyTaskInfo();
        for ( int i = 0; i < taskCache.taskContents.Count; ++i )
        {
            TaskContent task = taskCache.taskContents[i];
            if ( isValid(task) )
                info.tasks.Add( task );
        }

        // Sorting by taskId gives the same order on every call, whatever order the cache holds.
        info.tasks.Sort( delegate(TaskContent t1, TaskContent t2) 
        {
            return t1.taskId.CompareTo( t2.taskId );
        }
        ); 

        if ( onFinished != null )
            onFinished( info );
    }

    public void clickDailyTaskReward( string taskId, Action<bool, bool> onFinished, Action onError )
    {
        ServerAccept acc = new ServerAccept();
        acc.accStr = taskId;
        HttpRequest<ServerAccept, DailyTaskResp>( "clickReward", acc, delegate( DailyTaskResp resp )
        {
            foreach(TaskContent item in resp.taskContents)
            {
                taskCache.UpdateTask( item );
            }
            // The server sends needRefresh as an int, and only the value 1 counts as true.
            int needRefresh = resp.needRefresh;
            bool isAllReward = resp.isAllReward;
            foreach(AwardContent r in resp.awds)
            {
                playerInfo.UpdateProp(r.type, r.propId, r.quantity);
                // The event is dispatched after the prop update, so listeners already see the new
                // quantity.
                EventBox.Local.dispatch("dailytask.consume",FormatAwardContent.Format(r.type), r.propId);
            }
            if ( onFinished != null )
                onFinished( isAllReward, 1 == needRefresh );
        }, onError, true, true, true, false );
    }

    public void getMailList(Action<PlayerMailInfo> onFinished, Action onError)
    {
        PlayerMailInfo mailInfo = new PlayerMailInfo();
        var mails = mailCache.FindMails(delegate( PlayerMailDetail mail)
        {
            // Only mails whose deadline (in millisecond timestamps) is still in the future are
            // kept. A mail whose deadline equals the current time is dropped.
            return mail.deadline - DateTimeExt.Now().MSTimeStamp() > 0;
        }
        );

        for ( int i = 0; i < mails.Length; i++ )
        {
            mailInfo.mails.Add(mails[i]);
        }

        if ( onFinished != null )
            onFinished(mailInfo);
    }

    public void clickMailAttachement(bool isPersonal, long mailId, Action<int> onFinished, Action onError)
    {
        MailReq req = new MailReq();
        req.isPersonal = isPersonal;
        req.mailId = mailId;
        HttpRequest <MailReq, ClickMailAttachementResp>( "clickMailAttachement",  req, delegate(ClickMailAttachementResp resp)
        {
            // Awards are applied only when the server marks the attachment as valid.
            if ( resp.isAttachementValided )
            {
                foreach( AwardContent r in resp.awds )
                {
                    playerInfo.UpdateProp(r.type, r.propId, r.quantity);
                }
            }
            if ( onFinished != null )
                onFinished(resp.isAttachementValided ? 1 : 2);
        }, onError, true, true, true, false);
    }

    public void readMail( bool isPersonal, long mailId, Action onFinished, Action onError )
    {
        MailReq req = new MailReq();
        req.isPersonal = isPersonal;
        req.mailId = mailId;
        HttpRequest<MailReq, PlayerMailDetail>( "readMail", req, delegate(PlayerMailDetail detail)
        {
            mailCache.SaveMailDetail( detail );
            if ( onFinished != null )
                onFinished();
        }, onError, true, true, true, false );
    }

    public void syncSysInfo(ServerAccept req, Action<SysNotice> onFinished, Action onError)
    {
        HttpRequest<ServerAccept, SysNoticeEx>( "syncSysInfo", req, delegate ( SysNoticeEx resp )
        {
            // Prop updates are posted to the main thread, but onFinished runs right away. The
            // callback can therefore run before the props change.
            Utils.runOnMainThread(delegate()
            {
                foreach(AwardContent r in resp.notice.awds)
                {
                    playerInfo.UpdateProp(r.type, r.propId, r.quantity);
                }
            });
            if ( onFinished != null )
                onFinished(resp.notice);
        }, onError, true, true, false, false);
    }

    //签到
    public void GetSignInitResp(Action<SignInitResp> onFinished, Action onError)
    {
        if(onFinished != null)
            onFinished(signCache.signInitResp);
    }
    public void SignToday(int day, Action<bool> onFinished, Action onError)
    {
        SignReq req = new SignReq();
        req.day = day;
        HttpRequest<SignReq, SignResp>("SignToday", req, delegate(SignResp resp)
        {
            // A code of 0 means the sign-in succeeded. Any other code reports false and applies no
            // rewards.
            if( 0 == resp.code)
            {
                foreach(AwardContent item in resp.rewards )
                {
                    playerInfo.UpdateProp(item.type, item.propId, item.quantity);
                }
                // The bool passed on is reSign == 1, not a plain success flag.
                if ( onFinished != null )
                    onFinished(1 == resp.reSign);
            }
            else
            {
                // 未达到签到条件
                if( onFinished != null )
                    onFinished(false);
            }
        }, onError,true,true,true,true);
    }

    //玩家等级提升
    public void getPlayerLevelUp(ServerAccept req, Action<PlayerLevelUpInfo> onFinished, Action onError)
    {
        HttpRequest<ServerAccept, PlayerLevelupInfoExt>( "getPlayerLevelUp", req, delegate ( PlayerLevelupInfoExt resp)
        {
            // The player update is posted to the main thread while onFinished is called
            // immediately with the same info.
            Utils.runOnMainThread(delegate()
            {
                playerInfo.UpdatePlayer( resp.info );
            });
            if ( onFinished != null )
                onFinished( resp.info );
        }, onError );
    }

    public void InitSummon( Action<List<WuJiangBase>> onFinished, Action onError )
    {
        if ( onFinished != null )
            onFinished( GetSummonWuJiangs() );
    }

    public void SummonWuJiang( string wuJiangName, Action<bool> onFinished, Action onError )
    {
        SummonReq req = new SummonReq(){ name = wuJiangName };

        HttpRequest<SummonReq, SummonResp>( "SummonWuJiang", req, delegate(SummonResp resp)
        {
            bool isNewWu = resp.isNewWu;
            foreach(AwardContent r in resp.diaoluos)
            {
                playerInfo.UpdateProp(r.type, r.propId, r.quantity);
            }
            // When the response carries a hero, UpdateWuJiang's out value replaces the server's
            // isNewWu flag.
            if( null != resp.wuJiang )
                ModuleManager.instance.getModule<WuJiangManagerModule>().UpdateWuJiang(resp.wuJiang, out isNewWu);
            if ( onFinished != null )
                onFinished( isNewWu );
        }, onError, true, true, true, true );
    }

    public List<WuJiangBase> GetFreePowerWuJiangs()
    {
        List<WuJiangBase> wuJiangs = GetAllWuJiangs();
        // Sorts by level in descending order.
        Func<WuJiangBase, WuJiangBase, int> lvCompare = delegate(WuJiangBase x, WuJiangBase y)
        {
            return y.level.CompareTo( x.level );
        };
        Func<WuJiangBase, WuJiangBase, int> powerCountCompare = delegate(WuJiangBase x, WuJiangBase y)
        {
            int yCount = AssetHelper.FreePowerCount( y );
            return yCount.CompareTo( AssetHelper.FreePowerCount( x ) );
        };
        // The primary key is free-power count, descending, with ties broken by level, descending.
        // For example, counts 3 and 3 at levels 10 and 20 put the level-20 entry first, and a
        // count of 5 goes before both.
        wuJiangs.Sort( Sort<WuJiangBase>.By( new Func<WuJiangBase, WuJiangBase, int>[]{ powerCountCompare, lvCompare } ) );
        return wuJiangs;
    }

    public void InitFreePower( Action<FreePowerResp> onFinished, Action onError )
    {
        if ( onFinished != null )
            onFinished(freePowerInit);
    }

    public void GetFreePower( int id, string wuJiangName, Action<GetFreePowerResp> onFinished, Action onError )
    {
        GetFreePowerReq req = new GetFreePowerReq();
        req.id = id;
        req.wuJiangName = wuJiangName;
        HttpRequest<GetFreePowerReq, GetFreePowerResp>( "GetFreePower", req, delegate ( GetFreePowerResp resp )
        {
            wuJCache.UpdateWuJiang( resp.wuJiang );
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    public void LoadHengSaoDaGuanInfo( Action<HengSaoDaGuanAll, HengSaoDaGuanAll> onFinished, Action onError )
    {
        // onFinished is called without a null check, so callers must pass one.
        onFinished( hengsaoCache.initPb.changbanpo, hengsaoCache.initPb.qixingguan );
    }

    public void HengSaoBattleEnd(int daGuanId, int xiaoGuanId, bool isWin, int activeCount, Action<BattleEndResp> onFinished, Action onError)
    {
        HengSaoEndPB req = new HengSaoEndPB();
        req.daguanID = daGuanId;
        req.xiaoguanID = xiaoGuanId;
        req.isWin = isWin;
        req.activePlayerCount = activeCount;
        HttpRequest<HengSaoEndPB, HengSaoBattleEndResp>( "HengSaoBattleEnd", req, delegate( HengSaoBattleEndResp resp )
        {
            hengsaoCache.Update( resp.body.changbanpo );
            hengsaoCache.Update( resp.body.qixingguan );
            if ( onFinished != null )
                onFinished( resp.resp );
        }, onError );
    }

    public Formation QunXiongFormation(int daguanID)
    {
        return qunxiongCache.initPb.FindFormation( daguanID );
    }

    public void LoadQunXiongInfo( Action<QunXiongInitPB> onFinished, Action onError )
    {
        // onFinished must be non-null because it is invoked directly.
        onFinished( qunxiongCache.initPb );
    }

    public void QunXiongBattleEnd(int daGuanId, int xiaoGuanId, bool isWin, int activeCount, Action<BattleEndResp> onFinished, Action onError)
    {
        QunXiongEndPB req = new QunXiongEndPB();
        req.daguanID = daGuanId;
        req.xiaoguanID = xiaoGuanId;
        req.isWin = isWin;
        req.activePlayerCount = activeCount;
        HttpRequest<QunXiongEndPB, QunXiongBattleEndResp>( "QunXiongBattleEnd", req, delegate( QunXiongBattleEndResp resp )
        {
            qunxiongCache.UpdateChain( resp.body.qunxiong );
            if ( onFinished != null )
                onFinished( resp.resp );
        }, onError );
    }

    public void InitMoWangResp( Action<MoWangResp> onFinished, Action onError )
    {
        // onFinished must be non-null because it is invoked directly.
        onFinished( moWangCache.resp );
    }

    public MoWangResp GetMoWangResp()
    {
        return moWangCache.resp;
    }

    public void LoadMoWangResp( Action<MoWangResp> onFinished, Action onError )
    {
        MoWangReq req = new MoWangReq();
        req.playerId = playerInfo.playerId;
        HttpRequest<MoWangReq, MoWangResp>( "LoadMoWangResp", req, delegate( MoWangResp resp )
        {
            if ( onFinished != null )
                onFinished( resp );
        }, onError, true, true, true, false );
    }

    public void MoWangBattleEnd(int hurt, Action<MoWangBattleEndResp> onFinished, Action onError)
    {
        MoWangBattleEndReq req = new MoWangBattleEndReq();
        req.hurt = hurt;
        HttpRequest<MoWangBattleEndReq, MoWangBattleEndResp>( "MoWangBattleEnd", req, delegate( MoWangBattleEndResp resp )
        {
            moWangCache.UpdateMoWang( resp.getMoWang, resp.sysTime );
            if ( onFinished != null )
                onFinished(resp);
        }, onError );
    }

    public void MoWangBuff(int buffType, Action<bool> onFinished, Action onError)
    {
        MoWangBuffReq req = new MoWangBuffReq();
        req.buffType = buffType;
        HttpRequest<MoWangBuffReq, MoWangBuffResp>( "MoWangBuff", req, delegate( MoWangBuffResp resp )
        {
            // The buff cost is subtracted from the player's prop by passing a negative quantity.
            playerInfo.UpdateProp(3, 0, -resp.usedLiliang);
            if ( onFinished != null )
                onFinished( resp.status == 0 );
        }, onError, true, true, true, false );
    }

    public CheckRewardResp GetMoWangReward()
    {
        CheckRewardResp resp = new CheckRewardResp();
        foreach(RewardRecord record in moWangCache.rewards)
        {
            resp.records.Add( record );
        }
        // myRank comes from moWangCache.resp, so that response must already be loaded.
        resp.myRank = moWangCache.resp.myRank;
        return resp;
    }

    public CheckRewardResp GetWangZheReward()
    {
        CheckRewardResp resp = new CheckRewardResp();
        foreach(RewardRecord record in wangZheCache.wangZheInfo.records)
        {
            resp.records.Add( record );
        }
        // Reads the rank from cached info, which LoadWangZheRank overwrites.
        resp.myRank = wangZheCache.wangZheInfo.info.rank;
        return resp;
    }

    public void GetMoWangRank( int start, int count, Action<MoWangRankResp> onFinished, Action onError )
    {
        MoWangRankReq req = new MoWangRankReq();
        req.start = start;
        req.count = count;
        HttpRequest<MoWangRankReq, MoWangRankResp>( "GetMoWangRank" , req, onFinished, onError );
    }

    public Formation MoWangFormation
    {
        get
        {
            return moWangCache.resp.formation;
        }
    }

    public int GetFormationFight(Formation formation)
    {
        int fightCount = 0;
        // Heroes not found in the cache add nothing. For example, fights of 1200 and 800 plus one
        // unknown name give 2000.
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
        return fightSoulCache.getFightSoulItems();
    }

    public int FightSoulCount()
    {
        return fightSoulCache.size();
    }

    public int FightSoulCount( int type, int star )
    {
        return fightSoulCache.soulItems.FindAll(delegate(FightSoulItem fightSoul){
            return fightSoul.type == type && fightSoul.star == star;
        }
        ).Count;
    }

    public void EquipFightSoul( string wuJiang, int pos, int soulId, Action<bool> onFinished, Action onError )
    {
        EquipFightSoulReq req = new EquipFightSoulReq();
        req.wuJiang = wuJiang;
        req.pos = pos;
        req.soulId = soulId;
        HttpRequest<EquipFightSoulReq, EquipFightSoulResp>( "EquipFightSoul", req, delegate( EquipFightSoulResp resp )
        {
            wuJCache.Update( resp.wujs );
            WuJiangBase w = wuJCache.FindWuJiangInfo( wuJiang );
            // pos is 1-based for the server and converted to a 0-based index for the cache.
            fightSoulCache.EquipFightSoulResp( w, pos - 1, resp );
            if ( onFinished != null )
                onFinished( resp.code == 0 );
        }, onError, true, true, true, true );
    }

    public void eatFightSoul( string wuJiang, int pos, List<int> eatIds, Action<bool, bool> onFinished, Action onError )
    {
        EatFightSoulReq req = new EatFightSoulReq();
        req.wuJiang = wuJiang;
        req.pos = pos;
        req.eatSoulIds = eatIds;
        HttpRequest <EatFightSoulReq, EatFightSoulResp>( "EatFightSoul", req, delegate( EatFightSoulResp resp )
        {
            playerInfo.setCoin(resp.coin);
            wuJCache.Update( resp.wu );
            if ( resp.fsInfo != null )
            {
                WuJiangBase wuJiang_ = wuJCache.FindWuJiangInfo( wuJiang );
                // pos is shifted by one to a 0-based index, as in EquipFightSoul.
                fightSoulCache.EatFightSoulResp( wuJiang_, pos - 1, resp );
            }
            if ( onFinished != null )
                onFinished( resp.status != 1, resp.playJinjingAnim == 1 );
        }, onError, true, true, true, true );
    }

    public void equipFightSoulOne( string wuJiang, Action<bool> onFinished, Action onError )
    {
        EquipFightSoulOneReq req = new EquipFightSoulOneReq();
        req.wuJiang = wuJiang;
        HttpRequest<EquipFightSoulOneReq, EquipFightSoulOneResp>( "EquipFightSoulOne", req, delegate ( EquipFightSoulOneResp resp )
        {
            wuJCache.Update( resp.wu );
            if ( resp.fsInfo != null )
            {
                WuJiangBase wuJiang_ = wuJCache.FindWuJiangInfo( wuJiang );
				fightSoulCache.updateEquipItems( wuJiang_, resp.fsInfo );
				fightSoulCache.updateNotEquipItems ( resp.allUnusedIds );
            }
            if ( onFinished != null )
                onFinished( resp.status == 1 );
        }, onError, true, true, true, true );
    }

    // Hu Bao
    public void InitHuBao( Action<HuBaoResp> onFinished, Action onError )
    {
        // onFinished must be non-null because it is invoked directly.
        onFinished( huBaoCache.resp );
    }

    public void LoadHuBao( Action<HuBaoResp> onFinished, Action onError )
    {
        HuBaoReq req = new HuBaoReq();
        req.playerId = playerInfo.playerId;
        HttpRequest<HuBaoReq, HuBaoResp>( "LoadHuBaoResp", req, delegate( HuBaoResp resp )
        {
            // The counter is bumped on every successful load so that views can tell a fresh
            // response from a stale one.
            ++huBaoCache.updateIndex;
            if ( onFinished != null )
                onFinished( resp );
        }, onError, true, true, true, true );
    }

    public List<HuSongItem> GetHuSongItems()
    {
        return huBaoCache.huSongItems;
    }

    public void StartHuSong(StartHuSongReq req, Action<bool> onFinished, Action onError)
    {
        HttpRequest<StartHuSongReq, EndHuSongResp>( "StartHuSong", req, delegate ( EndHuSongResp resp )
        {
            huBaoCache.UpdateHuBao( resp.items );
            if ( onFinished != null )
                onFinished( resp.status == 1 );
        }, onError );
    }

    public void GetHuBaoReward(int pos, Action<HuBaoRewardResp> onFinished, Action onError)
    {
        HuBaoRewardReq req = new HuBaoRewardReq();
        req.pos = pos;
        HttpRequest<HuBaoRewardReq, HuBaoRewardResp>( "GetHuBaoReward", req, delegate( HuBaoRewardResp resp )
        {
            huBaoCache.UpdateHuBao( resp.items );
            // Rewards are added to the current balances here. Other handlers set absolute values
            // from the server instead.
            playerInfo.setCoin( playerInfo.coin + resp.coinReward );
            playerInfo.setHeroCoin( playerInfo.heroCoin + resp.heroCoinReward );
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    public void HuBaoSearch(Action<HuBaoSearchResp> onFinished, Action onError)
    {
        HuBaoSearchReq req = new HuBaoSearchReq();
        req.playerId = playerInfo.playerId;
        HttpRequest<HuBaoSearchReq, HuBaoSearchResp>( "HuBaoSearch", req, delegate( HuBaoSearchResp resp )
        {
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    public void HuBaoBattleEnd(string playerId, bool isWin, Action<HuBaoBattleEndResp> onFinished, Action onError)
    {
        HuBaoBattleEndReq req = new HuBaoBattleEndReq();
        req.playerId = playerId;
        req.isWin = isWin;
        HttpRequest<HuBaoBattleEndReq, HuBaoBattleEndResp>( "HuBaoBattleEnd", req, delegate( HuBaoBattleEndResp resp )
        {
            huBaoCache.UpdateHuBao( resp.items );
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    public void GetRobRecords(int count, Action<RobRecordResp> onFinished, Action onError)
    {
        RobRecordReq req = new RobRecordReq();
        req.count = count;
        HttpRequest<RobRecordReq, RobRecordResp>( "GetRobRecords", req, delegate( RobRecordResp resp )
        {
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    public bool HuBaoWuJiangExist(string wuJiangName)
    {
        foreach(HuBaoItem item in huBaoCache.resp.items)
        {
            // Items with status 0 are skipped, so their formations never count as occupied.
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

    public Formation HuBaoFormation
    {
        get
        {
            return huBaoCache.resp.formation;
        }
    }

    public FormationPos FindFormationPos(Formation formation, int pos)
    {
        for( int i = 0; i < formation.wuJiangs.Count; ++i)
        {
            if ( formation.wuJiangs[i].pos == pos )
            {
                return formation.wuJiangs[i];
            }
        }
        // Returns null when no entry sits at that position.
        return null;
    }

    // Tong Tian Ta
    public TongTianInfo GetTongTianInfo()
    {
        return tongTianCache.info;
    }

    public TongTianFloorItem GetTongTianFloorItem(int floorID)
    {
        return tongTianCache.findFloor(floorID);
    }

    public void ResetTongTian(Action onFinished, Action onError)
    {
        ServerAccept req = new ServerAccept();
        HttpRequest<ServerAccept, TongTianResetResp>( "ResetTongTian", req, delegate(TongTianResetResp resp)
        {
            playerInfo.UpdateProp(2, 1, 0);
            playerInfo.setCoin( resp.coin );
            tongTianCache.info.resetCount = resp.resetCount;
            if ( onFinished != null )
                onFinished();
        }, onError, true, true, true, true );
    }

    private string checkTongTianWuJiangName(TongTianInfo info, int pos)
    {
        // Yields an empty string for an empty slot or a dead hero, so that slot is shown as
        // vacant.
        string name = info.formation.checkWuJiangName(pos);
        if ( string.IsNullOrEmpty( name ) )
            return string.Empty;

        if ( info.isDead(name) )
            return string.Empty;
        return name;
    }

    public void TongTianFormation( Action<FormationResp<TongTianWuJiangEx>> onFinished, Action onError )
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

        // Formation slots 1 to 4 fill wuJiang0 to wuJiang3.
        resp.wuJiang0 = checkTongTianWuJiangName(info, 1);
        resp.wuJiang1 = checkTongTianWuJiangName(info, 2);
        resp.wuJiang2 = checkTongTianWuJiangName(info, 3);
        resp.wuJiang3 = checkTongTianWuJiangName(info, 4);

        resp.wuJiangs.Sort(delegate(TongTianWuJiangEx item1, TongTianWuJiangEx item2) {
            float fight1 = item1.wuJiang.fight ;
            float fight2 = item2.wuJiang.fight ;

            // Subtracting a large constant pushes dead heroes below living ones while keeping each
            // group ordered by fight. For example, a dead hero with fight 5000 sorts as -994999,
            // below a living hero with fight 100.
            if ( item1.isDead )
                fight1 -= 999999;
            if ( item2.isDead )
                fight2 -= 999999;

            // The arguments are reversed so the sort is descending.
            return fight2.CompareTo( fight1 );
        });

        if ( onFinished != null )
            onFinished( resp );
    }

    public void TongTianBattleEnd(TongTianBattleEndReq req, Action<TongTianBattleEndRespEx> onFinished, Action onError)
    {
        HttpRequest<TongTianBattleEndReq, TongTianBattleEndRespEx>( "TongTianBattleEnd", req, delegate( TongTianBattleEndRespEx resp )
        {
            // The current floor advances only when the finished battle was on the current floor.
            if ( tongTianCache.info.currentFloor.floorID == resp.body.id )
                tongTianCache.info.setCurrentFloor();
            // The floor table is refreshed before the player, and both happen before the callback
            // sees the response.
            tongTianCache.info.floorIDInfo.Update(resp.body.arr);
            playerInfo.UpdatePlayer(resp.player);
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    public void TongTianSaoDang(Action<TongTianSaoDangResp> onFinished, Action onError)
    {
        TongTianSaoDangReq req = new TongTianSaoDangReq();
        req.playerId = playerInfo.playerId;
        HttpRequest<TongTianSaoDangReq, TongTianSaoDangResp>( "TongTianSaoDang", req, delegate( TongTianSaoDangResp resp )
        {
            // Coin and exp are set to the server's today-record values, not added to the current
            // balances.
            playerInfo.setCoin( resp.todayRecord.coin );
            playerInfo.setExp( resp.todayRecord.exp );
            foreach(AwardContent r in resp.todayRecord.rewards)
            {
                playerInfo.UpdateProp(r.type, r.propId, r.quantity);
            }
            tongTianCache.info.todayRecord = resp.todayRecord;
            tongTianCache.info.trajectories = resp.trajectories;
            if ( onFinished != null )
                onFinished( resp );
        }, onError, true, true, true, false );
    }

    public WangZhePB GetWangZheInfo()
    {
        // Returns a copy, so callers can edit it without changing the cache.
        return wangZheCache.wangZheInfo.Copied();
    }

    public void wangzheChangeFormation(List<Formation> formations, Action<bool> onFinished, Action onError)
    {
        WangZheChangeFormationReq req = new WangZheChangeFormationReq();
        req.formations = formations;
        HttpRequest<WangZheChangeFormationReq, WangZheChangeFormationResp>( "WangZheChangeFormation", req, delegate( WangZheChangeFormationResp resp )
        {
            if ( onFinished != null )
                onFinished( resp.status == 0 );
        }, onError );
    }

    public void LoadWangZheRank(Action<int> onFinished, Action onError)
    {
        ServerAccept req = new ServerAccept();
        HttpRequest<ServerAccept, WangZheRank>( "LoadWangZheRank", req, delegate( WangZheRank resp )
        {
            wangZheCache.wangZheInfo.info.rank = resp.myrank;
            if ( onFinished != null )
                onFinished( resp.firstRank );
        }, onError );
    }

    public void BuyWangZheCount(Action<bool> onFinished, Action onError)
    {
        ServerAccept req = new ServerAccept();
        HttpRequest<ServerAccept, BuyWangZheResp>( "BuyWangZheCount", req, delegate( BuyWangZheResp resp )
        {
            // The cost is deducted and the counts are updated only when status is 0. Otherwise the
            // cache is left untouched.
            if ( resp.status == 0 )
            {
                playerInfo.UpdateProp(1, 5, -resp.costXianshi);
                wangZheCache.wangZheInfo.info.count = resp.count;
                wangZheCache.wangZheInfo.info.buyCount = resp.buyCount;
            }
            if ( onFinished != null )
                onFinished( resp.status == 0 );
        }, onError );
    }

    public void LoadOpp(List<Formation> formations, bool changed, Action<SelectWangZheOppResp> onFinished, Action onError)
    {
        WangZheSelectOppReq req = new WangZheSelectOppReq();
        req.changeFormation = changed;
        // When the formation is unchanged, an empty list is sent instead of the caller's list, so
        // the request always carries a list.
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

    public void StartWangZheBattle(string oppId, List<Formation> formations, bool changed, Action<WangZheBattleResp> onFinished, Action onError)
    {
        WangZheBattleReq req = new WangZheBattleReq();
        req.changeFormation = changed;
        // Uses the same rule as LoadOpp: the formations are sent only when changed is true.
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

    public void WangZheBattleEnd(string oppId, int winCount, int loseCount, Action<WangZheBattleEndResp> onFinished, Action onError)
    {
        WangZheBattleEndReq req = new WangZheBattleEndReq();
        req.oppId = oppId;
        req.winCount = winCount;
        req.loseCount = loseCount;
        HttpRequest<WangZheBattleEndReq, WangZheBattleEndResp>( "WangZheBattleEnd", req, delegate ( WangZheBattleEndResp resp )
        {
            // The formation is restored before the player and opponents are updated, and the
            // callback runs after all three.
            wangZheCache.wangZheInfo.UpdateFormation( resp.agoFormation );
            playerInfo.UpdatePlayerOppo( resp.player, resp.oppos );
            wangZheCache.wangZheInfo.UpdateOppos( resp.oppos );
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    public void LoadRank(int type, int count, Action<RankInfos> onFinished, Action onError)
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

    public void PVPChangeFormation(string wuJiang1, string wuJiang2, string wuJiang3, string wuJiang4, Action onFinished, Action onError)
    {
        ChangeFormationReq req = new ChangeFormationReq();
        req.wuJiang1 = wuJiang1;
        req.wuJiang2 = wuJiang2;
        req.wuJiang3 = wuJiang3;
        req.wuJiang4 = wuJiang4;
        HttpRequest<ChangeFormationReq, Formation>( "PVPChangeFormation", req, delegate(Formation formation)
        {
            wangZheCache.wangZheInfo.UpdateFormation(formation);
            if ( onFinished != null )
                onFinished();
        }, onError );
    }

    //充值返奖
    public void RewardVIPLevelGift(int vipLevel, Action<bool> onFinished, Action onError)
    {
        RewardVIPLevelGiftReq req = new RewardVIPLevelGiftReq();
        req.vipLevel = vipLevel;
        HttpRequest<RewardVIPLevelGiftReq, RewardVIPLevelGiftResp>( "RewardVIPLevelGift", req, delegate( RewardVIPLevelGiftResp resp)
        {
            foreach(VIPLevelGiftItem it in resp.items)
                payCache.vipLevelGiftResp.Update(it);
            foreach(AwardContent r in resp.awds)
            {
                playerInfo.UpdateProp(r.type, r.propId, r.quantity);
            }

            if ( onFinished != null )
                onFinished( resp.code == 0 );
        }, onError );
    }
    public VIPLevelGiftItem GetVIPLevelGiftItem(int vipLevel)
    {
        return payCache.vipLevelGiftResp.items.Find(delegate(VIPLevelGiftItem item){
            return item.vipLevel == vipLevel;
        }
        );
    }

    //Daguan Reward
    public void GetDaguanReward(int daguanId, Action<bool> onFinished, Action onError)
    {
        GetDaguanRewardReq req = new GetDaguanRewardReq();
        req.daguanID = daguanId;
        HttpRequest<GetDaguanRewardReq, GetDaguanRewardResp>( "GetDaguanReward", req, delegate( GetDaguanRewardResp resp ) {
            foreach(AwardContent r in resp.awds)
            {
                playerInfo.UpdateProp(r.type, r.propId, r.quantity);
            }
            if ( onFinished != null )
                onFinished( resp.code == 0 );
        }, onError );
    }

    //WuJiang Reward
    public RewardWuJiangInitResp GetRewardWuJiangInit()
    {
        return rewardWuJiangInit;
    }

    public void RewardWuJiang(Action<bool> onFinished, Action onError)
    {
        ServerAccept req = new ServerAccept();
        HttpRequest<ServerAccept, RewardWuJiangResp>( "RewardWuJiang", req, delegate(RewardWuJiangResp resp)
        {
            // All four currency values are set as absolute server values.
            playerInfo.setHuafu(resp.huafu);
            playerInfo.setHuafuExchange(resp.huafuExchange);
            playerInfo.setYinpiao(resp.yinpiao);
            playerInfo.setYinpiaoExchange(resp.yinpiaoExchange);
            if ( resp.addWu != null )
                wuJCache.Update( resp.addWu );
            if (onFinished != null)
                onFinished( resp.code == 0 );
        }, onError );
    }

    public void U9Login(U9LoginRequest req, Action<UserLoginResponse> onFinished, Action onError)
    {
        // This call goes straight to HttpBehaviour, not through HttpRequest. onError is never
        // passed on, and onFinished must be non-null.
        SingletonBehaviour<HttpBehaviour>.instance.Request<U9LoginRequest, UserLoginResponse>("u9Login", req, delegate(UserLoginResponse resp) {
            onFinished(resp);
        },
        true, true, true, false, false, false);
    }

    public void RewardGiftCode(string code, Action<GiftCodeResp> onFinished, Action onError)
    {
        GiftCodeReq req = new GiftCodeReq();
        req.code = code;
        HttpRequest<GiftCodeReq, GiftCodeResp>( "RewardGiftCode", req, delegate( GiftCodeResp resp )
        {
            // Awards are applied only when status is 0, but the response is always handed to the
            // callback.
            if ( resp.status == 0 )
            {
                foreach(AwardContent r in resp.awds)
                {
                    playerInfo.UpdateProp(r.type, r.propId, r.quantity);
                }
            }
            if ( onFinished != null )
                onFinished( resp );
        }, onError );
    }

    public void InitGrowthFund( string id, Action<GrowthFundResp> onFinished, Action onError )
    {
        // Reads only the local cache, and passes on whatever FindGrowthFundResp returns for the
        // id.
        if ( onFinished != null )
            onFinished( payCache.FindGrowthFundResp( id ) );
    }

    //成长基金
    public void RewardGrowthFund(string id, int level, Action<RewardGrowthFundResp> onFinished, Action onError)
    {
        RewardGrowthFundReq req = new RewardGrowthFundReq();
        req.id = id;
        req.level = level;
        HttpRequest<RewardGrowthFundReq, RewardGrowthFundResp>( "RewardGrowthFund", req, delegate ( RewardGrowthFundResp resp )
        {
            foreach(AwardContent r in resp.awds)
            {
                playerInfo.UpdateProp(r.type, r.propId, r.quantity);
            }
            if ( onFinished != null )
                onFinished( resp );
        }, onError, true, true, true, true );
    }

    void OnApplicationQuit()
    {
        // Flushes PlayerPrefs on quit so that values written during the session are kept on disk.
        UnityEngine.PlayerPrefs.Save();
    }

    private static bool IsWuJiang(WuJiangBase wuJiang)
    {
        return wuJiang.isWuJiang;
    }
}
