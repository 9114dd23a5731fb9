/*
 * Counts down client-side timers on cached server data, reloads state when the refresh deadline
 * passes, and confirms payment orders with the server. CheckTimer runs once per frame and turns
 * whole elapsed real seconds into millisecond decrements on the mode caches, such as free draws,
 * free power windows, pay gifts, MoWang, HuBao, power regeneration, store refreshes and pvp. It
 * then starts a main reload or a time reload depending on refreshTime, reStart and isInited.
 * CheckHeartBeat runs DoCheckOrder on a fixed interval, and DoTakeOrder waits until no order check
 * or take is in progress before polling takeOrder. The nested caches keep server protobuf messages
 * and merge later updates into them by id, position or floor via CopyFrom.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using protocol;
using ProtoBuf;
using MyCompany.Common;
using ICSharpCode.SharpZipLib.Zip;

public partial class HttpWrapper : SingletonBehaviour<HttpWrapper>
{
    /// <summary>
    /// Calls DoCheckOrder as soon as the coroutine starts, then again after each 300 seconds. The
    /// wait adds up Time.deltaTime, which is scaled time, so the interval stretches when
    /// Time.timeScale is lowered. lastCheckTime is a field, so other code can read or reset the
    /// wait.
    /// </summary>
    private IEnumerator CheckHeartBeat()
    {
        while (true)
        {
            DoCheckOrder(null);
            lastCheckTime = 0f;
            while (lastCheckTime < 300f)
            {
                lastCheckTime += Time.deltaTime;
                yield return null;
            }
        }
    }

    private IEnumerator CheckTimer()
    {
        float currentTime;
        int delta;

        startTime = Time.realtimeSinceStartup;
        while (true)
        {
            currentTime = Time.realtimeSinceStartup;
            // Only whole seconds count. With startTime 10.0 and currentTime 12.7, delta is 2,
            // every countdown below drops by 2000 ms, and startTime moves to 12.0 so the 0.7 s
            // remainder carries into the next frame.
            delta = Mathf.FloorToInt(currentTime - startTime);
            if (delta > 0)
            {
                
                // A negative nextFreeTime means no countdown is running. Once a tick pushes it to
                // zero or below, isFree is set and later ticks skip it. A value of exactly 0 is
                // still decremented once more.
                if (lookForInit.nextFreeTime >= 0)
                {
                    lookForInit.nextFreeTime = lookForInit.nextFreeTime - delta * 1000;
                    if (lookForInit.nextFreeTime <= 0)
                        lookForInit.isFree = true;
                }

                if (lookForInit.nextSilverFreeTime >= 0)
                {
                    lookForInit.nextSilverFreeTime = lookForInit.nextSilverFreeTime - delta * 1000;
                    if (lookForInit.nextSilverFreeTime <= 0)
                        lookForInit.isSilverFree = true;
                }

                // Entries whose window has already ended are skipped. id and timesup are single
                // fields shared by every entry, so the last entry processed in a tick decides
                // their value.
                foreach (FreePowerTime t in freePowerInit.times)
                {
                    if (t.endTime <= 0) continue;
                    // startTime counts down to the opening of a window; reaching zero flags it
                    // only if that entry's reward has not been received yet.
                    if (t.startTime > 0)
                    {
                        t.startTime = t.startTime - delta * 1000;
                        if (t.startTime <= 0 && !t.received)
                        {
                            freePowerInit.id = t.id;
                            freePowerInit.timesup = true;
                        }
                    }
                    // End is handled after start in the same tick, so a window that opens and
                    // closes within one tick leaves timesup false.
                    if (t.endTime > 0)
                    {
                        t.endTime = t.endTime - delta * 1000;
                        if (t.endTime <= 0)
                        {
                            freePowerInit.timesup = false;
                        }
                    }
                }

                // Same open/close pattern as the free power windows, applied to the single cached
                // pay gift response; the null checks let the timer run before any gift data
                // arrives.
                if(payCache.payGiftResp != null && payCache.payGiftResp.startTime > 0)
                {
                    payCache.payGiftResp.startTime = payCache.payGiftResp.startTime - delta * 1000;
                    if (payCache.payGiftResp.startTime <= 0)
                    {
                        payCache.payGiftResp.timesup = true;
                    }
                }
                if(payCache.payGiftResp != null && payCache.payGiftResp.endTime > 0)
                {
                    payCache.payGiftResp.endTime = payCache.payGiftResp.endTime - delta * 1000;
                    if (payCache.payGiftResp.endTime <= 0)
                    {
                        payCache.payGiftResp.timesup = false;
                    }
                }

                if(moWangCache.resp != null && moWangCache.resp.startTime > 0)
                {
                    moWangCache.resp.startTime = moWangCache.resp.startTime - delta * 1000;
                    if (moWangCache.resp.startTime <= 0)
                    {
                        moWangCache.resp.timesup = true;
                    }
                }
                if(moWangCache.resp != null && moWangCache.resp.endTime > 0)
                {
                    moWangCache.resp.endTime = moWangCache.resp.endTime - delta * 1000;
                    if (moWangCache.resp.endTime <= 0)
                    {
                        moWangCache.resp.timesup = false;
                    }
                }

                // checkOutTime only counts down here; no flag is set when it reaches zero.
                if (moWangCache.resp != null && moWangCache.resp.checkOutTime > 0)
                {
                    moWangCache.resp.checkOutTime = moWangCache.resp.checkOutTime - delta * 1000;
                }
                if (huBaoCache.resp != null)
                {
                    if (huBaoCache.resp.items.Count > 0)
                    {
                        // Only items with status 1 are timed; when leaveTime runs out they move to
                        // status 2 and are skipped from then on.
                        foreach (HuBaoItem i in huBaoCache.resp.items)
                        {
                            if (i.status != 1) continue;
                            i.leaveTime = i.leaveTime - delta * 1000;
                            if (i.leaveTime <= 0)
                                i.status = 2;
                        }
                    }
                }
                // Regenerates at most one power per tick, however large delta is. With
                // reconvertime 5000 and delta 1: 5000→4000→3000→2000→1000, then 1000 is not above
                // 1000, so power goes up by one and the timer restarts. At full power the timer is
                // held at reconvertime so the next point takes a full interval.
                if(playerInfo.power < playerInfo.maxPower)
                {
                    if(nextPowerTime > 1000)
                    {
                        nextPowerTime -= delta * 1000;
                    }else
                    {
                        nextPowerTime = reconvertime;
                        ++playerInfo.power;
                    } 
                }else
                {
                    nextPowerTime = reconvertime;
                }

                // Same regeneration rule as player power, applied to robPower with robrecovertime;
                // resp is created by the HuBaoCache constructor.
                if(huBaoCache.resp.robPower < huBaoCache.resp.maxRobPower)
                {
                    if(nextRobPowerTime > 1000)
                    {
                        nextRobPowerTime -= delta * 1000;
                    }else
                    {
                        nextRobPowerTime = robrecovertime;
                        ++ huBaoCache.resp.robPower;
                    } 
                } else
                {
                    nextRobPowerTime = robrecovertime;
                }

                // Store refresh times count down and may go slightly below zero; nothing is
                // flagged here.
                foreach(StoreRefreshItem store in wuJCache.storeRefreshItems)
                {
                    if(store.time > 0)
                    {
                        store.time -= delta * 1000;
                    }
                }

                //pvp
                if(pvpCache.pvpInfo != null && pvpCache.pvpInfo.nextFightTime > 0)
                {
                    pvpCache.pvpInfo.nextFightTime -= delta * 1000;
                }

                // Unlike the other timers, the mail day time counts up.
                mailCache.mailInfo.dayTime += delta * 1000;

                // Advances by whole seconds only, keeping the fractional remainder described
                // above.
                startTime += delta;
                refreshTime -= delta * 1000;  
            }

            // Checked every frame, outside the whole-second block. isInited is cleared first so
            // neither branch fires again while the reload is in flight; this callback does not set
            // it back, it only tells every window to refresh its values.
            if (refreshTime < 0 && isInited)
            {
                isInited = false;
                mainUIManager.ShowContinueRewardFlag = true;
                DoLoadMain((MainPBResponse resp) => {
                    SingletonBehaviour<UIController>.instance.tranverseEachWindow((UIManager man) => {
                        man.AfterReloadValue();
                    });
                });
            }else if(reStart && isInited)
            {
                // Reloads the server time instead of the whole main state. If refreshTime is still
                // negative afterwards, reStart stays set and isInited becomes true, so on the next
                // frame the first branch runs a full main reload.
                isInited = false;
                LoadTime(delegate
                {
                    if (refreshTime >= 0)
                        reStart = false;
                    isInited = true;
                    if (!reStart)
                    {
                        // Windows are refreshed only while the scene named "Game" is loaded.
                        if (Application.loadedLevelName == "Game")
                        {
                            SingletonBehaviour<UIController>.instance.tranverseEachWindow((UIManager man) =>
                            {
                                man.AfterReloadValue();
                            });
                        }
                    }
                });
            }

            yield return null;
        }
    }

    /// <summary>
    /// Shows the loading overlay, waits for any running order check or take to finish, then sends
    /// takeOrder until it succeeds. A failed try waits 2 seconds and retries; since tries is
    /// checked before it is incremented, at most 7 requests go out. The overlay is hidden and
    /// isTakeOrder cleared whether or not the order went through.
    /// </summary>
    private IEnumerator DoTakeOrder()
    {
        // No pending order: exits without touching the loading overlay or the busy flags.
        if (string.IsNullOrEmpty(orderId))
            yield break;

        bool success = false;
        bool waiting = true;
        SingletonBehaviour<Loading>.instance.ShowLoading();

        while (isCheckOrder || isTakeOrder)
            yield return null;

        isTakeOrder = true;
        int tries = 0;
        while (true)
        {
            waiting = true;
            TakeOrderReq req = new TakeOrderReq();
            req.zoneName = serverDbName;
            req.userId = playerInfo.playerId;
            req.serialNum = orderId;
            HttpRequest<TakeOrderReq, TakeOrderResp>("takeOrder", req, (TakeOrderResp resp) =>
            {
                // Status 0 applies every part of the purchase to the caches and player, runs the
                // pending pay callback once, then clears the order so it is not taken twice.
                if (resp.status == 0)
                {
                    payCache.UpdateGift(resp.buyGiftItemResp.giftItem);
                    playerInfo.CopyFrom(resp.buyGiftItemResp.playerInfo);
                    payCache.UpdatePayGiftResp(resp.buyGiftItemResp.payGiftResp);
                    payCache.UpdateFirstPayGift(resp.buyGiftItemResp.firstPay);
                    payCache.UpdateMonthCard(resp.buyGiftItemResp.monthCard);
                    payCache.UpdateVIPGiftResp(resp.buyGiftItemResp.vipGiftResp);
                    payCache.UpdateVIPLevelGiftResp(resp.buyGiftItemResp.vipLevelGiftResp);
                    payCache.UpdateGrowthFund(resp.buyGiftItemResp.growthFundResp);
                    if (onPayBackAction != null)
                        onPayBackAction(resp.buyGiftItemResp);
                    orderId = string.Empty;
                    onPayBackAction = null;
                    success = true;
                    MsgCenterT<int>.instance.Broadcast(134, null);
                }
                else if (resp.status == 1)
                {
                    orderId = string.Empty;
                    onPayBackAction = null;
                    success = true;
                }
                waiting = false;
            }, () =>
            {
                waiting = false;
            }, true, true, true, true);

            while (waiting)
                yield return null;

            if (success || tries >= 6)
                break;

            yield return new WaitForSeconds(2f);
            tries++;
        }

        SingletonBehaviour<Loading>.instance.HideLoading();
        isTakeOrder = false;
    }

    private partial class HengSaoCache
    {
        /// <summary>
        /// daguanId 1 selects changbanpo and any other value selects qixingguan. Only the first
        /// stage with a matching id is overwritten; an id that is not found is ignored, not added.
        /// </summary>
        public void UpdateXiaoGuanInfo(HengSaoXiaoGuanInfo xiaoGuan)
        {
            if (xiaoGuan.daguanId == 1)
            {
                foreach (HengSaoXiaoGuanInfo info in initPb.changbanpo.xiaoguans)
                {
                    if (info.id == xiaoGuan.id)
                    {
                        info.CopyFrom(xiaoGuan);
                        break;
                    }
                }
            }
            else
            {
                foreach (HengSaoXiaoGuanInfo info in initPb.qixingguan.xiaoguans)
                {
                    if (info.id == xiaoGuan.id)
                    {
                        info.CopyFrom(xiaoGuan);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Any id other than 1 returns the qixingguan info, so an unknown id never yields null
        /// here.
        /// </summary>
        public HengSaoDaGuanInfo FindDaGuanInfo(int daguanID)
        {
            if (daguanID == 1)
            {
                return initPb.changbanpo.info;
            }
            else
            {
                return initPb.qixingguan.info;
            }
        }

        /// <summary>
        /// Uses the same 1 / other split as FindDaGuanInfo; returns null when no stage in the
        /// chosen group has the id.
        /// </summary>
        public HengSaoXiaoGuanInfo FindXiaoGuanInfo(int daguanID, int xiaoguanID)
        {
            if (daguanID == 1)
            {
                foreach (HengSaoXiaoGuanInfo entry in initPb.changbanpo.xiaoguans)
                {
                    if (entry.id == xiaoguanID)
                    {
                        return entry;
                    }
                }
            }
            else
            {
                foreach (HengSaoXiaoGuanInfo entry in initPb.qixingguan.xiaoguans)
                {
                    if (entry.id == xiaoguanID)
                    {
                        return entry;
                    }
                }
            }
            return null;
        }
    }

    private class QunXiongCache
    {
        public QunXiongInitPB initPb;
        public QunXiongCache()
        {
            initPb = new QunXiongInitPB();
        }

        public void Clear()
        {
        }

        /// <summary>
        /// Merges into the existing initPb object instead of replacing the reference, so objects
        /// handed out by the Find methods belong to the updated message.
        /// </summary>
        public void UpdateAll(QunXiongInitPB pb)
        {
            initPb.CopyFrom(pb);
        }

        /// <summary>
        /// Updates are dropped when the matching entry is not in initPb; nothing is added.
        /// </summary>
        public void UpdateDaGuanInfo(QunXiongDaGuanInfo daGuan)
        {
            QunXiongDaGuanAll toChange = initPb.FindDaGuanAll(daGuan.id);
            if (toChange != null)
            {
                toChange.info.CopyFrom(daGuan);
            }
        }

        public void UpdateXiaoGuanInfo(QunXiongXiaoGuanInfo xiaoGuan)
        {
            QunXiongXiaoGuanInfo toChange = initPb.FindXiaoGuan(xiaoGuan.daguanId, xiaoGuan.id);
            if (toChange != null)
            {
                toChange.CopyFrom(xiaoGuan);
            }
        }

        public QunXiongDaGuanInfo FindDaGuanInfo(int daguanID)
        {
            QunXiongDaGuanAll entry = initPb.FindDaGuanAll(daguanID);
            if (entry != null)
                return entry.info;
            return null;
        }

        public QunXiongXiaoGuanInfo FindXiaoGuanInfo(int daguanID, int xiaoguanID)
        {
            return initPb.FindXiaoGuan(daguanID, xiaoguanID);
        }
    }

    private class MoWangCache
    {
        public MoWangResp resp;
        public List<RewardRecord> rewards;
        public MoWangCache()
        {
            resp = new MoWangResp();
            rewards = new List<RewardRecord>();
        }

        /// <summary>
        /// Only the reward list is emptied; the cached response stays.
        /// </summary>
        public void Clear()
        {
            rewards.Clear();
        }

        public void UpdateMoWangResp(MoWangResp val)
        {
            resp.CopyFrom(val);
        }

        /// <summary>
        /// Replaces the stored rewards with the given ones, in the same order; the parameter hides
        /// the field, hence the this. prefix.
        /// </summary>
        public void AddRewardRecords(List<RewardRecord> rewards)
        {
            this.rewards.Clear();
            for (int i = 0; i < rewards.Count; i++)
            {
                this.rewards.Add(rewards[i]);
            }
        }
    }

    private class FightSoulCache
    {
        public List<FightSoulItem> soulItems;
        public FightSoulCache()
        {
            soulItems = new List<FightSoulItem>();
        }

        public int size()
        {
            return soulItems.Count;
        }

        /// <summary>
        /// Sorts the cached list itself with the star, level and totalExp comparers, then returns a
        /// new array of the sorted items, so adding to or removing from the array does not change
        /// the cache.
        /// </summary>
        public FightSoulItem[] getFightSoulItems()
        {
            soulItems.Sort(
                Sort<FightSoulItem>.By(
                    (x, y) => x.star.CompareTo(y.star),
                    (x, y) => x.level.CompareTo(y.level),
                    (x, y) => x.totalExp.CompareTo(y.totalExp)
                )
            );
            return soulItems.ToArray();
        }

        public FightSoulItem findFightSoul(int id)
        {
            for (int i = 0; i < soulItems.Count; i++)
            {
                if (soulItems[i].id == id)
                {
                    return soulItems[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Searches from the end and removes only one item with the id; nothing happens if none
        /// matches.
        /// </summary>
        public void removeFightSoul(int id)
        {
            for (int i = soulItems.Count - 1; i >= 0; i--)
            {
                if (soulItems[i].id == id)
                {
                    soulItems.RemoveAt(i);
                    break;
                }
            }
        }

        public void clear()
        {
            soulItems.Clear();
        }

        /// <summary>
        /// Merges by id: a new id is appended as the passed object, a known id is copied into the
        /// cached item so existing references stay current. Null is ignored.
        /// </summary>
        public void UpdateFightSoul(FightSoulItem soulItem)
        {
            if (soulItem == null) return;
            FightSoulItem existItem = findFightSoul(soulItem.id);
            if (existItem == null)
            {
                soulItems.Add(soulItem);
            }
            else
            {
                existItem.CopyFrom(soulItem);
            }
        }

        /// <summary>
        /// An empty cache takes the list as is, with no id check, so duplicates in the input stay.
        /// Otherwise each item is merged by id, for example [1,2] merged with [2,3] gives [1,2,3].
        /// </summary>
        public void UpdateFightSouls(List<FightSoulItem> soulItems)
        {
            if (this.soulItems.Count == 0)
            {
                this.soulItems.AddRange(soulItems);
            }
            else
            {
                for (int i = 0; i < soulItems.Count; i++)
                {
                    UpdateFightSoul(soulItems[i]);
                }
            }
        }
    }

    private class HuBaoCache
    {
        public HuBaoResp resp;
        public List<HuSongItem> huSongItems;
        // 每次重新加载后加一
        public int updateIndex;
        public HuBaoCache()
        {
            resp = new HuBaoResp();
            huSongItems = new List<HuSongItem>();
        }

        public void Clear()
        {
            huSongItems.Clear();
        }

        /// <summary>
        /// resp is merged into the existing object, while huSongItems is replaced by the incoming
        /// list reference.
        /// </summary>
        public void UpdateInitHuBaoResp(InitHuBaoResp val)
        {
            UpdateHuBaoResp(val.resp);
            huSongItems = val.items;
        }

        public void UpdateHuBaoResp(HuBaoResp val)
        {
            resp.CopyFrom(val);
        }

        /// <summary>
        /// Items are keyed by pos, not id: a matching position is overwritten in place, otherwise
        /// the item is appended.
        /// </summary>
        public void UpdateHuBaoItem(HuBaoItem val)
        {
            HuBaoItem found = resp.items.Find(i => i.pos == val.pos);
            if (found != null)
            {
                found.CopyFrom(val);
            }
            else
            {
                resp.items.Add(val);
            }
        }
    }

    private class TongTianCache
    {
        public TongTianInfo info;
        public List<TongTianFloorItem> floorItems;

        public TongTianCache()
        {
            info = new TongTianInfo();
            floorItems = new List<TongTianFloorItem>();
        }

        public void UpdateTongTianInfo(TongTianInfo info)
        {
            this.info.CopyFrom(info);
        }

        public TongTianFloorItem findFloor(int floorId)
        {
            for(int i=0; i<floorItems.Count; i++)
            {
                if (floorItems[i].floorId == floorId)
                {
                    return floorItems[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the object that is now in the cache: the passed floor when it was added, or the
        /// existing floor after copying into it.
        /// </summary>
        public TongTianFloorItem UpdateFloorItem(TongTianFloorItem floor)
        {
            TongTianFloorItem existFloor = findFloor(floor.floorId);
            if (existFloor == null) {
                floorItems.Add(floor);
                return floor;
            }
            else
            {
                existFloor.CopyFrom(floor);
                return existFloor;
            }
        }

        /// <summary>
        /// Same rule as UpdateFightSouls: an empty cache takes the list as is, otherwise floors are
        /// merged by floorId.
        /// </summary>
        public void UpdateFloorItems(List<TongTianFloorItem> floors)
        {
            if (floorItems.Count == 0)
            {
                floorItems.AddRange(floors);
            }
            else
            {
                for (int i = 0; i < floors.Count; i++)
                {
                    UpdateFloorItem(floors[i]);
                }
            }
        }

        /// <summary>
        /// Clears the info's wuJiangs and drops all floors; the other fields of info stay.
        /// </summary>
        public void clear()
        {
            info.wuJiangs.Clear();
            floorItems.Clear();
        }

        /// <summary>
        /// Keeps the floors but revives every wuJiang on them and empties the info's wuJiangs.
        /// </summary>
        public void clearBattleInfo()
        {
            info.wuJiangs.Clear();
            for(int i=0; i<floorItems.Count; i++)
            {
                TongTianFloorItem floor = floorItems[i];
                for(int j=0; j<floor.wuJiangs.Count; j++)
                {
                    floor.wuJiangs[j].isDead = false;
                }
            }
        }
    }

    private class WangZheCache
    {
        public WangZhePB wangZheInfo;
        public WangZheCache()
        {
            wangZheInfo = new WangZhePB();
        }

        public void UpdateInfo(WangZhePB info)
        {
            wangZheInfo.CopyFrom(info);
        }

        /// <summary>
        /// Overwrites only the nested info, leaving the rest of wangZheInfo as it was.
        /// </summary>
        public void UpdateInfo(WangZheInfo info)
        {
            wangZheInfo.info.CopyFrom(info);
        }

        /// <summary>
        /// Sets just the rank field without copying any other info.
        /// </summary>
        public void UpdateRank(int rank)
        {
            wangZheInfo.info.rank = rank;
        }

        public void UpdateFormation(List<Formation> formations)
        {
            wangZheInfo.CopyFormation(formations);
        }
    }

    /// <summary>
    /// Envelope that pairs a response payload with task updates, a task-finished flag, an error
    /// code and the updated player info. With IsRequired set, protobuf-net writes each field even
    /// when it holds its default value.
    /// </summary>
    [ProtoContract]
    public class ObjPackage<T>
    {
        /// <summary>
        /// Field numbers 1 to 5 form the wire layout; renumbering breaks decoding of data written
        /// with the current numbers.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public T obj;
        [ProtoMember(2, IsRequired = true)]
        public List<TaskContent> taskContents;
        [ProtoMember(3, IsRequired = true)]
        public bool finishTask;
        // 0 = CommonErrors.Success
        [ProtoMember(4, IsRequired = true)]
        public int errorCode;
        [ProtoMember(5, IsRequired = true)]
        public PlayerInfo playerInfo;

        /// <summary>
        /// Read-only alias of obj.
        /// </summary>
        public T respObj { get { return obj; } }
    }
}
