/*
 * Keeps client-side copies of server data for the HttpWrapper singleton: stages and sub-stages,
 * the wuJiang roster and its details, bag items, stores, payment offers, mail, sign-in, PVP, the
 * always-attack mode, tasks and HengSao, plus the comparers and filters used to sort and pick from
 * them. Most caches follow one rule: a record whose key is already cached is updated in place
 * through CopyFrom and the cached instance is returned, so any object handed out earlier sees the
 * new values; an unknown record is added by reference and becomes cache-owned. Bulk updates on an
 * empty cache append the whole response without matching keys, and merge record by record
 * otherwise.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public partial class HttpWrapper : SingletonBehaviour<HttpWrapper>
{
    /// <summary>
    /// True for a wuJiang that is not yet recruited but already holds at least one soul.
    /// </summary>
    static bool IsUnrecruitedWithSoul(WuJiangBase wuJiang)
    {
        return !wuJiang.isWuJiang && wuJiang.soulCount > 0;
    }
    /// <summary>
    /// A QunXiongDaGuan stage is enterable only while it is unlocked and has at least one remaining
    /// attempt; a leaveCount of 0 rules it out.
    /// </summary>
    static bool IsQunXiongDaGuanAvailable(QunXiongDaGuanAll daguan)
    {
        return !daguan.info.islocked && daguan.info.leaveCount > 0;
    }
    static bool CanRecruit(WuJiangBase wuJiang)
    {
        // Recruitable means not yet recruited and soulCount at least soulRescruit, e.g. 30 souls
        // against a cost of 30 passes, while 29 does not.
        return !wuJiang.isWuJiang && !(wuJiang.soulCount < wuJiang.soulRescruit);
    }
    bool IsGrowthFundLevelClaimable(GrowthFundLevelItem item)
    {
        // A growth-fund tier is claimable when its status is 1 and the player's level has reached
        // the tier level; a level-20 tier is claimable at level 20 or above.
        return item.status == 1 && !(playerInfo.Level < item.level);
    }
    /// <summary>
    /// Callback for a finished guide step; on any error nothing in the cache changes, otherwise the
    /// returned bag items and wuJiangs are merged and player info is copied only when the response
    /// carries it.
    /// </summary>
    void OnGuideStepFinish(string error, GuideStepFinishResp resp)
    {
        if (error == null)
        {
            wuJCache.UpdatePackageItems(resp.packageItems);
            wuJCache.UpdateWuJiangs(resp.wuJiangs);
            if (resp.playerInfo != null)
                playerInfo.CopyFrom(resp.playerInfo);
        }
    }
    static bool HasSoul(WuJiangBase wujiang)
    {
        return wujiang.soulCount > 0;
    }
    /// <summary>
    /// Orders living wuJiangs before dead ones, then higher star first, then higher level first.
    /// With stars 5 and 3, cmp = -(5 - 3) = -2, so the 5-star sorts ahead.
    /// </summary>
    static int CompareAlwaysAttackWuJiang(AlwaysAttackWuJiangEx x, AlwaysAttackWuJiangEx y)
    {
        if (x.isDead && !y.isDead)
            return 1;
        if (!x.isDead && y.isDead)
            return -1;
        int cmp = -(x.wuJiang.star - y.wuJiang.star);
        if (cmp == 0)
            cmp = -(x.wuJiang.level - y.wuJiang.level);
        return cmp;
    }
    /// <summary>
    /// Status 2 hides a mail outright. condType 0 always shows, 1 shows once the player level
    /// reaches condValue, 2 shows once the VIP level reaches it, and any other condType hides the
    /// mail.
    /// </summary>
    bool IsMailVisible(PlayerMailDetail mail)
    {
        if (mail.status == 2)
            return false;
        if (mail.condType == 0)
            return true;
        if (mail.condType == 1 && !(playerInfo.Level < mail.condValue))
            return true;
        return mail.condType == 2 && !(playerInfo.VipLevel < mail.condValue);
    }
    /// <summary>
    /// Same ordering as CompareAlwaysAttackWuJiang: living first, then star descending, then level
    /// descending.
    /// </summary>
    static int CompareTongTianWuJiang(TongTianWuJiangEx x, TongTianWuJiangEx y)
    {
        if (x.isDead && !y.isDead)
            return 1;
        if (!x.isDead && y.isDead)
            return -1;
        int cmp = -(x.wuJiang.star - y.wuJiang.star);
        if (cmp == 0)
            cmp = -(x.wuJiang.level - y.wuJiang.level);
        return cmp;
    }

    /// <summary>
    /// Holds the stage list and the detail records loaded so far; daGuans is indexed by id - 1,
    /// while daGuanDetails holds only the details already fetched and is searched by id.
    /// </summary>
    private class PVECache
    {
        public int currentDaGuanIndex;
        public int currentXiaoGuanIndex;
        /// <summary>
        /// Position i must hold the stage whose id is i + 1, because UpdateDaGuanIndex looks
        /// entries up by id - 1.
        /// </summary>
        public List<DaGuanIndex> daGuans;
        public List<DaGuanDetail> daGuanDetails;
        public PVECache()
        {
            daGuans = new List<DaGuanIndex>();
            daGuanDetails = new List<DaGuanDetail>();
        }
        public void Clear()
        {
            currentDaGuanIndex = 0;
            currentXiaoGuanIndex = 0;
            daGuans.Clear();
            daGuanDetails.Clear();
        }
        /// <summary>
        /// Linear search by id; returns null when the detail has not been loaded yet.
        /// </summary>
        DaGuanDetail FindDaGuanDetail(int daGuanID)
        {
            for (int i = 0; i < daGuanDetails.Count; ++i)
            {
                if (daGuanDetails[i].info.id == daGuanID)
                    return daGuanDetails[i];
            }
            return null;
        }
        void UpdateDaGuanIndex(DaGuanInfo info)
        {
            // Ids map to positions, so id 3 reads daGuans[2]; an id outside 1..Count throws
            // ArgumentOutOfRangeException from the list indexer.
            DaGuanIndex daGuanIndex = daGuans[info.id - 1];
            daGuanIndex.locked = info.locked;
            daGuanIndex.pass = info.pass;
        }
        /// <summary>
        /// The lock and pass flags in the index are always updated, but the full info is only
        /// copied when the detail is already cached; otherwise null is returned and no detail is
        /// created.
        /// </summary>
        public DaGuanInfo UpdateDaGuanDetailInfo(DaGuanInfo info)
        {
            UpdateDaGuanIndex(info);
            DaGuanDetail daGuan = FindDaGuanDetail(info.id);
            if (daGuan != null)
            {
                daGuan.info.CopyFrom(info);
                return daGuan.info;
            }
            return null;
        }
        /// <summary>
        /// Unlike UpdateDaGuanDetailInfo, an unknown detail is added, so the returned object is
        /// either the cached detail refreshed in place or the argument itself.
        /// </summary>
        public DaGuanDetail UpdateDaGuanDetail(DaGuanDetail detail)
        {
            UpdateDaGuanIndex(detail.info);
            DaGuanDetail daGuan = FindDaGuanDetail(detail.info.id);
            if (daGuan != null)
            {
                daGuan.CopyFrom(detail);
                return daGuan;
            }
            daGuanDetails.Add(detail);
            return detail;
        }
        public void UpdateDaGuanDetails(List<DaGuanDetail> details)
        {
            // On an empty cache the details are appended as given, without any index update or
            // duplicate check; afterwards each one goes through UpdateDaGuanDetail.
            if (daGuanDetails.Count == 0)
            {
                for (int i = 0; i < details.Count; ++i)
                    daGuanDetails.Add(details[i]);
                return;
            }

            for (int i = 0; i < details.Count; ++i)
                UpdateDaGuanDetail(details[i]);
        }
        /// <summary>
        /// Returns null if the parent stage detail is not cached; xiaoGuan ids are 1-based
        /// positions in the parent's xiaoGuans list, so id 1 is element 0.
        /// </summary>
        public XiaoGuan UpdateXiaoGuan(XiaoGuan xiaoGuan)
        {
            DaGuanDetail daGuan = FindDaGuanDetail(xiaoGuan.daguanID);
            if (daGuan != null)
            {
                daGuan.xiaoGuans[xiaoGuan.id - 1].CopyFrom(xiaoGuan);
                return daGuan.xiaoGuans[xiaoGuan.id - 1];
            }
            return null;
        }
        /// <summary>
        /// Each read builds a new array from the list, so changing the array does not change the
        /// cache, though its elements are the cached objects.
        /// </summary>
        public DaGuanIndex[] DaGuans { get { return daGuans.ToArray(); } }
        public DaGuanDetail GetDaGuanDetail(int daGuanID)
        {
            return FindDaGuanDetail(daGuanID);
        }
        /// <summary>
        /// Same 1-based lookup as UpdateXiaoGuan, without modifying anything.
        /// </summary>
        public XiaoGuan GetXiaoGuan(int daGuanID, int xiaoGuanID)
        {
            DaGuanDetail daGuan = FindDaGuanDetail(daGuanID);
            if (daGuan != null)
                return daGuan.xiaoGuans[xiaoGuanID - 1];
            return null;
        }
    }

    partial class WuJiangCache
    {
        /// <summary>
        /// Summary records of every known wuJiang, searched linearly by name; wuJiangDetails keeps
        /// the fuller records keyed by the same name.
        /// </summary>
        public List<WuJiangBase> wuJiangs;
        public Dictionary<string, LieZhuanItem> liezhuanItems;
        public Dictionary<string, WuJiang> wuJiangDetails;
        public Formation formation;
        public List<YaoShuiItem> yaoshuis;
        public List<PackageItemInfo> packageItems;
        public List<StoreResp> storeResps;
        /// <summary>
        /// Not created by the constructor and not reset by Clear; it only changes when
        /// UpdateStoreRefreshItems assigns a list.
        /// </summary>
        public List<StoreRefreshItem> storeRefreshItems;
        public WuJiangCache()
        {
            wuJiangs = new List<WuJiangBase>();
            liezhuanItems = new Dictionary<string, LieZhuanItem>();
            wuJiangDetails = new Dictionary<string, WuJiang>();
            formation = new Formation();
            yaoshuis = new List<YaoShuiItem>();
            packageItems = new List<PackageItemInfo>();
            storeResps = new List<StoreResp>();
        }
        public void Clear()
        {
            wuJiangs.Clear();
            liezhuanItems.Clear();
            wuJiangDetails.Clear();
            // The formation object is kept and only its wuJiang list emptied, so references to it
            // stay valid.
            formation.wuJiangs.Clear();
            yaoshuis.Clear();
            packageItems.Clear();
            storeResps.Clear();
        }
        public void Sort(bool battledFirst)
        {
            // With battledFirst, wuJiangs in the formation come first; then recruited before
            // unrecruited, higher star first, and equal stars by higher fight. Stars 4 and 2 give
            // cmp = 2, which returns -1 and puts the 4-star ahead.
            wuJiangs.Sort(delegate(WuJiangBase wuJ1, WuJiangBase wuJ2)
            {
                if (battledFirst)
                {
                    int rank1 = formation.IsBattled(wuJ1.name) ? 1 : 0;
                    int rank2 = formation.IsBattled(wuJ2.name) ? 1 : 0;
                    if (rank1 != rank2)
                        return -(rank1 - rank2);
                }
                if (wuJ1.isWuJiang && !wuJ2.isWuJiang)
                    return -1;
                if (!wuJ1.isWuJiang && wuJ2.isWuJiang)
                    return 1;
                int cmp = wuJ1.star - wuJ2.star;
                if (cmp == 0)
                    return -(wuJ1.fight - wuJ2.fight);
                return cmp > 0 ? -1 : 1;
            });
        }
        public List<WuJiangBase> FindWuJiangs(Func<WuJiangBase, bool> cond)
        {
            // A null condition returns every wuJiang; the result is always a new list holding the
            // cached instances.
            return wuJiangs.FindAll(delegate(WuJiangBase wuJ) { return cond == null || cond(wuJ); });
        }
        public WuJiangBase FindWuJiangInfo(string name)
        {
            for (int i = 0; i < wuJiangs.Count; ++i)
            {
                if (wuJiangs[i].name.Equals(name))
                    return wuJiangs[i];
            }
            return null;
        }
        /// <summary>
        /// Merges by name: an existing entry is refreshed from info and returned, otherwise info
        /// itself is stored and returned.
        /// </summary>
        WuJiangBase DoUpdateWuJiangInfo(WuJiangBase info)
        {
            var old = FindWuJiangInfo(info.name);
            if (old != null)
            {
                old.CopyFrom(info);
            }
            else
            {
                wuJiangs.Add(info);
                old = info;
            }
            return old;
        }
        public WuJiangBase UpdateWuJiangInfo(WuJiangBase info)
        {
            // A null argument is ignored and yields null, so callers can pass optional response
            // fields directly.
            if (info == null)
                return null;
            var old = DoUpdateWuJiangInfo(info);
            return old;
        }
        public List<WuJiangBase> UpdateWuJiangs(List<WuJiangBase> infos)
        {
            // Empty roster: all incoming entries are appended without name matching, so duplicates
            // in infos would both be kept; otherwise each is merged by name.
            if (wuJiangs.Count == 0)
            {
                for (int i = 0; i < infos.Count; ++i)
                    wuJiangs.Add(infos[i]);
            }
            else
            {
                for (int i = 0; i < infos.Count; ++i)
                    DoUpdateWuJiangInfo(infos[i]);
            }
            return wuJiangs;
        }
        /// <summary>
        /// Keeps both views in step: the summary list entry is refreshed or created from the
        /// detail, then the detail dictionary is merged by name. A newly created list entry is a
        /// separate WuJiangBase, not the detail object stored in the dictionary.
        /// </summary>
        WuJiang doUpdateWuJiangDetail(WuJiang detail)
        {
            var wujiang = FindWuJiangInfo(detail.name);
            if (wujiang != null)
            {
                wujiang.CopyFrom(detail);
            }
            else
            {
                wujiang = new WuJiangBase();
                wujiang.CopyFrom(detail);
                wuJiangs.Add(wujiang);
            }

            if (wuJiangDetails.ContainsKey(detail.name))
            {
                var old = wuJiangDetails[detail.name];
                old.CopyFrom(detail);
                return old;
            }
            wuJiangDetails.Add(detail.name, detail);
            return detail;
        }
        public WuJiang UpdateWuJiangDetail(WuJiang detail)
        {
            var newDetail = doUpdateWuJiangDetail(detail);
            return newDetail;
        }
        public void UpdateWuJiangDetails(List<WuJiang> details)
        {
            for (int i = 0; i < details.Count; ++i)
                doUpdateWuJiangDetail(details[i]);
        }
        /// <summary>
        /// Returns null for a name whose detail has not been cached.
        /// </summary>
        public WuJiang FindWuJiangDetail(string name)
        {
            if (wuJiangDetails.ContainsKey(name))
                return wuJiangDetails[name];
            return null;
        }
        /// <summary>
        /// LieZhuan items are keyed by their wuJiang name; an existing item is refreshed in place,
        /// a new one is stored by reference.
        /// </summary>
        public LieZhuanItem UpdateLieZhuanItem(LieZhuanItem item)
        {
            if (liezhuanItems.ContainsKey(item.wuJiang))
            {
                var old = liezhuanItems[item.wuJiang];
                old.CopyFrom(item);
                return old;
            }
            liezhuanItems.Add(item.wuJiang, item);
            return item;
        }
        public void UpdateLieZhuanItems(List<LieZhuanItem> items)
        {
            for (int i = 0; i < items.Count; ++i)
                UpdateLieZhuanItem(items[i]);
        }
        public LieZhuanItem FindLieZhuanItem(string name)
        {
            if (liezhuanItems.ContainsKey(name))
                return liezhuanItems[name];
            return null;
        }
        /// <summary>
        /// Null when the LieZhuan item for that name is missing; otherwise the search inside the
        /// item is left to FindXiaoGuan.
        /// </summary>
        public LieZhuanXiaoGuan FindLieZhuanXiaoGuan(string name, int xiaoGuanId)
        {
            var item = FindLieZhuanItem(name);
            if (item != null)
                return item.FindXiaoGuan(xiaoGuanId);
            return null;
        }
        /// <summary>
        /// Only refreshes sub-stages that already exist; an unknown one is not added and null is
        /// returned.
        /// </summary>
        public LieZhuanXiaoGuan UpdateLieZhuanXiaoGuan(LieZhuanXiaoGuan xiaoGuan)
        {
            var old = FindLieZhuanXiaoGuan(xiaoGuan.wuJiang, xiaoGuan.xiaoguanId);
            if (old != null)
            {
                old.CopyFrom(xiaoGuan);
                return old;
            }
            return null;
        }
        // formation
        public Formation UpdateFormation(Formation battleFormation)
        {
            // The cached formation instance is kept, so code holding it, including the battle
            // checks in Sort, reads the new line-up.
            formation.CopyFrom(battleFormation);
            return formation;
        }
        YaoShuiItem FindYaoShui(int id)
        {
            for (int i = 0; i < yaoshuis.Count; ++i)
            {
                if (yaoshuis[i].id == id)
                    return yaoshuis[i];
            }
            return null;
        }
        /// <summary>
        /// Potions are matched by numeric id; a new one is appended by reference.
        /// </summary>
        public YaoShuiItem UpdateYaoShui(YaoShuiItem yaoShui)
        {
            var old = FindYaoShui(yaoShui.id);
            if (old != null)
            {
                old.CopyFrom(yaoShui);
                return old;
            }
            yaoshuis.Add(yaoShui);
            return yaoShui;
        }
        public List<YaoShuiItem> UpdateYaoShuis(List<YaoShuiItem> vals)
        {
            // Same empty-versus-merge split as UpdateWuJiangs.
            if (yaoshuis.Count == 0)
            {
                for (int i = 0; i < vals.Count; ++i)
                    yaoshuis.Add(vals[i]);
            }
            else
            {
                for (int i = 0; i < vals.Count; ++i)
                    UpdateYaoShui(vals[i]);
            }
            return yaoshuis;
        }
        public PackageItemInfo FindPackageItem(string itemName)
        {
            for (int i = 0; i < packageItems.Count; ++i)
            {
                if (packageItems[i].itemId.Equals(itemName))
                    return packageItems[i];
            }
            return null;
        }
        /// <summary>
        /// A count of zero or less removes the matching item, e.g. an item used up to count 0
        /// leaves the bag, and returns null; a positive count refreshes the existing item or adds
        /// the new one.
        /// </summary>
        public PackageItemInfo UpdatePackageItem(PackageItemInfo item)
        {
            if (item == null)
                return null;
            if (item.count <= 0)
            {
                var old = FindPackageItem(item.itemId);
                if (old != null)
                {
                    packageItems.Remove(old);
                }
                return null;
            }
            else
            {
                var old = FindPackageItem(item.itemId);
                if (old != null)
                {
                    old.CopyFrom(item);
                    return old;
                }
                packageItems.Add(item);
                return item;
            }
        }
        public List<PackageItemInfo> UpdatePackageItems(List<PackageItemInfo> infos)
        {
            // On the empty path items are appended as received, so entries with count 0 are not
            // filtered out there; only the merge path applies the removal rule.
            if (packageItems.Count == 0)
            {
                for (int i = 0; i < infos.Count; ++i)
                    packageItems.Add(infos[i]);
            }
            else
            {
                for (int i = 0; i < infos.Count; ++i)
                    UpdatePackageItem(infos[i]);
            }
            return packageItems;
        }
        /// <summary>
        /// A store of the item's typeId must already be cached through UpdateStoreResp; otherwise
        /// resp is null and reading resp.items throws NullReferenceException. Items are then
        /// matched by id within that store.
        /// </summary>
        public StoreItem UpdateStoreItem(StoreItem item)
        {
            var resp = storeResps.Find(delegate(StoreResp r) { return r.typeId == item.typeId; });
            var old = resp.items.Find(delegate(StoreItem i) { return i.id == item.id; });
            if (old == null)
            {
                resp.items.Add(item);
                return item;
            }
            old.CopyFrom(item);
            return old;
        }
        /// <summary>
        /// Stores are keyed by typeId: a known store is refreshed in place, an unknown one is
        /// added.
        /// </summary>
        public void UpdateStoreResp(StoreResp val)
        {
            var resp = storeResps.Find(delegate(StoreResp r) { return r.typeId == val.typeId; });
            if (resp != null)
                resp.CopyFrom(val);
            else
                storeResps.Add(val);
        }
        public void UpdateStoreRefreshItems(List<StoreRefreshItem> items)
        {
            // Replaces the list reference outright; no merging is done, and the caller's list
            // becomes the cached one.
            storeRefreshItems = items;
        }
    }
    /// <summary>
    /// Each single-response field stays null until its first update stores the incoming object;
    /// later updates copy into that same instance, so its reference stays stable.
    /// </summary>
    class PayCache
    {
        public List<GiftItem> gifts;
        public PayGiftResp payGiftResp;
        public BuyResp buySilver;
        public BuyResp buyPower;
        public MonthCardResp monthCard;
        public FirstPayGiftResp firstPayGift;
        public VIPGiftResp vipGiftResp;
        public VIPLevelGiftResp vipLevelGiftResp;
        public List<GrowthFundResp> growthFundResps;
        public PayCache()
        {
            gifts = new List<GiftItem>();
            growthFundResps = new List<GrowthFundResp>();
        }
        public void Clear()
        {
            gifts.Clear();
            payGiftResp = null;
            buySilver = null;
            buyPower = null;
            monthCard = null;
            firstPayGift = null;
            vipGiftResp = null;
            growthFundResps.Clear();
        }

        GiftItem FindGiftItem(int id)
        {
            for (int i = 0; i < gifts.Count; ++i)
            {
                if (gifts[i].id == id)
                    return gifts[i];
            }
            return null;
        }
        /// <summary>
        /// Gifts are merged by numeric id; an unknown gift is added by reference.
        /// </summary>
        public GiftItem UpdateGift(GiftItem item)
        {
            var old = FindGiftItem(item.id);
            if (old != null)
            {
                old.CopyFrom(item);
                return old;
            }
            gifts.Add(item);
            return item;
        }
        public List<GiftItem> UpdateGifts(List<GiftItem> items)
        {
            if (gifts.Count == 0)
            {
                for (int i = 0; i < items.Count; ++i)
                    gifts.Add(items[i]);
            }
            else
            {
                for (int i = 0; i < items.Count; ++i)
                    UpdateGift(items[i]);
            }
            return gifts;
        }
        /// <summary>
        /// Requires payGiftResp to have been set through UpdatePayGiftResp; while it is null this
        /// throws NullReferenceException.
        /// </summary>
        PayGift FindPayGift(int id)
        {
            for (int i = 0; i < payGiftResp.payGifts.Count; ++i)
            {
                if (payGiftResp.payGifts[i].id == id)
                    return payGiftResp.payGifts[i];
            }
            return null;
        }
        /// <summary>
        /// Matches by id inside the cached PayGiftResp and appends unknown entries to its payGifts
        /// list.
        /// </summary>
        public PayGift UpdatePayGift(PayGift item)
        {
            var old = FindPayGift(item.id);
            if (old != null)
            {
                old.CopyFrom(item);
                return old;
            }
            payGiftResp.payGifts.Add(item);
            return item;
        }
        public PayGiftResp UpdatePayGiftResp(PayGiftResp val)
        {
            if (payGiftResp == null)
                payGiftResp = val;
            else
                payGiftResp.CopyFrom(val);
            return payGiftResp;
        }
        public BuyResp GetBuySilver() { return buySilver; }
        public BuyResp GetBuyPower() { return buyPower; }
        /// <summary>
        /// Silver and power purchase states are cached separately but follow the same
        /// first-store-then-copy rule.
        /// </summary>
        public BuyResp UpdateBuySilver(BuyResp val)
        {
            if (buySilver == null)
                buySilver = val;
            else
                buySilver.CopyFrom(val);
            return buySilver;
        }
        public BuyResp UpdateBuyPower(BuyResp val)
        {
            if (buyPower == null)
                buyPower = val;
            else
                buyPower.CopyFrom(val);
            return buyPower;
        }
        public MonthCardResp GetMonthCard() { return monthCard; }
        public MonthCardResp UpdateMonthCard(MonthCardResp val)
        {
            if (monthCard == null)
                monthCard = val;
            else
                monthCard.CopyFrom(val);
            return monthCard;
        }
        public FirstPayGiftResp GetFirstPayGift()
        {
            return firstPayGift;
        }
        public FirstPayGiftResp UpdateFirstPayGift(FirstPayGiftResp val)
        {
            if (firstPayGift == null)
                firstPayGift = val;
            else
                firstPayGift.CopyFrom(val);
            return firstPayGift;
        }
        public VIPGiftResp GetVIPGiftResp()
        {
            return vipGiftResp;
        }
        public VIPGiftResp UpdateVIPGiftResp(VIPGiftResp val)
        {
            if (vipGiftResp == null)
                vipGiftResp = val;
            else
                vipGiftResp.CopyFrom(val);
            return vipGiftResp;
        }
        public VIPLevelGiftResp UpdateVIPLevelGiftResp(VIPLevelGiftResp val)
        {
            if (vipLevelGiftResp == null)
                vipLevelGiftResp = val;
            else
                vipLevelGiftResp.CopyFrom(val);
            return vipLevelGiftResp;
        }
        /// <summary>
        /// A null item is ignored. vipLevelGiftResp must already be cached, and items are matched
        /// by vipLevel, so one entry per VIP level is kept.
        /// </summary>
        public void UpdateVIPLevelGiftItem(VIPLevelGiftItem val)
        {
            if (val == null)
                return;
            var item = vipLevelGiftResp.items.Find(delegate (VIPLevelGiftItem i)
            {
                return i.vipLevel == val.vipLevel;
            });
            if (item != null)
                item.CopyFrom(val);
            else
                vipLevelGiftResp.items.Add(val);
        }
        /// <summary>
        /// Returns the first fund whose string id equals the given id, or null.
        /// </summary>
        public GrowthFundResp FindGrowthFundResp(string id)
        {
            return growthFundResps.Find(delegate (GrowthFundResp resp)
            {
                return resp.id.Equals(id);
            });
        }
        public void UpdateGrowthFund(GrowthFundResp val)
        {
            var op = FindGrowthFundResp(val.id);
            if (op == null)
                growthFundResps.Add(val);
            else
                op.CopyFrom(val);
        }
        /// <summary>
        /// On an empty cache the caller's list itself becomes the cache, so later UpdateGrowthFund
        /// calls add to that same list object; otherwise funds are merged one by one.
        /// </summary>
        public void UpdateGrowthFunds(List<GrowthFundResp> resps)
        {
            if (growthFundResps.Count == 0)
            {
                growthFundResps = resps;
            }
            else
            {
                for (int i = 0; i < resps.Count; ++i)
                    UpdateGrowthFund(resps[i]);
            }
        }
    }
    class MailCache
    {
        public PlayerMailInfo mailInfo;
        public MailCache()
        {
            mailInfo = new PlayerMailInfo();
        }
        /// <summary>
        /// Keeps the PlayerMailInfo instance and only empties its mail list.
        /// </summary>
        public void Clear()
        {
            mailInfo.mails.Clear();
        }
        /// <summary>
        /// A null filter returns every mail; the array is new on each call.
        /// </summary>
        public PlayerMailDetail[] FindMails(Func<PlayerMailDetail, bool> isMailInclude)
        {
            var mails = new List<PlayerMailDetail>();
            for (int i = 0; i < mailInfo.mails.Count; ++i)
                if (isMailInclude == null || isMailInclude(mailInfo.mails[i]))
                    mails.Add(mailInfo.mails[i]);

            return mails.ToArray();
        }
        /// <summary>
        /// A mail is identified by the pair of isPersonal and id, so a personal and a non-personal
        /// mail may share an id without colliding.
        /// </summary>
        PlayerMailDetail FindMail(bool isPersonal, long id)
        {
            for (int i = 0; i < mailInfo.mails.Count; ++i)
                if (mailInfo.mails[i].isPersonal == isPersonal)
                    if (mailInfo.mails[i].id == id)
                        return mailInfo.mails[i];
            return null;
        }
        public PlayerMailDetail UpdateMail(PlayerMailDetail mail)
        {
            var old = FindMail(mail.isPersonal, mail.id);
            if (old == null)
            {
                mailInfo.mails.Add(mail);
                return mail;
            }
            old.CopyFrom(mail);
            return old;
        }
        public void UpdateMails(List<PlayerMailDetail> mails)
        {
            for (int i = 0; i < mails.Count; ++i)
                UpdateMail(mails[i]);
        }
    }
    class SignCache
    {
        public SignInitResp signInitResp;
        public SignCache()
        {
            signInitResp = new SignInitResp();
        }
        public void Clear()
        {
            signInitResp.signRewards.Clear();
        }
        /// <summary>
        /// Takes the running total from the sign response and sets the status on the reward for
        /// that day; a day with no reward entry changes only the total.
        /// </summary>
        public void UpdateSignInitResp(int day, SignResp signResp)
        {
            signInitResp.signTotal = signResp.signTotal;
            UpdateSignReward(day, signResp.signStatus);
        }
        void UpdateSignReward(int day, int signStatus)
        {
            // Every reward whose day matches is updated, not just the first.
            foreach (var reward in signInitResp.signRewards)
            {
                if (day == reward.day)
                {
                    reward.signStatus = signStatus;
                }
            }
        }
        /// <summary>
        /// A null response only empties the reward list and leaves signTotal and the other fields
        /// as they were.
        /// </summary>
        public SignInitResp UpdateSignInitResp(SignInitResp resp)
        {
            if (resp == null)
                signInitResp.signRewards.Clear();
            else
                signInitResp.CopyFrom(resp);
            return signInitResp;
        }
    }
    class PVPCache
    {
        public PVPInfo pvpInfo;
        public List<RewardRecord> rewards;
        public PVPCache()
        {
            pvpInfo = new PVPInfo();
            rewards = new List<RewardRecord>();
        }
        public void Clear()
        {
            rewards.Clear();
        }
        public PVPInfo UpdatePvpInfo(PVPInfo info)
        {
            pvpInfo.CopyFrom(info);
            return pvpInfo;
        }
        /// <summary>
        /// A null formation is ignored; the first non-null one is stored by reference, later ones
        /// copied into it.
        /// </summary>
        public void UpdateFormation(Formation formation)
        {
            if (formation == null)
                return;
            if (pvpInfo.formation == null)
                pvpInfo.formation = formation;
            else
                pvpInfo.formation.CopyFrom(formation);
        }
        /// <summary>
        /// Replaces all stored reward records with the new list; the parameter shadows the field,
        /// hence the explicit this.
        /// </summary>
        public void AddRewardRecords(List<RewardRecord> rewards)
        {
            this.rewards.Clear();
            for (var i = 0; i < rewards.Count; ++i)
                this.rewards.Add(rewards[i]);
        }
    }
    private class AlwaysAttackCache
    {
        public AlwaysAttackInfo alwaysAttackInfo;
        public List<AlwaysAttackDaGuanItem> daGuans;
        /// <summary>
        /// Keyed by wuJiang name, holding the per-wuJiang state of the always-attack mode.
        /// </summary>
        public Dictionary<string, AlwaysAttackWuJiang> bloodWuJiangs;
        public AlwaysAttackCache()
        {
            alwaysAttackInfo = new AlwaysAttackInfo();
            daGuans = new List<AlwaysAttackDaGuanItem>();
            bloodWuJiangs = new Dictionary<string, AlwaysAttackWuJiang>();
        }
        public void Clear()
        {
            daGuans.Clear();
            bloodWuJiangs.Clear();
        }
        /// <summary>
        /// Resets the wuJiang state and the four slot names to empty strings while leaving the rest
        /// of alwaysAttackInfo and the daGuans list as they are.
        /// </summary>
        public void ClearWuJiangs()
        {
            bloodWuJiangs.Clear();
            alwaysAttackInfo.wuJiang0 = string.Empty;
            alwaysAttackInfo.wuJiang1 = string.Empty;
            alwaysAttackInfo.wuJiang2 = string.Empty;
            alwaysAttackInfo.wuJiang3 = string.Empty;
        }
        public AlwaysAttackInfo UpdateAlwaysAttackInfo(AlwaysAttackInfo info)
        {
            alwaysAttackInfo.CopyFrom(info);
            return alwaysAttackInfo;
        }
        /// <summary>
        /// Replaces the whole stage list rather than merging.
        /// </summary>
        public void AddDaGuans(List<AlwaysAttackDaGuanItem> daGuans)
        {
            this.daGuans.Clear();
            for (var i = 0; i < daGuans.Count; ++i)
                this.daGuans.Add(daGuans[i]);
        }
        /// <summary>
        /// Merges by name: a known wuJiang is refreshed in place, an unknown one is stored by
        /// reference.
        /// </summary>
        public AlwaysAttackWuJiang UpdateAlwaysAttackWuJiang(AlwaysAttackWuJiang wuJiang)
        {
            if (bloodWuJiangs.ContainsKey(wuJiang.name))
            {
                var old = bloodWuJiangs[wuJiang.name];
                old.CopyFrom(wuJiang);
                return old;
            }
            bloodWuJiangs.Add(wuJiang.name, wuJiang);
            return wuJiang;
        }
        public void UpdateAlwaysAttackWuJiangs(List<AlwaysAttackWuJiang> wuJiangs)
        {
            for (var i = 0; i < wuJiangs.Count; ++i)
                UpdateAlwaysAttackWuJiang(wuJiangs[i]);
        }
    }
    /// <summary>
    /// Remain is curTime - totalTime, so 0 means finished and negative means unfinished. Finished
    /// before unfinished, then taskType 1 first, then equal remains by taskId. Otherwise yRemain -
    /// xRemain puts the task closer to done first: remains -2 and -5 give -5 - (-2) = -3, so x
    /// sorts ahead.
    /// </summary>
    static int TaskContentCmp(TaskContent x, TaskContent y)
    {
        var xRemainTime = x.curTime - x.totalTime;
        var yRemainTime = y.curTime - y.totalTime;
        if (xRemainTime == 0 && yRemainTime < 0)
            return -1;
        if (xRemainTime < 0 && yRemainTime == 0)
            return 1;
        if (x.taskType == 1 && y.taskType != 1)
            return -1;
        if (x.taskType != 1 && y.taskType == 1)
            return 1;
        if (yRemainTime == xRemainTime)
            return x.taskId.CompareTo(y.taskId);
        return yRemainTime - xRemainTime;
    }
    class TaskCache
    {
        public List<TaskContent> taskContents;
        public TaskCache() { taskContents = new List<TaskContent>(); }
        public void Clear()
        {
            taskContents.Clear();
        }
        /// <summary>
        /// Logs the incoming content through Unity's Debug.Log, then merges by taskId, appending
        /// when no task matches.
        /// </summary>
        public TaskContent UpdateTaskContent(TaskContent content)
        {
            Debug.Log(content);
            for (var i = 0; i < taskContents.Count; ++i)
            {
                if (taskContents[i].taskId.Equals(content.taskId))
                {
                    taskContents[i].CopyFrom(content);
                    return taskContents[i];
                }
            }
            taskContents.Add(content);
            return content;
        }
        /// <summary>
        /// Replaces the whole task list with the given contents.
        /// </summary>
        public void AddTaskContents(List<TaskContent> contents)
        {
            taskContents.Clear();
            for (var i = 0; i < contents.Count; ++i)
                taskContents.Add(contents[i]);
        }
    }
    private partial class HengSaoCache
    {
        public HengSaoInitPB initPb;
        public HengSaoCache()
        {
            initPb = new HengSaoInitPB();
        }
        public void Clear()
        {

        }
        public void UpdateAll(HengSaoInitPB pb)
        {
            initPb.CopyFrom(pb);
        }
        /// <summary>
        /// Id 1 updates the changbanpo stage; every other id goes to qixingguan.
        /// </summary>
        public void UpdateDaGuanInfo(HengSaoDaGuanInfo daGuan)
        {
            if (daGuan.id == 1)
                initPb.changbanpo.info.CopyFrom(daGuan);
            else
                initPb.qixingguan.info.CopyFrom(daGuan);
        }
    }
    /// <summary>
    /// Remain is souls held minus souls needed. Two wuJiangs that can both be recruited compare as
    /// equal; otherwise the larger remain sorts first, e.g. remains 2 and -3 give -3 - 2 = -5,
    /// putting x ahead.
    /// </summary>
    static int WuJiangCmp(WuJiangBase x, WuJiangBase y)
    {
        int xRemain = x.soulCount - x.soulRescruit;
        int yRemain = y.soulCount - y.soulRescruit;
        if (xRemain >= 0 && yRemain >= 0)
            return 0;
        return yRemain - xRemain;
    }
}
