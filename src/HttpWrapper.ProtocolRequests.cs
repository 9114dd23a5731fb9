/*
 * Sends game protocol requests to the server and merges each reply into the wrapper's shared
 * caches (player info, generals, PVE, PVP, pay and the activity caches) before handing a result to
 * the caller. Each public method builds an HttpRequester from a protocol ID and a request object,
 * starts its Request coroutine on this behaviour, and in the reply delegate copies fields into
 * playerInfo and the caches that reply concerns, then calls onFinished when it is not null.
 * LoadMainData is the full sync: it clears and refills every cache and restarts the CheckTimer
 * coroutine, while the other calls patch only the parts of that state their reply carries. Several
 * battle replies also set isInited, and one block of methods only writes its own name to the log.
 */
using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public partial class HttpWrapper : SingletonBehaviour<HttpWrapper>
{
    /// <summary>
    /// Requests MAIN_INIT and leaves all cache work to OnLoadMainData. The reply is decoded as
    /// MainPBRespExt, which holds the base response in resp plus the extra lists; the caller later
    /// gets a MainPBResponse built from the caches, not the raw reply.
    /// </summary>
    public void LoadMainData(Action<MainPBResponse> onFinished)
    {
        Debug.Log("load plyaer data");
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.MAIN_INIT, new MainInitData());
        StartCoroutine(requester.Request<MainPBRespExt>(delegate(MainPBRespExt resp)
        {
            OnLoadMainData(resp, onFinished);
        }));
    }

    // 主同步的回复: 填充全部缓存, 启动计时
    void OnLoadMainData(MainPBRespExt resp, Action<MainPBResponse> onFinished)
    {
        {
            // Stops the timer started by an earlier sync before the caches are wiped. CheckTimer
            // is started by name below, and Unity's string form of StopCoroutine only stops
            // coroutines started with that same string form, so both calls must keep using the
            // name. Without this stop, a second sync would leave two timers running.
            StopCoroutine("CheckTimer");
            // Clear runs before any Update call so data from a previous session does not mix with
            // this reply; everything below refills from the reply.
            Clear();


            // playerInfo is filled in place with CopyFrom rather than reassigned. The nickname
            // call and the power check below read it, so this copy has to come first.
            playerInfo.CopyFrom(resp.resp.playerInfo);


            // Sends the fresh nickname to the TalkingData singleton. Placed after the copy, so the
            // new player's name is sent and not the previous one.
            SingletonBehaviour<TalkingData>.instance.NickName(playerInfo.nickName);

            // The general cache is fed from both parts of the reply: the formation comes from the
            // base response, and the generals, package items, details and biography items come
            // from the extended lists.
            wuJCache.UpdateFormation(resp.resp.formation);
            wuJCache.UpdateWuJiangs(resp.wuJiangs);
            wuJCache.UpdatePackageItems(resp.packageItems);
            wuJCache.UpdateWuJiangDetails(resp.wuJiangDetails);
            wuJCache.UpdateLieZhuanItems(resp.lieZhuans);
            // The chapter index list is assigned directly, then the chapter details are merged,
            // then the current chapter and stage indices are set from the reply.
            pveCache.daGuans = resp.pveDaGuanIndex;
            pveCache.UpdateDaGuanDetails(resp.pveDaGuanDetails);
            pveCache.currentDaGuanIndex = resp.currentDaGuanID;
            pveCache.currentXiaoGuanIndex = resp.currentXiaoGuanID;
            wuJCache.UpdateStoreRefreshItems(resp.storeRefreshItems);
            wuJCache.UpdateYaoShuis(resp.yaoShuis);
            // The pay cache receives every purchase-related part of the reply: gifts, pay gifts,
            // power and silver purchase state, first-pay gift, month card, VIP gifts and growth
            // funds.
            payCache.UpdateGifts(resp.gifts);
            payCache.UpdatePayGiftResp(resp.payGiftResp);
            payCache.UpdateBuyPower(resp.buyPower);
            payCache.UpdateBuySilver(resp.buySilver);
            payCache.UpdateFirstPayGift(resp.firstPayGift);
            payCache.UpdateMonthCard(resp.monthCard);
            payCache.UpdateVIPGiftResp(resp.vipGiftResp);
            payCache.UpdateVIPLevelGiftResp(resp.vipLevelGiftResp);
            payCache.UpdateGrowthFunds(resp.growthFundResps);
            pvpCache.UpdatePvpInfo(resp.pvpInfo);
            pvpCache.AddRewardRecords(resp.rewards);

            
            // These init objects are filled in place with CopyFrom, like playerInfo, rather than
            // replaced.
            lookForInit.CopyFrom(resp.lookForInit);
            huntSoulInit.CopyFrom(resp.huntSoulInitResp);
            freePowerInit.CopyFrom(resp.freePowerResp);
            // The mail list sits one level down inside resp.mails, so resp.mails itself must be
            // present in the reply.
            mailCache.UpdateMails(resp.mails.mails);

            // sysInfo and refreshTime are plain assignments from the reply, unlike the CopyFrom
            // merges above.
            sysInfo = resp.sysInfo;
            refreshTime = resp.refreshTime;

            alwaysAttackCache.UpdateAlwaysAttackInfo(resp.alwaysAttackInfo);
            alwaysAttackCache.AddDaGuans(resp.alwaysAttackDaGuans);
            alwaysAttackCache.UpdateAlwaysAttackWuJiangs(resp.alwaysAttackWuJiangs);
             
            signCache.UpdateSignInitResp(resp.signInitResp);
            hengsaoCache.UpdateAll(resp.hengSaoInitPb);
            qunxiongCache.UpdateAll(resp.qunxiong);
            moWangCache.UpdateMoWangResp(resp.mowang);
            moWangCache.AddRewardRecords(resp.mowangRewards);

            fightSoulCache.UpdateFightSouls(resp.fightSouls);
            huBaoCache.UpdateInitHuBaoResp(resp.initHuBaoResp);
            // Both the tower info and its floor items are read from tongTianInitResp, so that
            // object must be present in the reply.
            tongTianCache.UpdateTongTianInfo(resp.tongTianInitResp.info);
            tongTianCache.UpdateFloorItems(resp.tongTianInitResp.floorItems);
            wangZheCache.UpdateInfo(resp.wangZheInfo);

            rewardWuJiangInit.CopyFrom(resp.rewardWuJiangInitResp);

            // Starts the power recovery countdown only when power is below its cap. For example,
            // with power 50 and maxPower 60, nextPowerTime takes reconvertime; at 60 of 60 it is
            // left as it was.
            if (playerInfo.power < playerInfo.maxPower)
			{
                nextPowerTime = reconvertime;
            }
            // Reads huBaoCache.resp, which the UpdateInitHuBaoResp call above has just set, so
            // this check must stay after that update. The rob-power countdown starts only when
            // robPower is below maxRobPower.
            if (huBaoCache.resp.robPower < huBaoCache.resp.maxRobPower)
            {
                nextRobPowerTime = robrecovertime;
            }

            // Builds the caller's result from the cached playerInfo and cached formation rather
            // than from the raw reply.
            MainPBResponse mainPBResp = new MainPBResponse();
            mainPBResp.playerInfo = playerInfo;
            mainPBResp.formation = wuJCache.formation;

            // The flags are set only after every cache is filled, just before the timer restarts
            // and the callback runs.
            isInited = true;
            reStart = false;
            Debug.Log("MAIN_INIT Finish.");

            // Restarted by name so the next sync's StopCoroutine call above can find and stop it.
            StartCoroutine("CheckTimer");

            if (onFinished != null)
            {
                onFinished(mainPBResp);
            }
        }
    }

    /// <summary>
    /// Runs the full sync, then passes both the caller's callback and the built response to
    /// LoadingManager.MainInit instead of calling onFinished here; when onFinished runs is left to
    /// that manager.
    /// </summary>
    public void MainInit(Action<MainPBResponse> onFinished)
    {
        LoadMainData(delegate(MainPBResponse data)
        {
            LoadingManager.Instance.MainInit(onFinished, data);
        });
    }

    /// <summary>
    /// Touches no cache: the decoded RankInitResp goes straight to onFinished.
    /// </summary>
    public void RankInit(Action<RankInitResp> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.RANK_INIT, new RankInitReq());
        StartCoroutine(requester.Request(onFinished));
    }

    /// <summary>
    /// The server answers with a single WuJiang. It is stored as a detail, and the rest of
    /// WuJiangInitResp is then assembled from cache state.
    /// </summary>
    public void WuJiangInit(Action<WuJiangInitResp> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.WUJIANG_INIT, new WuJiangInitReq());
        StartCoroutine(requester.Request<WuJiang>(delegate(WuJiang wuJiang)
        {
            WuJiangInitResp resp = new WuJiangInitResp();

            resp.detail = wuJCache.UpdateWuJiangDetail(wuJiang);
            resp.yaoshuis = wuJCache.yaoshuis;
            // Sorting runs before GetAllWuJiangs is called, so the list placed in the response is
            // read after the sort.
            wuJCache.Sort(true);

            resp.wujiangs = GetAllWuJiangs();
            if (onFinished != null)
            {
                onFinished(resp);
            }
        }));
    }

    /// <summary>
    /// The decoded general is replaced by whatever UpdateWuJiangDetail returns for it, and that
    /// value is what the caller receives.
    /// </summary>
    public void WuJiangInfo(int index, Action<WuJiang> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.WUJIANG_INFO, new WuJiangInfoReq(index));
        StartCoroutine(requester.Request(delegate(WuJiang resp)
        {
            resp = wuJCache.UpdateWuJiangDetail(resp);
            if (onFinished != null)
            {
                onFinished(resp);
            }
        }));
    }

    /// <summary>
    /// Updates both the detail and the base info of the general, then reports only breakupStatus to
    /// the caller.
    /// </summary>
    public void WuJiangBreakup(int index, Action<int> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.WUJIANG_BREAKUP, new WuJiangBreakupReq(index));
        StartCoroutine(requester.Request<WuJiangBreakupResp>(delegate(WuJiangBreakupResp resp)
        {
            WuJiang detail = wuJCache.UpdateWuJiangDetail(resp.detail);
            WuJiangBase temp = wuJCache.UpdateWuJiangInfo(resp.wuJiangBase);

            if (onFinished != null)
            {
                onFinished(resp.breakupStatus);
            }
        }));
    }

    /// <summary>
    /// The level-up consumes an item, so the reply carries both the general's new detail and the
    /// changed potion stack, and both are merged before the status is reported.
    /// </summary>
    public void WuJiangLevelup(int index, string itemId, Action<int> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.WUJIANG_LEVELUP, new WuJiangLevelupReq(index, itemId));
        StartCoroutine(requester.Request<WuJiangLevelupResp>(delegate(WuJiangLevelupResp resp)
        {
            WuJiang detail = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            PackageItemInfo temp = wuJCache.UpdatePackageItem(resp.yaoshui);

            if (onFinished != null)
            {
                onFinished(resp.status);
            }
        }));
    }

    /// <summary>
    /// Reuses WuJiangBreakupReq under the weapon protocol ID. The reply carries two material
    /// stacks, mat1 and mat2, and both are merged into the package cache.
    /// </summary>
    public void WeaponBreakup(int index, Action<int> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.WUJIANG_WEAPON_BREAKUP, new WuJiangBreakupReq(index));
        StartCoroutine(requester.Request<WeaponBreakupResp>(delegate(WeaponBreakupResp resp)
        {
            WuJiang detail = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            PackageItemInfo temp1 = wuJCache.UpdatePackageItem(resp.mat1);
            PackageItemInfo temp2 = wuJCache.UpdatePackageItem(resp.mat2);

            if (onFinished != null)
            {
                onFinished(resp.status);
            }
        }));
    }

    /// <summary>
    /// Reuses WuJiangLevelupReq for equipment. playerInfo is refreshed because the reply carries
    /// the player's updated values after the upgrade.
    /// </summary>
    public void WuJiangEquipLevelup(int index, string itemId, Action<int> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.WUJIANG_EQUIP_LEVELUP, new WuJiangLevelupReq(index, itemId));
        StartCoroutine(requester.Request<EquipLevelupResp>(delegate(EquipLevelupResp resp)
        {
            WuJiang detail = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            playerInfo.CopyFrom(resp.playerInfo);
            if (onFinished != null)
            {
                onFinished(resp.status);
            }
        }));
    }

    /// <summary>
    /// Sends WuJiangLevelupReq with only the index. The reply is an extended type: detail and
    /// playerInfo are merged, and the caller gets only the inner resp.
    /// </summary>
    public void WuJiangEquipAutoLevelup(int index, Action<EquipAutoLevelupResp> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.WUJIANG_EQUIP_AUTO_LEVELUP, new WuJiangLevelupReq(index));
        StartCoroutine(requester.Request<EquipAutoLevelupRespExt>(delegate(EquipAutoLevelupRespExt resp)
        {
            WuJiang detail = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            playerInfo.CopyFrom(resp.playerInfo);
            if (onFinished != null)
            {
                onFinished(resp.resp);
            }
        }));
    }

    public void WuJiangSkillLevelup(int index, string itemId, Action<int> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.WUJIANG_SKILL_LEVELUP, new WuJiangLevelupReq(index, itemId));
        StartCoroutine(requester.Request<SkillLevelupResp>(delegate(SkillLevelupResp resp)
        {
            WuJiang detail = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            // The material may be absent from the reply; it is merged only when present.
            if (resp.mat != null)
            {
                PackageItemInfo temp = wuJCache.UpdatePackageItem(resp.mat);
            }

            if (onFinished != null)
            {
                onFinished(resp.status);
            }
        }));
    }

    /// <summary>
    /// The reply is the detail of a single chapter. It is merged into the PVE cache, and the
    /// chapter list and current indices in the result are read from the cache.
    /// </summary>
    public void InitPveInit(Action<InitPVEResp> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.PVE_INIT, new PveInitReq());
        StartCoroutine(requester.Request<DaGuanDetail>(delegate(DaGuanDetail val)
        {
            val = pveCache.UpdateDaGuanDetail(val);
            if (onFinished != null)
            {
                InitPVEResp temp = new InitPVEResp();
                temp.daguans = pveCache.daGuans;
                temp.currentDaGuanIndex = pveCache.currentDaGuanIndex;
                temp.currentXiaoGuanIndex = pveCache.currentXiaoGuanIndex;

                temp.currentDaGuan = val;
                if (onFinished != null)
                    onFinished(temp);
            }
        }));
    }

    /// <summary>
    /// Only val.id is sent, so val must be non-null. The caller receives what UpdateDaGuanDetail
    /// returns for the reply.
    /// </summary>
    public void DaGuanInfo(DaGuanDetail val, Action<DaGuanDetail> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.DAGUAN_INFO, new DaGuanInfoReq(val.id));
        StartCoroutine(requester.Request<DaGuanDetail>(delegate(DaGuanDetail resp)
        {
            resp = pveCache.UpdateDaGuanDetail(resp);
            if (onFinished != null)
            {
                onFinished(resp);
            }
        }));
    }

    /// <summary>
    /// Applies a finished PVE battle: player info first, then the current chapter and stage, the
    /// optional next stage and new chapter, the current indices, and finally generals, package
    /// items and formation from the battle result.
    /// </summary>
    public void PveBattle(Action<BattleEndResp> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.PVE_BATTLE, new PveBattleReq());
        StartCoroutine(requester.Request<PVEBattleResp>(delegate(PVEBattleResp resp)
        {
            playerInfo.CopyFrom(resp.battleEndResp.playerInfo);

            DaGuanInfo daguan = pveCache.UpdateDaGuanDetailInfo(resp.currentDaGuan);
            XiaoGuan xiaoguan = pveCache.UpdateXiaoGuan(resp.currentXiaoGuan);
            // The next stage and a newly opened chapter appear only in some replies, so each is
            // merged only when non-null.
            if (resp.nextXiaoGuan != null)
            {
                XiaoGuan next_xiaoguan = pveCache.UpdateXiaoGuan(resp.nextXiaoGuan);
            }

            if (resp.newDaGuan != null)
            {
                DaGuanDetail newDaGuan = pveCache.UpdateDaGuanDetail(resp.newDaGuan);
            }

            // The indices are assigned after the stage and chapter merges above.
            pveCache.currentDaGuanIndex = resp.currentDaGuanIndex;
            pveCache.currentXiaoGuanIndex = resp.currentXiaoGuanIndex;

            wuJCache.UpdateWuJiangDetails(resp.battleEndResp.wuJiangDetails);
            List<WuJiangBase> temp1 = wuJCache.UpdateWuJiangs(resp.battleEndResp.infos);
            List<PackageItemInfo> temp2 = wuJCache.UpdatePackageItems(resp.battleEndResp.packageItems);
            // The formation is filled in place, like the one in the full sync.
            wuJCache.formation.CopyFrom(resp.battleEndResp.formation);
            isInited = true;

            if (onFinished != null)
            {
                onFinished(resp.battleEndResp.resp);
            }
        }));
    }

    /// <summary>
    /// Uses the same PVE_BATTLE protocol ID as PveBattle but sends PveBattleInfoReq with an index.
    /// Only the current stage is merged here; indices, new chapters and the formation are left as
    /// they are.
    /// </summary>
    public void PveBattleInfo(int index, Action<BattleEndResp> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.PVE_BATTLE, new PveBattleInfoReq(index));
        StartCoroutine(requester.Request<PVEBattleResp>(delegate(PVEBattleResp resp)
        {
            playerInfo.CopyFrom(resp.battleEndResp.playerInfo);

            XiaoGuan xiaoguan = pveCache.UpdateXiaoGuan(resp.currentXiaoGuan);
            wuJCache.UpdateWuJiangDetails(resp.battleEndResp.wuJiangDetails);
            List<WuJiangBase> temp1 = wuJCache.UpdateWuJiangs(resp.battleEndResp.infos);
            List<PackageItemInfo> temp2 = wuJCache.UpdatePackageItems(resp.battleEndResp.packageItems);
            if (onFinished != null)
            {
                onFinished(resp.battleEndResp.resp);
            }
        }));
    }

    /// <summary>
    /// Same merge as the stage battle, except the biography item from the reply is merged in place
    /// of PVE stage data.
    /// </summary>
    public void LieZhuanBattle(int index, Action<BattleEndResp> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.LIEZHUAN_BATTLE, new PveBattleInfoReq(index));
        StartCoroutine(requester.Request<LieZhuanBattleResp>(delegate(LieZhuanBattleResp resp)
        {
            playerInfo.CopyFrom(resp.battleEndResp.playerInfo);

            LieZhuanItem lieZhuanItem = wuJCache.UpdateLieZhuanItem(resp.lieZhuan);
            wuJCache.UpdateWuJiangDetails(resp.battleEndResp.wuJiangDetails);
            List<WuJiangBase> temp1 = wuJCache.UpdateWuJiangs(resp.battleEndResp.infos);
            List<PackageItemInfo> temp2 = wuJCache.UpdatePackageItems(resp.battleEndResp.packageItems);
            if (onFinished != null)
            {
                onFinished(resp.battleEndResp.resp);
            }
        }));
    }

    /// <summary>
    /// Merges stage and chapter info into the sweep cache, then the shared battle-result lists, in
    /// the same order as the other battle replies.
    /// </summary>
    public void HengSaoBattle(int xiaoguanId, Action<BattleEndResp> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.HENGSAO_BATTLE, new PveBattleInfoReq(xiaoguanId));
        StartCoroutine(requester.Request<HengSaoBattleEndResp>(delegate(HengSaoBattleEndResp resp)
        {
            playerInfo.CopyFrom(resp.battleEndResp.playerInfo);
            hengsaoCache.UpdateXiaoGuanInfo(resp.xiaoGuanInfo);
            hengsaoCache.UpdateDaGuanInfo(resp.daGuanInfo);
            wuJCache.UpdateWuJiangDetails(resp.battleEndResp.wuJiangDetails);
            List<WuJiangBase> temp1 = wuJCache.UpdateWuJiangs(resp.battleEndResp.infos);
            List<PackageItemInfo> temp2 = wuJCache.UpdatePackageItems(resp.battleEndResp.packageItems);
            if (onFinished != null)
            {
                onFinished(resp.battleEndResp.resp);
            }
        }));
    }

    /// <summary>
    /// Same pattern as HengSaoBattle, but stage and chapter info go to the qunxiong cache.
    /// </summary>
    public void QunXiongBattle(int xiaoguanId, Action<BattleEndResp> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.QUNXIONG_BATTLE, new PveBattleInfoReq(xiaoguanId));
        StartCoroutine(requester.Request<QunXiongBattleEndResp>(delegate(QunXiongBattleEndResp resp)
        {
            playerInfo.CopyFrom(resp.battleEndResp.playerInfo);
            qunxiongCache.UpdateXiaoGuanInfo(resp.xiaoGuanInfo);
            qunxiongCache.UpdateDaGuanInfo(resp.daGuanInfo);
            wuJCache.UpdateWuJiangDetails(resp.battleEndResp.wuJiangDetails);
            List<WuJiangBase> temp1 = wuJCache.UpdateWuJiangs(resp.battleEndResp.infos);
            List<PackageItemInfo> temp2 = wuJCache.UpdatePackageItems(resp.battleEndResp.packageItems);
            if (onFinished != null)
            {
                onFinished(resp.battleEndResp.resp);
            }
        }));
    }

    /// <summary>
    /// Requests the whole chapter by daguanId and merges it; xiaoguanID is used only locally to
    /// pick the stage to return.
    /// </summary>
    public void InitPveXiaoGuan(int daguanId, int xiaoguanID, Action<XiaoGuan> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.PVE_INIT_XIAOGUAN, new PveInitXiaoGuanReq(daguanId));
        StartCoroutine(requester.Request<DaGuanDetail>(delegate(DaGuanDetail resp)
        {
            resp = pveCache.UpdateDaGuanDetail(resp);
            if (onFinished != null)
            {
                // Stage IDs are 1-based here: xiaoguanID 3 selects index 2. An ID of 0, or one
                // past the list length, throws an out-of-range error inside the callback.
                onFinished(resp.xiaoGuans[xiaoguanID - 1]);
            }
        }));
    }

    public void InitLieZhuanXiaoGuan(int liezhuanId, int xiaoguanID, Action<LieZhuanXiaoGuan> onFinished)
    {

        HttpRequester requester = new HttpRequester(false, ProtocolIDs.LIEZHUAN_INIT_XIAOGUAN, new PveInitXiaoGuanReq(liezhuanId));
        StartCoroutine(requester.Request<LieZhuanItem>(delegate(LieZhuanItem resp)
        {
            resp = wuJCache.UpdateLieZhuanItem(resp);
            if (onFinished != null)
            {
                // Unlike the PVE variant, the stage is looked up by ID through FindXiaoGuan, not
                // by list position.
                onFinished(resp.FindXiaoGuan(xiaoguanID));
            }
        }));
    }

    /// <summary>
    /// The reply's xiaoGuan field is overwritten with the value the cache returns, and the caller
    /// gets only the success flag.
    /// </summary>
    public void BuyPveCount(int xiaoGuanId, Action<bool> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.BUY_PVE_COUNT, new BuyPVECountReq(xiaoGuanId));
        StartCoroutine(requester.Request(delegate(BuyPVECountResp resp)
        {
            playerInfo.CopyFrom(resp.playerInfo);
            resp.xiaoGuan = pveCache.UpdateXiaoGuan(resp.xiaoGuan);
            if (onFinished != null)
            {
                onFinished(resp.success);
            }
        }));
    }

    #region 

    private void InitWuJiang()
	{

	}

    public void GetServerInfo(Action onFinish)
    {

        // Asks for the formation under WUJIANG_FORMATION and, if one arrives, copies it into the
        // cached formation object rather than replacing it.
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.WUJIANG_FORMATION, new WuJiangFormationReq());
        StartCoroutine(requester.Request<Formation>(delegate (Formation resp)
        {
            // A null reply skips the merge, but onFinish is still called.
            if (resp != null)
            {
                wuJCache.formation.CopyFrom(resp);
                resp = wuJCache.formation;
            }

            if (onFinish != null)
            {
                onFinish();
            }
        }));
    }

    /// <summary>
    /// The caller gets pvpCache.pvpInfo, read after the update, rather than the decoded reply.
    /// </summary>
    public void GetPVPInfo(Action<PVPInfo> onFinish)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.PVP_INIT, new PVPInitReq());
        StartCoroutine(requester.Request(delegate(PVPInfo resp)
        {
            PVPInfo pvp = pvpCache.UpdatePvpInfo(resp);
            if (onFinish != null)
            {
                onFinish(pvpCache.pvpInfo);
            }
        }));
    }

    /// <summary>
    /// Sends the same WUJIANG_INIT request as WuJiangInit, but the detail stored comes from the
    /// wuJiang argument, converted by TransAllHuoBanConfigManager. Quality 5 goes through
    /// TransChiHuoBanToDetail; quality 4 and every other value go through TransHuoBanToDetail.
    /// </summary>
    public void InitWuJiangSoul(WuJiang wuJiang, Action<WuJiangInitResp> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.WUJIANG_INIT, new WuJiangInitReq());
        StartCoroutine(requester.Request<WuJiang>(delegate(WuJiang resp)
        {
            
            WuJiangInitResp temp = new WuJiangInitResp();
            if (wuJiang.quality == 4)
                temp.detail = wuJCache.UpdateWuJiangDetail(TransAllHuoBanConfigManager.Instance().TransHuoBanToDetail(wuJiang));
            else if (wuJiang.quality == 5)
                temp.detail = wuJCache.UpdateWuJiangDetail(TransAllHuoBanConfigManager.Instance().TransChiHuoBanToDetail(wuJiang));
            else
                temp.detail = wuJCache.UpdateWuJiangDetail(TransAllHuoBanConfigManager.Instance().TransHuoBanToDetail(wuJiang));
            temp.yaoshuis = wuJCache.yaoshuis;
            // As in WuJiangInit, sorting comes before the general list is read.
            wuJCache.Sort(true);

            PackagePlayerItems items = new PackagePlayerItems();
            List<WuJiangBase> wujiangs = GetAllWuJiangs();
            // Converts each general in the list with transSoulToPackageItem and adds it to items.
            wujiangs.ForEach(delegate(WuJiangBase wuj)
            {
                items.items.Add(transSoulToPackageItem(wuj));
            });

            temp.wujiangs = wujiangs;
            if (onFinished != null)
            {
                onFinished(temp);
            }
        }));
    }

    /// <summary>
    /// Builds a one-item package list from the general, picking the converter by quality in the
    /// same way as InitWuJiangSoul, and sends it under PACKAGE_ADD_ITEMS. The reply refreshes
    /// player info and package stacks.
    /// </summary>
    public void CancelDSecetSoul(WuJiang wuJiang, Action<bool> onFinished)
    {
        PackagePlayerItems posts = new PackagePlayerItems();
        PackagePlayerItem post = new PackagePlayerItem();
        if (wuJiang.quality == 4)
            post = TransAllHuoBanConfigManager.Instance().TransHuoBanToPackage(wuJiang);
        else if (wuJiang.quality == 5)
            post = TransAllHuoBanConfigManager.Instance().TransChiHuoBanToPackage(wuJiang);
        else
            post = TransAllHuoBanConfigManager.Instance().TransHuoBanToPackage(wuJiang);
        posts.items.Add(post);

        HttpRequester requster = new HttpRequester(false, ProtocolIDs.PACKAGE_ADD_ITEMS, new PackageReq(posts));
        StartCoroutine(requster.Request<PackageResp>(delegate (PackageResp resp)
        {
            playerInfo.CopyFrom(resp.playerInfo);
            List<PackageItemInfo> temp = wuJCache.UpdatePackageItems(resp.items);

            if (onFinished != null)
            {
                onFinished(resp.success);
            }
        }));
    }

    public void ConfirmSecetSoul(WuJiang wuJiang, Action<bool> onFinished)
    {
        PackageSoulItem post = new PackageSoulItem();
        // The soul item ID is the prefix "soul" joined to the general's index, so index 12 gives
        // "soul12".
        post.itemId = "soul" + wuJiang.index;

        HttpRequester requster = new HttpRequester(false, ProtocolIDs.PACKAGE_USE_SOUL, new PackageSoulReq(post));
        StartCoroutine(requster.Request<PackageResp>(delegate (PackageResp resp)
        {
            playerInfo.CopyFrom(resp.playerInfo);
            List<PackageItemInfo> temp = wuJCache.UpdatePackageItems(resp.items);

            // Using a soul can change the generals as well as the package, so both lists from the
            // reply are merged before success is reported.
            List<WuJiangBase> wujiangs = wuJCache.UpdateWuJiangs(resp.infos);
            if (onFinished != null)
            {
                onFinished(resp.success); 
            }
        }));

    }

    /// <summary>
    /// Stores the reply in the general cache's store state. onFinished is called without a null
    /// check, so callers must pass one.
    /// </summary>
    public void StoreInit(Action<StoreResp> onFinished)
    {
        Debug.Log("StoreInit");
        HttpRequester requster = new HttpRequester(false, ProtocolIDs.STORE_INIT, new StoreReq());
        StartCoroutine(requster.Request(delegate(StoreResp resp)
        {
            wuJCache.UpdateStoreResp(resp);
            onFinished(resp);
        }));
    }

    /// <summary>
    /// Refresh replies carry player info as well as a full store response, and both are merged.
    /// Like StoreInit, onFinished must be non-null.
    /// </summary>
    public void StoreRefresh(Action<StoreRefreshResp> onFinished)
    {
        Debug.Log("StoreRefresh");
        HttpRequester requster = new HttpRequester(false, ProtocolIDs.STORE_REFRESH, new StoreRefreshReq());
        StartCoroutine(requster.Request(delegate(StoreRefreshResp resp)
        {
            playerInfo.CopyFrom(resp.playerInfo);
            wuJCache.UpdateStoreResp(resp.storeResp);
            onFinished(resp);
        }));
    }

    public void StoreBuyItem(string typeId, Action<bool> onFinished)
    {
        Debug.Log("StoreBuyItem");
        // The request is built from the refresh item that GetStoreOrder returns for typeId, not
        // from the ID string itself.
        StoreRefreshItem pcket = GetStoreOrder(typeId);
        HttpRequester requster = new HttpRequester(false, ProtocolIDs.STORE_BUYITEM, new StoreBuyItemReq(pcket));
        StartCoroutine(requster.Request(delegate(StoreBuyItemResp resp)
        {
            // A purchase can yield a package item, a general, an updated store entry and a fight
            // soul; each is passed to its cache update.
            playerInfo.CopyFrom(resp.playerInfo);
            PackageItemInfo temp = wuJCache.UpdatePackageItem(resp.item);
            WuJiangBase temp1 = wuJCache.UpdateWuJiangInfo(resp.info);
            StoreItem temp2 = wuJCache.UpdateStoreItem(resp.storeItem);
            fightSoulCache.UpdateFightSoul(resp.fightSoulItem);
            if (onFinished != null)
            {
                onFinished(resp.success);
            }
        }));
    }

    public void ChatGroup(string chatType, int selectIndex, Action<ChatInfo> onFinished)
    {
        Debug.Log("ChatGroup");
        HttpRequester requster = new HttpRequester(false, ProtocolIDs.CHAT_GROUP, new ChatGroupReq(chatType, selectIndex));
        StartCoroutine(requster.Request(delegate(ChatInfo resp)
        {
            // Only the head texture from the reply is kept on playerInfo; onFinished must be
            // non-null, since it is called unchecked.
            playerInfo.headTexture = resp.headTex;
            onFinished(resp);
        }));
    }

    /// <summary>
    /// This method and the ones below up to TuJianCombine each only write their own name to the
    /// Unity log and send no request.
    /// </summary>
    public void PVPReset()
    {
        Debug.Log("PVPReset");
    }

    public void PVPTargetRefresh()
    {
        Debug.Log("PVPTargetRefresh");
    }

    public void SelectBattleTeam()
    {
        Debug.Log("SelectBattleTeam");
    }

    public void SelectUseItems()
    {
        Debug.Log("SelectUseItems");
    }

    public void BeginBattle()
    {
        Debug.Log("BeginBattle");
    }

    public void EndBattle()
    {
        Debug.Log("EndBattle");
    }

    public void LookForInit()
    {
        Debug.Log("LookForInit");
    }

    public void LookForLookfor()
    {
        Debug.Log("LookForLookfor");
    }

    public void LookForRefreh()
    {
        Debug.Log("LookForRefreh");
    }

    public void MailInit()
    {
        Debug.Log("MailInit");
    }

    public void MailReceive()
    {
        Debug.Log("MailReceive");
    }

    public void LoginLogin()
    {
        Debug.Log("LoginLogin");
    }

    public void LoginReg()
    {
        Debug.Log("LoginReg");
    }

    public void ChangeFormation()
    {
        Debug.Log("ChangeFormation");
    }

    public void TuJianWujiang()
    {
        Debug.Log("TuJianWujiang");
    }

    public void TuJianCombine()
    {
        Debug.Log("TuJianCombine");
    }

    #endregion

    #region BuyCount

    /// <summary>
    /// The argument is passed as the value for BuyPVPCountReq. The reply refreshes player info and
    /// PVP info before the success flag is returned.
    /// </summary>
    public void BuyPvpCount(int daguanId, Action<bool> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.BUY_PVP_COUNT, new BuyPVPCountReq(daguanId));
        StartCoroutine(requester.Request(delegate(BuyPvpCountResp resp)
        {
            playerInfo.CopyFrom(resp.playerInfo);
            PVPInfo pvp = pvpCache.UpdatePvpInfo(resp.info);
            if (onFinished != null)
            {
                onFinished(resp.success);
            }
        }));
    }

    /// <summary>
    /// Resets a PVP cooldown for targetIndex and merges the returned player and PVP info.
    /// </summary>
    public void PVPResetCD(int targetIndex, Action<bool> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.PVP_RESETCD, new PVPResetReq(targetIndex));
        StartCoroutine(requester.Request(delegate(PVPResetCDResp resp)
        {
            playerInfo.CopyFrom(resp.playerInfo);
            PVPInfo pvp = pvpCache.UpdatePvpInfo(resp.info);
            if (onFinished != null)
            {
                onFinished(resp.success);
            }
        }));
    }

    /// <summary>
    /// Unlike the PVE battles, only player info and PVP info are merged; generals, package items
    /// and formation are left untouched. isInited is still set.
    /// </summary>
    public void PVPBattleEnd(int id, Action<BattleEndResp> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.PVP_BATTLE_END, new PVPBattleEndReq(id));
        StartCoroutine(requester.Request(delegate(PVPBattleEndResp resp)
        {
            playerInfo.CopyFrom(resp.battleEnd.playerInfo);
            
            PVPInfo pvp = pvpCache.UpdatePvpInfo(resp.pvpInfo);

            isInited = true;

            if (onFinished != null)
            {
                onFinished(resp.battleEnd.resp);
            }
        }));
    }

    /// <summary>
    /// The result object is created before the request and filled inside the callback with the
    /// merged biography item.
    /// </summary>
    public void InitLieZhuanInit(Action<LieZhuanInitResp> onFinished)
    {
        LieZhuanInitResp resp = new LieZhuanInitResp();
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.LIEZHUAN_INIT, new LieZhuanInitReq());
        StartCoroutine(requester.Request(delegate(LieZhuanItem liezhuanItem)
        {
            resp.liezhuanDetail = wuJCache.UpdateLieZhuanItem(liezhuanItem);
            if (onFinished != null)
            {
                onFinished(resp);
            }
        }));
    }

    /// <summary>
    /// The caller receives the value UpdateLieZhuanItem returns for the reply.
    /// </summary>
    public void LieZhuanInfo(int liezhuanId, Action<LieZhuanItem> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.LIEZHUAN_INFO, new LieZhuanInfoReq(liezhuanId));
        StartCoroutine(requester.Request(delegate(LieZhuanItem resp)
        {
            resp = wuJCache.UpdateLieZhuanItem(resp);
            if (onFinished != null)
            {
                onFinished(resp);
            }
        }));
    }

    /// <summary>
    /// Only the single biography stage in the reply is merged, through UpdateLieZhuanXiaoGuan.
    /// </summary>
    public void BuyLieZhuanCount(int liezhuanId, int xiaoGuanId, Action<bool> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.BUY_LIEZHUAN_COUNT, new BuyLieZhuanCountReq(liezhuanId, xiaoGuanId));
        StartCoroutine(requester.Request(delegate(BuyLieZhuanCountResp resp)
        {
            playerInfo.CopyFrom(resp.playerInfo);
            LieZhuanXiaoGuan liezhuanxiao = wuJCache.UpdateLieZhuanXiaoGuan(resp.xiaoGuan);
            if (onFinished != null)
            {
                onFinished(resp.success);
            }
        }));
    }

    /// <summary>
    /// Merges like LieZhuanBattle, but also copies the formation in place and sets isInited.
    /// </summary>
    public void LieZhuanBattleEnd(int id, Action<BattleEndResp> onFinished)
    {
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.LIEZHUAN_BATTLE_END, new PveBattleInfoReq(id));
        StartCoroutine(requester.Request(delegate(LieZhuanBattleResp resp)
        {
            playerInfo.CopyFrom(resp.battleEndResp.playerInfo);
            wuJCache.formation.CopyFrom(resp.battleEndResp.formation);
            LieZhuanItem lieZhuanItem = wuJCache.UpdateLieZhuanItem(resp.lieZhuan);
      
            wuJCache.UpdateWuJiangDetails(resp.battleEndResp.wuJiangDetails);
            List<WuJiangBase> temp1 = wuJCache.UpdateWuJiangs(resp.battleEndResp.infos);
            List<PackageItemInfo> temp2 = wuJCache.UpdatePackageItems(resp.battleEndResp.packageItems);

            isInited = true;

            if (onFinished != null)
            {
                onFinished(resp.battleEndResp.resp);
            }
        }));
    }

    #endregion

    #region buy


    public void CheckOrder(ChargeType type, Action onFinished)
    {
        // The request carries the stored orderId and GetReceiptData() alongside the charge type.
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.CHECK_ORDER, new CheckOrderReq(orderId, type, GetReceiptData()));
        StartCoroutine(requester.Request(delegate(CheckOrderResp resp) {
            // Caches change only when the server reports success; a failed check still clears the
            // flag and calls back below.
            if (resp.success)
            {
                // Each returned gift item is merged one by one before the grouped pay responses.
                for (int i = 0; i < resp.giftItems.Count; i++)
                {
                    GiftItem item = payCache.UpdateGift(resp.giftItems[i]);
                }
                playerInfo.CopyFrom(resp.playerInfo);
                PayGiftResp newgifts = payCache.UpdatePayGiftResp(resp.payGiftResp);
                FirstPayGiftResp firstGift = payCache.UpdateFirstPayGift(resp.firstPay);
                MonthCardResp monthCard = payCache.UpdateMonthCard(resp.monthCard);
                VIPGiftResp vipGift = payCache.UpdateVIPGiftResp(resp.vipGiftResp);
                VIPLevelGiftResp viplevelGift = payCache.UpdateVIPLevelGiftResp(resp.vipLevelGiftResp);
                payCache.UpdateGrowthFund(resp.growthFundResp);
                // Broadcasts message 134 with no payload, after every pay cache has been updated.
                MsgCenterT<int>.instance.Broadcast(134, null);
            }
            // Cleared whatever the outcome, before the callback, so the caller sees the check as
            // finished.
            isCheckOrder = false;
            if (onFinished != null)
            {
                onFinished();
            }
        }, delegate ()
        {
            // The second delegate given to Request also clears isCheckOrder and calls onFinished,
            // so the flag is reset whichever handler runs.
            isCheckOrder = false;
            if (onFinished != null)
            {
                onFinished();
            }
        }));
    }

    public void CreateOrder(int priceId, Action<CreateOrderResp> onFinished)
    {
        // The order reply is passed straight through with no cache change.
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.CREATE_ORDER, new CreateOrderReq(priceId));
        StartCoroutine(requester.Request(delegate(CreateOrderResp resp) {
            if (onFinished != null)
            {
                onFinished(resp);
            }
        }));
    }

    public void BuyGift(string id, Action<BuyGiftItemResp> onFinished)
    {
        // Runs the same pay merges as the success branch of CheckOrder, but with no success check
        // and no broadcast.
        HttpRequester requester = new HttpRequester(false, ProtocolIDs.BUY_GIFTITEM, new BuyGiftItemReq(id));
        StartCoroutine(requester.Request(delegate(BuyGiftItemResp resp) {
            GiftItem giftItem = payCache.UpdateGift(resp.giftItem);
            playerInfo.CopyFrom(resp.playerInfo);
            PayGiftResp newgifts = payCache.UpdatePayGiftResp(resp.payGiftResp);
            FirstPayGiftResp firstGift = payCache.UpdateFirstPayGift(resp.firstPay);
            MonthCardResp monthCard = payCache.UpdateMonthCard(resp.monthCard);
            VIPGiftResp vipGift = payCache.UpdateVIPGiftResp(resp.vipGiftResp);
            VIPLevelGiftResp viplevelGift = payCache.UpdateVIPLevelGiftResp(resp.vipLevelGiftResp);
            payCache.UpdateGrowthFund(resp.growthFundResp);
            if (onFinished != null)
            {
                onFinished(resp);
            }
        }));
    }

    public void BuySilver(Action<BuySilverResp> onFinished)
    {
        HttpRequester requster = new HttpRequester(false, ProtocolIDs.BUY_SLIVER, new BuySilverReq());
        StartCoroutine(requster.Request(delegate(BuySilverResp resp) {
            // resp.resp is replaced by the cache's return value before the whole reply goes to the
            // caller.
            resp.resp = payCache.UpdateBuySilver(resp.resp);
            playerInfo.CopyFrom(resp.playerInfo);
            if (onFinished != null)
            {
                onFinished(resp);
            }
        }));
    }

    public void BuyPower(Action<BuyResp> onFinished)
    {
        HttpRequester requster = new HttpRequester(false, ProtocolIDs.BUY_ACTION, new BuyPowerReq());
        StartCoroutine(requster.Request(delegate(BuyPowerResp resp) {
            // Same merge as BuySilver, but the caller receives only the inner BuyResp.
            resp.resp = payCache.UpdateBuyPower(resp.resp);
            playerInfo.CopyFrom(resp.playerInfo);
            if (onFinished != null)
            {
                onFinished(resp.resp);
            }
        }));
    }

    #endregion
}
