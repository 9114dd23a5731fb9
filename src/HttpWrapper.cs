/*
 * Keeps the client's copy of player, hero, stage, payment and activity state, and sends server
 * calls through one generic helper. Public methods either answer straight from these caches or
 * send a named request through HttpRequest. Its callback first applies the player info and task
 * updates carried by every response, hides the loading view, and on success hands the payload to a
 * delegate that writes it back into the caches. RefreshTime, once run as a coroutine, counts down
 * each second the millisecond timers that UpdateTimeInfo seeds from a loadTime response. The Has
 * and Show methods only read cached state, and Clear and ShowError reset isInited so the next
 * LoadMain fetches again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using ICSharpCode.SharpZipLib.GZip;

public partial class HttpWrapper : SingletonBehaviour<HttpWrapper>
{
    /// <summary>
    /// Six minutes in milliseconds (360000), the same unit as the countdown fields below.
    /// </summary>
    public const long reconvertime = 6 * 60 * 1000;
    /// <summary>
    /// Twenty minutes in milliseconds (1200000). RefreshTime reloads nextRobPowerTime with this
    /// while power is still below MaxPower.
    /// </summary>
    public const long robrecovertime = 20 * 60 * 1000;
    public string serverDbName { get; set; }
    public string serverName { get; set; }

    /// <summary>
    /// False after Clear or ShowError, and while false DoLoadMain asks the server. DoPVEBattleEnd
    /// sets it true, so later LoadMain calls are answered from cache.
    /// </summary>
    private bool isInited;
    /// <summary>
    /// This field is never reassigned in the code shown, so the object returned by the PlayerInfo
    /// property remains the one later responses are applied to through CopyFrom.
    /// </summary>
    PlayerInfo playerInfo = new PlayerInfo();
    SysInfo sysInfo = new SysInfo();
    /// <summary>
    /// Millisecond countdown seeded by UpdateTimeInfo. The free power window check also compares
    /// against it.
    /// </summary>
    long refreshTime;
    /// <summary>
    /// Milliseconds until the next power point. Zero means no timer is running.
    /// </summary>
    long nextPowerTime;
    /// <summary>
    /// Milliseconds until the next recovery step through GetFightRecoverDyn. Zero means no timer is
    /// running.
    /// </summary>
    long nextRobPowerTime;
    bool reStart;
    float startTime;
    /// <summary>
    /// Guards LoadMain so that CheckHeartBeat is started only once. Clear does not reset it.
    /// </summary>
    bool isStartCheckOrder;
    float lastCheckTime;
    bool isCheckOrder;
    bool isTakeOrder;
    Action<BuyGiftItemResp> onPayBackAction;

    /// <summary>
    /// Clear resets most of the caches that follow. It does not reset lookForInit, huntSoulInit,
    /// taskCache, freePowerInit, wangZheCache or rewardWuJiangInit.
    /// </summary>
    PVECache pveCache = new PVECache();
    WuJiangCache wuJCache = new WuJiangCache();
    PayCache payCache = new PayCache();
    MailCache mailCache = new MailCache();
    SignCache signCache = new SignCache();
    //招募
    LookForInitResp lookForInit = new LookForInitResp();
    //挖宝
    HuntSoulInitResp huntSoulInit = new HuntSoulInitResp();
    PVPCache pvpCache = new PVPCache();
    AlwaysAttackCache alwaysAttackCache = new AlwaysAttackCache();
    TaskCache taskCache = new TaskCache();
    FreePowerResp freePowerInit = new FreePowerResp();
    HengSaoCache hengsaoCache = new HengSaoCache();
    QunXiongCache qunxiongCache = new QunXiongCache();
    FightSoulCache fightSoulCache = new FightSoulCache();
    MoWangCache moWangCache = new MoWangCache();
    HuBaoCache huBaoCache = new HuBaoCache();
    TongTianCache tongTianCache = new TongTianCache();
    WangZheCache wangZheCache = new WangZheCache();
    RewardWuJiangInitResp rewardWuJiangInit = new RewardWuJiangInitResp();

    /// <summary>
    /// Each tick subtracts 1000 ms from every positive countdown, so values stop at zero or just
    /// below it. The loop never exits, and every extra copy started as a coroutine subtracts its
    /// own 1000 per second.
    /// </summary>
    IEnumerator RefreshTime()
    {
        // A single WaitForSeconds is reused for every tick. Each wait lasts at least one second of
        // scaled game time, so the countdowns can lag server time until loadTime seeds them again.
        WaitForSeconds wait = new WaitForSeconds(1);
        while (true)
        {
            // Countdowns only decrement while positive. A value of 1000 ends at 0 and stays there,
            // while 500 ends at -500. HasLookFor counts only the negative case, apart from the
            // isFree flags.
            if (this.lookForInit.nextFreeTime > 0)
                this.lookForInit.nextFreeTime -= 1000;
            if (this.lookForInit.nextSilverFreeTime > 0)
                this.lookForInit.nextSilverFreeTime -= 1000;
            if (refreshTime > 0)
                refreshTime -= 1000;
            // When this timer runs out with power below MaxPower, power is replaced by the
            // recovery entry's value. The timer is then re-armed for 20 minutes if power is still
            // short, or left at 0 once full.
            if (nextRobPowerTime > 0)
            {
                nextRobPowerTime -= 1000;
                if (nextRobPowerTime <= 0)
                {
                    if (playerInfo.Power < sysInfo.MaxPower)
                    {
                        // The returned power is assigned, not added, so it is taken as the new
                        // total.
                        FightRecoverDYN fightRecover = sysInfo.GetFightRecoverDyn(playerInfo.Power);
                        playerInfo.Power = fightRecover.power;
                    }

                    if (playerInfo.Power < sysInfo.MaxPower)
                    {
                        nextRobPowerTime = robrecovertime;
                    }
                    else
                    {
                        nextRobPowerTime = 0;
                    }
                }
            }
            // When the timer expires, AddPower is called with playerInfo and 1. A positive return
            // value becomes the next wait; for example, 360000 schedules the next point six
            // minutes later. Zero or a negative value stops the timer.
            if (nextPowerTime > 0)
            {
                nextPowerTime -= 1000;
                if (nextPowerTime <= 0)
                {
                    int newTime = sysInfo.AddPower(playerInfo, 1);
                    if (newTime > 0)
                    {
                        nextPowerTime = newTime;
                    }
                    else
                    {
                        nextPowerTime = 0;
                    }
                }
            }

            // Only the window whose id matches freePowerInit.id is ticked. Because refreshTime is
            // decremented earlier in the same tick, the gap between startTime and refreshTime
            // stays fixed until refreshTime stops at 0. For example, with refreshTime 0 and
            // startTime 2000, two ticks bring startTime to 0, and from the third tick endTime
            // counts down instead.
            if (freePowerInit.timesup)
            {
                bool find = false;
                for (int i = 0; i < freePowerInit.times.Count; ++i)
                {
                    if (freePowerInit.times[i].id == freePowerInit.id)
                    {
                        FreePowerTime tempTime = freePowerInit.times[i];
                        if (tempTime.startTime > this.refreshTime)
                        {
                            tempTime.startTime -= 1000;
                            find = true;
                        }
                        else if (tempTime.endTime > 0)
                        {
                            tempTime.endTime -= 1000;
                            if (tempTime.endTime <= 0)
                            {
                                freePowerInit.timesup = false;
                            }
                            find = true;
                        }
                        // Only the first entry with the matching id is handled. Later duplicates
                        // are ignored.
                        break;
                    }
                }
                // No matching entry, or an entry whose start has passed and whose endTime is
                // already at or below 0, hides the free power offer.
                if (!find)
                {
                    freePowerInit.timesup = false;
                }
            }

            // Ticks startTime only while the gift is shown and startTime is positive. A gift made
            // visible by UpdateTimeInfo has startTime at or below 0, so this block never hides it.
            if (payCache.payGiftResp.timesup && payCache.payGiftResp.startTime > 0)
            {
                payCache.payGiftResp.startTime -= 1000;
                if (payCache.payGiftResp.startTime <= 0)
                {
                    payCache.payGiftResp.timesup = false;
                    payCache.payGiftResp.endTime = 0;
                }
            }

            yield return wait;
        }
    }

    /// <summary>
    /// Replaces every countdown with server values, discarding whatever RefreshTime had ticked
    /// locally.
    /// </summary>
    void UpdateTimeInfo(LoadTimeResp timeInfo)
    {
        refreshTime = timeInfo.refreshTime;
        this.lookForInit.nextFreeTime = timeInfo.nextFreeTime;
        this.lookForInit.nextSilverFreeTime = timeInfo.nextSilverFreeTime;

        // The window list is rebuilt from scratch, but id and timesup are only set here, never
        // reset. With several open, unreceived windows, the last one in the list becomes the
        // tracked id.
        freePowerInit.times.Clear();
        foreach (var time in timeInfo.freePowerTimes)
        {
            freePowerInit.times.Add(time);
            if (time.startTime <= 0)
            {
                if (time.endTime > 0 && !time.received)
                {
                    freePowerInit.id = time.id;
                    freePowerInit.timesup = true;
                }
            }
        }

        // The gift becomes visible when it has started and has not ended. For example, startTime 0
        // and endTime 3600000 set timesup to true. timesup is not set to false here.
        payCache.payGiftResp.startTime = timeInfo.payGiftStartTime;
        payCache.payGiftResp.endTime = timeInfo.payGiftEndTime;
        if (payCache.payGiftResp.startTime <= 0 && payCache.payGiftResp.endTime > 0)
        {
            payCache.payGiftResp.timesup = true;
        }

        mailCache.mailInfo.dayTime = timeInfo.dayTime;

        playerInfo.CopyFrom(timeInfo.playerInfo);
        // Mail is replaced only when the response carries it. Otherwise the cached mails are kept.
        if (timeInfo.hasMail)
        {
            mailCache.UpdateMails(timeInfo.mails.mails);
        }
    }
        
    /// <summary>
    /// Sends an empty ServerAccept and runs onFinished only after the caches are updated. No error
    /// callback is passed, so a failed call never reaches onFinished.
    /// </summary>
    void LoadTime(Action onFinished)
    {
        ServerAccept accept = new ServerAccept();

        HttpRequest<ServerAccept, LoadTimeResp>("loadTime", accept, delegate(LoadTimeResp loadTimeResp)
        {
            UpdateTimeInfo(loadTimeResp);

            if (onFinished != null)
            {
                onFinished();
            }
        }, null);
        
    }

    /// <summary>
    /// With isInited false, the next DoLoadMain goes to the server again.
    /// </summary>
    public void Clear()
    {
        isInited = false;
        pveCache.Clear();
        wuJCache.Clear();
        payCache.Clear();
        mailCache.Clear();
        signCache.Clear();
        pvpCache.Clear();
        alwaysAttackCache.Clear();
        fightSoulCache.clear();
        hengsaoCache.Clear();
        qunxiongCache.Clear();
        moWangCache.Clear();
        huBaoCache.Clear();
        tongTianCache.clear();

        SingletonBehaviour<LevelBehaviour>.instance.D();
    }

    public PlayerInfo PlayerInfo
    {
        get { return playerInfo; }
    }

    public SysInfo SysInfo
    {
        get { return sysInfo; }
    }

    // simply combined from CurrentDaGuanIndex and CurrentXiaoGuanIndex
    public int CurrentLevelId
    {
        // Converts the 1-based indexes into one 0-based id. For example, daGuan 3 and xiaoGuan 5
        // give (2)*10 + 4 = 24, and 1 and 1 give 0. Ids stay distinct only while xiaoGuan indexes
        // do not exceed 10.
        get { return (pveCache.currentDaGuanIndex - 1) * 10 + (pveCache.currentXiaoGuanIndex - 1); }
    }

    public Formation BattleFormation
    {
        get { return wuJCache.formation; }
    }

    public Formation PVPBattleFormation
    {
        get { return pvpCache.pvpInfo.formation; }
    }

    /// <summary>
    /// Remaining milliseconds, or 0 when no power timer is running.
    /// </summary>
    public long NextPowerTime
    {
        get { return nextPowerTime; }
    }

    public long NextRobPowerTime
    {
        get { return nextRobPowerTime; }
    }

    /// <summary>
    /// Sums fight over the formation's members. Names not found among the cached heroes add
    /// nothing, and an empty formation gives 0.
    /// </summary>
    public int FormationFight
    {
        get
        {
            int fight = 0;
            for (int i = 0; i < wuJCache.formation.wuJiangs.Count; ++i)
            {
                string name = wuJCache.formation.wuJiangs[i].wuJiang;
                WuJiangBase wujiang = wuJCache.FindWuJiangInfo(name);
                if (wujiang != null)
                {
                    fight += wujiang.fight;
                }
            }
            return fight;
        }
    }

    public int CurrentDaGuanIndex
    {
        get { return pveCache.currentDaGuanIndex; }
    }

    public int CurrentXiaoGuanIndex
    {
        get { return pveCache.currentXiaoGuanIndex; }
    }

    public DaGuanDetail GetDaGuanDetail(int daGuanID)
    {
        return pveCache.GetDaGuanDetail(daGuanID);
    }

    public XiaoGuan GetXiaoGuan(int daGuanID, int xiaoGuanID)
    {
        return pveCache.GetXiaoGuan(daGuanID, xiaoGuanID);
    }

    public int DaGuanCount
    {
        get { return pveCache.daGuans.Count; }
    }

    /// <summary>
    /// A null cond accepts every item. Items with a count of 0 or less are always left out, even
    /// when cond accepts them. The list is new, but its entries are the cached items themselves.
    /// </summary>
    public List<PackageItemInfo> GetPackageItems(Func<PackageItemInfo,bool> cond = null)
    {
        List<PackageItemInfo> results = new List<PackageItemInfo>();
        for (int i = 0; i < wuJCache.packageItems.Count; ++i)
        {
            if (cond == null || cond(wuJCache.packageItems[i]))
            {
                if (wuJCache.packageItems[i].count > 0)
                {
                    results.Add(wuJCache.packageItems[i]);
                }
            }
        }
        return results;
    }

    public PackageItemInfo GetPackageItem(string itemId)
    {
        return wuJCache.FindPackageItem(itemId);
    }

    //包含hero和soul的物品
    public PackageItemInfo GetPackageItemIncludeSoul(string itemId)
    {
        //有物品返回物品
        PackageItemInfo item = wuJCache.FindPackageItem(itemId);
        // A real package item wins, so an item whose id happens to start with "soul_" is returned
        // before any hero is considered.
        if (item != null)
        {
            return item;
        }

        //无物品，但是是武将魂魄则将武将转化为物品
        List<WuJiangBase> wujiangs = wuJCache.FindWuJiangs(wujiang => 
        {
            return wujiang.soulCount > 0;
        });

        foreach (var wujiang in wujiangs)
        {
            if (("soul_" + wujiang.name).Equals(itemId))
            {
                return transSoulToPackageItem(wujiang);
            }
        }

        // Null when neither a package item nor a matching soul hero exists.
        return null;
    }

    /// <summary>
    /// Leaves out entries flagged isSoul, so callers get only the heroes proper.
    /// </summary>
    public List<WuJiangBase> GetAllWuJiangs()
    {
        return wuJCache.FindWuJiangs((wuJiang) => {
            return !wuJiang.isSoul;
        });
    }

    public WuJiangBase GetWuJiang(string wuJiang)
    {
        return wuJCache.FindWuJiangInfo(wuJiang);
    }

    public WuJiang GetWuJiangDetail(string wuJiang)
    {
        return wuJCache.FindWuJiangDetail(wuJiang);
    }

    public LieZhuanXiaoGuan FindLieZhuanXiaoGuan(string wuJiangName, int xiaoGuanId)
    {
        return wuJCache.FindLieZhuanXiaoGuan(wuJiangName, xiaoGuanId);
    }

    //招将界面获取必要信息
    public List<WuJiangBase> GetSummonWuJiangs()
    {
        // Every hero not yet recruited that has souls is listed; whether they suffice is the window's check.
        List<WuJiangBase> wujiangs = wuJCache.FindWuJiangs((wuJiang) =>
        {
            return IsUnrecruitedWithSoul(wuJiang);
        });

        // Both comparers compare y with x, which orders descending. Level is passed first and star
        // second.
        wujiangs.Sort(Sort<WuJiangBase>.By(
            (x, y) => { return y.level.CompareTo(x.level); },
            (x, y) => { return y.star.CompareTo(x.star); }
        ));

        return wujiangs;
    }

    //主界面需要的信息：武将等级，背包物品个数，邮件数量，签到信息，任务数量
    public void LoadMain(Action<MainPBResponse> onFinished, Action onError = null)
    {
        // The heartbeat is started as soon as the load is issued, not in its callback, so it
        // starts even when the load fails.
        DoLoadMain(onFinished, onError);

        if (!isStartCheckOrder)
        {
            isStartCheckOrder = true;
            StartCoroutine(CheckHeartBeat());
        }
    }

    /// <summary>
    /// A mail counts while its status is not 2 and its condition holds: condType 0 always, 1 when
    /// level is at least condValue, and 2 when VIP level is at least condValue. Any other condType
    /// never counts. For example, level 15 against condValue 20 is skipped.
    /// </summary>
    public bool HasMail()
    {
        for (int i = 0; i < mailCache.mailInfo.mails.Count; ++i)
        {
            PlayerMailDetail detail = mailCache.mailInfo.mails[i];
            if (detail.status != 2)
            {
                if (detail.condType == 0)
                {
                    return true;
                }
                else if (detail.condType == 1 && playerInfo.Level >= detail.condValue)
                {
                    return true;
                }
                else if (detail.condType == 2 && playerInfo.VipLevel >= detail.condValue)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// A task counts once curTime reaches totalTime and clickReward is false.
    /// </summary>
    public bool HasTask()
    {
        for (int i = 0; i < taskCache.taskContents.Count; ++i)
        {
            TaskContent content = taskCache.taskContents[i];
            if (content.curTime >= content.totalTime)
            {
                //领取了的不作为提示
                if (!content.clickReward)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool HasLoginReward()
    {
        SignReward signReward = signCache.signInitResp.TodaySignReward;
        return signReward != null && signReward.signStatus == 1;
    }

    public bool HasAlwaysAttack()
    {
        // Both conditions must hold: today's count is below the current VIP allowance, and the
        // level unlock has been reached.
        return alwaysAttackCache.alwaysAttackInfo.todayCount < sysInfo.CurrentVIPBuyCount.alwaysAttackCount &&
                    playerInfo.Level >= sysInfo.unlockLilianLevel;
    }

    public bool HasHengSao()
    {
        // True when the level reaches huodongLevel and at least one of the two entries is unlocked
        // with a leaveCount above 0.
        HengSaoDaGuanInfo changbanpo = hengsaoCache.initPb.changbanpo.info;
        HengSaoDaGuanInfo qichequn = hengsaoCache.initPb.qixingguan.info;

        return playerInfo.Level >= sysInfo.huodongLevel && ((!changbanpo.islocked && changbanpo.leaveCount > 0) || (!qichequn.islocked && qichequn.leaveCount > 0));
    }

    public bool HasQunXiong()
    {
        // Exists returns false for an empty list, so no cached entries means no badge.
        return playerInfo.Level >= sysInfo.unLockQunXiongLevel && qunxiongCache.initPb.daGuans.Exists(item => item.info.leaveCount > 0);
    }

    public bool HasMoWang()
    {
        return playerInfo.Level >= sysInfo.unlockMoWangLevel && moWangCache.resp.timesup && moWangCache.resp.leaveCount > 0;
    }

    public bool HasHuBao()
    {
        return playerInfo.Level >= sysInfo.unLockHuBaoLevel && huBaoCache.resp.items.Exists(item => item.status == 2);
    }

    public bool HasTongTian()
    {
        // Remaining runs count only past the unlock level, but a started and unfinished run lights
        // the badge at any level. For example, with tongTianCount 3 and todayCount 3, leftTime is
        // 0 and only an unfinished run counts.
        int leftTime = sysInfo.CurrentVIPLevelInfo.tongTianCount - tongTianCache.info.todayCount;
        return (playerInfo.Level >= sysInfo.unlockTongTianLevel && leftTime > 0)
            || (tongTianCache.info.isStarted && !tongTianCache.info.isGameOver);
    }

    public bool HasWangZhe()
    {
        return playerInfo.Level >= sysInfo.unlockWangZheLevel && wangZheCache.wangZheInfo.info.leaveCount > 0;
    }

    public bool HasPVP()
    {
        // All three must hold: runs left, no waiting time, and the unlock level reached.
        return pvpCache.pvpInfo.leaveCount > 0 && pvpCache.pvpInfo.nextFightTime <= 0 && playerInfo.Level >= sysInfo.unlockPvpLadderLevel;
    }

    public bool HasZhaoXiang()
    {
        List<WuJiangBase> wujiangs = wuJCache.FindWuJiangs((wuJiang) =>
        {
            return wuJiang.isSummon;
        });

        return wujiangs.Count > 0;
    }

    public bool HasLookFor()
    {
        // The normal draw counts when isFree is set or its countdown is negative. The silver draw
        // also needs silverFreeCount above 0. A countdown that RefreshTime stops at exactly 0 does
        // not count here.
        return ((lookForInit.isFree) || lookForInit.nextFreeTime < 0) || 
            (
                ((lookForInit.isSilverFree) || lookForInit.nextSilverFreeTime < 0) &&
                lookForInit.silverFreeCount > 0
            );
    }

    //活动
    public bool HasHuoDong()
    {
        // Evaluation stops at the first true check. HasPVP and HasLookFor are not part of this
        // group.
        return HasHengSao()
            || HasQunXiong()
            || HasMoWang()
            || HasAlwaysAttack()
            || HasHuBao()
            || HasTongTian()
            || HasWangZhe();
    }

    //奖励
    public bool HasJiangLi()
    {
        // HasGrowthFund is not part of this group.
        return HasPayGift() || HasMonthCard() || HasFirstPayGift() || HasVIPGift();
    }

    public bool HasPayGift()
    {
        // The loop returns on the first element, so this amounts to "any gift has ReceivedStatus
        // 1", though FindAll first builds the whole filtered list.
        foreach (var payGift in this.payCache.payGiftResp.payGifts.FindAll(payGift => payGift.ReceivedStatus == 1))
        {
            return true;
        }

        return false;
    }

    public bool HasMonthCard()
    {
        return payCache.monthCard.remainDays > 0 && !payCache.monthCard.received;
    }

    public bool HasFirstPayGift()
    {
        return payCache.firstPayGift.ReceivedStatus == 1;
    }

    public bool HasVIPGift()
    {
        return playerInfo.VipLevel > 0 && !payCache.vipGiftResp.received;
    }

    public bool HasGrowthFund()
    {
        // Only bought funds are checked. One level item in the CAN_RECEIVE state is enough.
        foreach (var resp in this.payCache.growthFundResps.FindAll(resp => resp.isBought))
        {
            if (resp.levelItems.Exists(item => item.status == GrowthFundLevelItem.CAN_RECEIVE))
            {
                return true;
            }

        }
        return false;
    }

    public bool ShowFreePower()
    {
        return freePowerInit.timesup;
    }

    public bool ShowPayGift()
    {
        return payCache.payGiftResp.timesup;
    }

    public bool ShowFirstPayGift()
    {
        // Status 2 hides the entry. Status 1 both shows it and makes HasFirstPayGift true.
        return payCache.firstPayGift.ReceivedStatus != 2;
    }

    public bool ShowVIP()
    {
        return this.PlayerInfo.VipLevel >= 1;
    }

    /// <summary>
    /// Resetting isInited makes the next LoadMain fetch again. With an AlertView, onError runs only
    /// after the user confirms; without one, it runs at once.
    /// </summary>
    public void ShowError(string errorCode, Action onError, bool showHide = true)
    {
        isInited = false;
        if (showHide)
        {
            SingletonBehaviour<Loading>.instance.HideAll();
        }
        if (SingletonBehaviour<AlertView>.instance != null)
        {
            SingletonBehaviour<AlertView>.instance.ShowWarning(
                Localization.instance.Get("error"),
                Localization.instance.Get(errorCode),
                Localization.instance.Get("sure"),
                delegate()
                {
                    if (onError != null)
                    {
                        onError();
                    }
                }, false);
        }
        else
        {
            if (onError != null)
            {
                onError();
            }
        }
    }

    /// <summary>
    /// Common wrapper for all server calls. Server player data and task updates are applied before success or failure
    /// is handled, so even failed calls update the player. er, dr, showLoading and retry are passed
    /// on to the transport; the last two flags are fixed.
    /// </summary>
    void HttpRequest<ReqT, RespT>(string url, 
        ReqT req, 
        Action<RespT> onFinished,
        Action onError = null, 
        bool er = true, 
        bool dr = true, 
        bool showLoading = true,
        bool retry = true)
    {
        // A transport error runs onError only, before any player, task or loading handling, so
        // none of those happen for it.
        SingletonBehaviour<HttpBehaviour>.instance.Request<ReqT, ObjPackage<RespT>>(url, req, delegate(string httpErr, ObjPackage<RespT> response)
        {
            if (httpErr != null)
            {
                if (onError != null)
                {
                    onError();
                }
                return;
            }
            if (response.playerInfo != null)
            {
                this.playerInfo.CopyFrom(response.playerInfo);
            }
            // Each task entry is merged on its own through UpdateTaskContent, in response order.
            if (response.taskContents != null)
            {
                for (int i = 0; i < response.taskContents.Count; ++i)
                    taskCache.UpdateTaskContent(response.taskContents[i]);
            }

            // The loading view is hidden only for requests that asked to show it.
            if (showLoading)
            {
                SingletonBehaviour<Loading>.instance.HideAll();
            }

            if (response.errorCode == CommonErrors.Success)
            {
                if (onFinished != null)
                {
                    onFinished(response.respObj);
                }
            }
            else
            {
                // When the error is to be shown, onError waits for the alert's confirmation. When
                // it is not shown, or no AlertView exists, onError runs at once. Either way
                // onFinished is skipped.
                if (CommonErrors.ShouldShowError(response.errorCode) && SingletonBehaviour<AlertView>.instance != null)
                {
                    SingletonBehaviour<AlertView>.instance.ShowWarning(
                        SingletonBehaviour<Localization>.instance.Get("error"),
                        CommonErrors.GetErrorString(response.errorCode),
                        SingletonBehaviour<Localization>.instance.Get("sure"), 
                        delegate() 
                        {
                            if (onError != null)
                            {
                                onError();
                            }
                        }, false);
                }
                else
                {
                    if (onError != null)
                    {
                        onError();
                    }
                }
            }
        }, er, 
        dr,
        showLoading,
        retry,
        true,
        false);
    }

    //招募
    public void InitLookFor(Action<LookForInitResp> onFinished, Action onError = null)
    {
        // Answers from lookForInit without a server call. onError is never invoked.
        if (onFinished != null)
        {
            onFinished(lookForInit);
        }
    }

    //挖宝
    public void InitHuntSoul(Action<HuntSoulInitResp> onFinished, Action onError = null)
    {
        if (onFinished != null)
        {
            onFinished(huntSoulInit);
        }
    }

    /// <summary>
    /// count and isSilverLookFor go to the server unchanged. On success the draw state, hero list
    /// and package items are refreshed before the caller sees the result.
    /// </summary>
    public void DoLookFor(int count, bool isSilverLookFor, Action<LookForResp> onFinished, Action onError = null)
    {
        var req = new LookForReq();
        req.count = count;
        req.isSilverLookFor = isSilverLookFor;

        HttpRequest<LookForReq, LookForRespExt>("DoLookFor", req, delegate(LookForRespExt resp)
        {
            // 免费次数和倒计时都以服务器的初始化数据为准
            lookForInit.CopyFrom(resp.initResp);
            // This runs after the wrapper has already applied the package's player info, so these
            // values are the ones that remain.
            playerInfo.CopyFrom(resp.playerInfo);
            wuJCache.UpdateWuJiangs(resp.infos);
            wuJCache.UpdatePackageItems(resp.packageItems);

            if (onFinished != null)
            {
                onFinished(resp.resp);
            }
        }, onError);
    }

    public void DoHuntSoul(int count, bool isSilverHuntSoul, Action<HuntSoulResp> onFinished, Action onError = null)
    {
        HuntSoulReq req = new HuntSoulReq();
        req.count = count;
        req.isSilverHuntSoul = isSilverHuntSoul;

        // Player info and gained fight souls are updated. huntSoulInit is not refreshed by this
        // call.
        HttpRequest<HuntSoulReq, HuntSoulResp>("DoHuntSoul", req, delegate(HuntSoulResp resp)
        {
            this.playerInfo.CopyFrom(resp.playerInfo);
            fightSoulCache.UpdateFightSouls(resp.addFightSouls);

            if (onFinished != null)
            {
                onFinished(resp);
            }
        }, onError);
    }

    string orderId = string.Empty;

    /// <summary>
    /// The first call after start-up, Clear or ShowError fetches everything from the server; later
    /// calls rebuild the result from cache.
    /// </summary>
    void DoLoadMain(Action<MainPBResponse> onFinished, Action onError = null)
    {
        // The request carries channel, sub-channel, platform and device id from U9SDKHelper. The
        // response goes to OnLoadMainData together with the caller's callback.
        if (!isInited)
        {
            var req = new MainPBReq();
            req.channel = SingletonBehaviour<U9SDKHelper>.instance.channel;
            req.sub_channel = SingletonBehaviour<U9SDKHelper>.instance.sub_channel;
            req.plat = SingletonBehaviour<U9SDKHelper>.instance.plat;
            req.udid = SingletonBehaviour<U9SDKHelper>.instance.uuid;

            HttpRequest<MainPBReq, MainPBRespExt>("syncMainInfo", req, delegate(MainPBRespExt resp)
            {
                OnLoadMainData(resp, onFinished);
            }, onError);
        }
        else
        {
            // The cached result fills only playerInfo and formation. Every other field keeps its
            // default value.
            var result = new MainPBResponse();

            result.playerInfo = playerInfo;
            result.formation = wuJCache.formation;

            if (onFinished != null)
            {
                onFinished(result);
            }
        }
    }



    /// <summary>
    /// An empty name falls back to the first formation slot, so the formation must have at least
    /// one entry or the index access throws.
    /// </summary>
    public void LoadInitWuJiangDetail(string wuJiangName, Action<WuJiangInitResp> onFinished, Action onError = null)
    {
        if (string.IsNullOrEmpty(wuJiangName))
        {
            wuJiangName = wuJCache.formation.wuJiangs[0].wuJiang;
        }
        WuJiang wuJiang = wuJCache.FindWuJiangDetail(wuJiangName);
        if (wuJiang != null)
        {
            WuJiangInitResp resp = new WuJiangInitResp();
            resp.detail = wuJiang;
            resp.yaoshuis = wuJCache.yaoshuis;
            // Sorting comes before GetAllWuJiangs so the returned list follows that order.
            wuJCache.Sort(true);
            resp.wujiangs = GetAllWuJiangs();
            if (onFinished != null)
            {
                onFinished(resp);
            }
        }
        else
        {
            var req = new WuJiangReq();
            req.wuJiangName = wuJiangName;
            // The fetched detail is handed to the caller but not stored in wuJCache here, so the
            // next call for the same name requests it again. With a null onFinished, the response
            // is dropped.
            HttpRequest<WuJiangReq, WuJiang>("WuJiangDetail", req, delegate(WuJiang resp)
            {
                if (onFinished != null)
                {
                    WuJiangInitResp initResp = new WuJiangInitResp();
                    initResp.yaoshuis = wuJCache.yaoshuis;
                    initResp.detail = resp;
                    wuJCache.Sort(true);
                    initResp.wujiangs = GetAllWuJiangs();
                    onFinished(initResp);
                }
            }, onError);
        }
    }

    /// <summary>
    /// Cache first; otherwise the detail is fetched, and this callback does not store it in
    /// wuJCache.
    /// </summary>
    public void LoadWuJiangDetail(string wuJiangName, Action<WuJiang> onFinished, Action onError = null)
    {
        WuJiang wuJiang = wuJCache.FindWuJiangDetail(wuJiangName);
        if (wuJiang != null)
        {
            if (onFinished != null)
            {
                onFinished(wuJiang);
            }
        }
        else
        {
            var req = new WuJiangReq();
            req.wuJiangName = wuJiangName;
            HttpRequest<WuJiangReq, WuJiang>("WuJiangDetail", req, delegate(WuJiang resp)
            {
                if (onFinished != null)
                {
                    onFinished(resp);
                }
            }, onError);
        }
    }

    /// <summary>
    /// Sends name and target star to "WuJiangBreakup", then refreshes both the detail and the base
    /// entry before reporting breakupStatus. retry is passed as false.
    /// </summary>
    public void WuJiangStarup(string wuJiangName, int star, Action<int> onFinished, Action onError = null)
    {
        WuJiangBreakupReq req = new WuJiangBreakupReq();
        req.name = wuJiangName;
        req.star = star;
        HttpRequest<WuJiangBreakupReq, WuJiangBreakupResp>("WuJiangBreakup", req, delegate(WuJiangBreakupResp resp)
        {
            WuJiang detail = wuJCache.UpdateWuJiangDetail(resp.detail);
            WuJiangBase temp = wuJCache.UpdateWuJiangInfo(resp.wuJiangBase);
            if (onFinished != null)
            {
                onFinished(resp.breakupStatus);
            }
        }, onError, true, true, true, false);
    }

    /// <summary>
    /// Refreshes the hero detail and the package item returned as resp.yaoshui, then reports
    /// status. retry is passed as false.
    /// </summary>
    public void WuJiangLevelup(string wuJiangName, int level, int yaoshuiID, Action<int> onFinished, Action onError = null)
    {
        WuJiangLevelupReq req = new WuJiangLevelupReq();
        req.wuJiangName = wuJiangName;
        req.yaoshuiID = yaoshuiID;
        req.level = level;
        HttpRequest<WuJiangLevelupReq, WuJiangLevelupResp>("WuJiangLevelup", req, delegate(WuJiangLevelupResp resp)
        {
            WuJiang detail = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            PackageItemInfo temp = wuJCache.UpdatePackageItem(resp.yaoshui);
            if (onFinished != null)
            {
                onFinished(resp.status);
            }
        }, onError, true, true, true, false);
    }

    /// <summary>
    /// Unlike its neighbours, this keeps the default retry value. It refreshes the detail and both
    /// material items.
    /// </summary>
    public void WeaponBreakup(string owner, int breakLevel, Action<int> onFinished, Action onError = null)
    {
        WeaponBreakupReq req = new WeaponBreakupReq();
        req.owner = owner;
        req.breakLevel = breakLevel;
        HttpRequest<WeaponBreakupReq, WeaponBreakupResp>("WeaponBreakup", req, delegate(WeaponBreakupResp resp)
        {
            WuJiang detail = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            PackageItemInfo temp1 = wuJCache.UpdatePackageItem(resp.mat1);
            PackageItemInfo temp2 = wuJCache.UpdatePackageItem(resp.mat2);
            if (onFinished != null)
            {
                onFinished(resp.status);
            }
        }, onError);
    }

    /// <summary>
    /// Refreshes the detail and player info before reporting status. retry is passed as false.
    /// </summary>
    public void LevelupEquip(string owner, int level, int equipType, Action<int> onFinished, Action onError = null)
    {
        EquipLevelupReq req = new EquipLevelupReq();
        req.owner = owner;
        req.level = level;
        req.equipType = equipType;
        HttpRequest<EquipLevelupReq, EquipLevelupResp>("LevelupEquip", req, delegate(EquipLevelupResp resp)
        {
            WuJiang detail = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            playerInfo.CopyFrom(resp.playerInfo);
            if (onFinished != null)
            {
                onFinished(resp.status);
            }
        }, onError, true, true, true, false);
    }

    //装备自动强化
    public void AutoLevelupEquip(string owner, int level, int equipType, Action<EquipAutoLevelupResp> onFinished, Action onError = null)
    {
        // Uses the same request type as LevelupEquip but a different endpoint and response type.
        // The caller receives the inner resp object.
        EquipLevelupReq req = new EquipLevelupReq();
        req.owner = owner;
        req.level = level;
        req.equipType = equipType;
        HttpRequest<EquipLevelupReq, EquipAutoLevelupRespExt>("AutoLevelupEquip", req, delegate(EquipAutoLevelupRespExt resp)
        {
            WuJiang detail = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            playerInfo.CopyFrom(resp.playerInfo);
            if (onFinished != null)
            {
                onFinished(resp.resp);
            }
        }, onError, true, true, true, false);
    }

    /// <summary>
    /// The material item is optional in the response and is updated only when present.
    /// </summary>
    public void SkillLevelup(string owner, int level, int type, Action<int> onFinished, Action onError = null)
    {
        SkillLevelupReq req = new SkillLevelupReq();
        req.owner = owner;
        req.type = type;
        req.level = level;
        HttpRequest<SkillLevelupReq, SkillLevelupResp>("SkillLevelup", req, delegate(SkillLevelupResp resp)
        {
            WuJiang detail = wuJCache.UpdateWuJiangDetail(resp.wuJiang);
            if (resp.mat != null)
            {
                PackageItemInfo temp = wuJCache.UpdatePackageItem(resp.mat);
            }
            if (onFinished != null)
            {
                onFinished(resp.status);
            }
        }, onError, true, true, true, false);
    }

    /// <summary>
    /// A positive id is looked up directly. Zero uses the current index when one is set. Any other
    /// case falls through to a request that sends the id as given, for example 0. The fetched
    /// detail is not stored in pveCache here.
    /// </summary>
    public void InitPVE(int daGuanID, int xiaoGuanID, Action<InitPVEResp> onFinished, Action onError = null)
    {
        DaGuanDetail daGuan = null;
        if (daGuanID > 0)
        {
            daGuan = pveCache.GetDaGuanDetail(daGuanID);
        }
        else if (daGuanID == 0 && pveCache.currentDaGuanIndex > 0)
        {
            daGuan = pveCache.GetDaGuanDetail(pveCache.currentDaGuanIndex);
        }

        if (daGuan == null)
        {
            var req = new DaGuanDetailReq();
            req.daguanID = daGuanID;
            HttpRequest<DaGuanDetailReq, DaGuanDetail>("LoadPVEDaGuanDetail", req, delegate(DaGuanDetail resp)
            {
                if (onFinished != null)
                {
                    var initPVE = new InitPVEResp();
                    initPVE.daguans = pveCache.daGuans;
                    initPVE.currentDaGuanIndex = pveCache.currentDaGuanIndex;
                    initPVE.currentXiaoGuanIndex = pveCache.currentXiaoGuanIndex;
                    initPVE.currentDaGuan = resp;
                    onFinished(initPVE);
                }
            }, onError);
        }
        else
        {
            var initPVE = new InitPVEResp();
            initPVE.daguans = pveCache.daGuans;
            initPVE.currentDaGuanIndex = pveCache.currentDaGuanIndex;
            initPVE.currentXiaoGuanIndex = pveCache.currentXiaoGuanIndex;
            initPVE.currentDaGuan = daGuan;
            if (onFinished != null)
            {
                onFinished(initPVE);
            }
        }
    }

    /// <summary>
    /// Unlike InitPVE, a 0 is replaced by the current index before the request. For example, with
    /// current index 3, passing 0 looks up 3 and, on a miss, requests 3.
    /// </summary>
    public void LoadPVEDaGuanDetail(int daguanID, Action<DaGuanDetail> onFinished, Action onError = null)
    {
        //如果是传了0则加载当前这关
        if (daguanID == 0)
        {
            daguanID = this.CurrentDaGuanIndex;
        }

        DaGuanDetail daGuan = null;
        if (daguanID > 0)
        {
            daGuan = pveCache.GetDaGuanDetail(daguanID);
        }

        if (daGuan == null)
        {
            var req = new DaGuanDetailReq();
            req.daguanID = daguanID;
            HttpRequest<DaGuanDetailReq, DaGuanDetail>("LoadPVEDaGuanDetail", req, delegate(DaGuanDetail resp)
            {
                if (onFinished != null)
                {
                    onFinished(resp);
                }
            }, onError);
        }
        else
        {
            if (onFinished != null)
            {
                onFinished(daGuan);
            }
        }
    }

    /// <summary>
    /// Built entirely from cache with no server call. The list is sorted before filtering. A given
    /// cond replaces the isSoul filter rather than adding to it.
    /// </summary>
    public void LoadFormation(Formation formation, Func<WuJiangBase, bool> cond,
        Action<FormationResp<FormationWuJiangEx>> onFinished, Action onError = null)
    {
        FormationResp<FormationWuJiangEx> resp = new FormationResp<FormationWuJiangEx>();

        List<WuJiangBase> wujiangs;
        wuJCache.Sort(false);
        //条件筛选武将
        if (cond != null)
        {
            wujiangs = wuJCache.FindWuJiangs(cond);
        }
        else
        {
            wujiangs = GetAllWuJiangs();
        }

        //添加武将
        for (int i = 0; i < wujiangs.Count; ++i)
        {
            FormationWuJiangEx wuJiangEx = new FormationWuJiangEx();
            wuJiangEx.wuJiang = wujiangs[i];
            resp.wuJiangs.Add(wuJiangEx);
        }

        //设置主将
        resp.wuJiang0 = formation.checkWuJiangName(1);

        //设置副将
        resp.wuJiang1 = formation.checkWuJiangName(2);
        resp.wuJiang2 = formation.checkWuJiangName(3);
        resp.wuJiang3 = formation.checkWuJiangName(4);

        if (onFinished != null)
        {
            onFinished(resp);
        }
    }

    /// <summary>
    /// Applies the result in order: player, the current and optional next stage entries, current
    /// indexes, hero details, heroes, items, then formation. Afterwards it marks the data
    /// initialized.
    /// </summary>
    public void DoPVEBattleEnd(int daguanID, int xiaoguanID, bool isWin, int activeCount,
        Action<BattleEndResp> onFinished, Action onError = null)
    {
        var req = new PVEBattleEndReq();
        req.daguanID = daguanID;
        req.xiaoguanID = xiaoguanID;
        req.isWin = isWin;
        req.activePlayerCount = activeCount;
        HttpRequest<PVEBattleEndReq, PVEBattleResp>("PVEBattleEnd", req, delegate(PVEBattleResp resp)
        {
            playerInfo.CopyFrom(resp.battleEndResp.playerInfo);

            DaGuanInfo daguan = pveCache.UpdateDaGuanDetailInfo(resp.currentDaGuan);
            XiaoGuan xiaoguan = pveCache.UpdateXiaoGuan(resp.currentXiaoGuan);
            if (resp.nextXiaoGuan != null)
            {
                XiaoGuan next_xiaoguan = pveCache.UpdateXiaoGuan(resp.nextXiaoGuan);
            }
            if (resp.newDaGuan != null)
            {
                DaGuanDetail newDaGuan = pveCache.UpdateDaGuanDetail(resp.newDaGuan);
            }
            pveCache.currentDaGuanIndex = resp.currentDaGuanIndex;
            pveCache.currentXiaoGuanIndex = resp.currentXiaoGuanIndex;

            wuJCache.UpdateWuJiangDetails(resp.battleEndResp.wuJiangDetails);
            List<WuJiangBase> temp1 = wuJCache.UpdateWuJiangs(resp.battleEndResp.infos);
            List<PackageItemInfo> temp2 = wuJCache.UpdatePackageItems(resp.battleEndResp.packageItems);
            wuJCache.formation.CopyFrom(resp.battleEndResp.formation);
            // From here on, LoadMain answers from cache instead of calling syncMainInfo.
            isInited = true;

            if (onFinished != null)
            {
                onFinished(resp.battleEndResp.resp);
            }
        }, onError);
    }

    /// <summary>
    /// Only the played xiaoGuan, heroes, items and player are refreshed. The current indexes,
    /// formation and isInited are left as they were, and retry is passed as false.
    /// </summary>
    public void PVESaoDang(int daguanID, int xiaoguanID, int count,
        Action<BattleEndResp> onFinished, Action onError = null)
    {
        var req = new PVESaoDangReq();
        req.daguanID = daguanID;
        req.xiaoguanID = xiaoguanID;
        req.count = count;
        HttpRequest<PVESaoDangReq, PVEBattleResp>("PVESaoDang", req, delegate(PVEBattleResp resp)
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
        }, onError, true, true, true, false);
    }
}
