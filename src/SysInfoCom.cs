/*
 * Holds server-supplied system configuration as protobuf fields: unlock levels per feature, caps,
 * and tables keyed by VIP level. The helper members read the current player from the HttpWrapper
 * singleton on every access, so they give meaningful results only once that singleton's PlayerInfo
 * is set. BuyCount and VIPLevelInfo are rows of those tables, each looked up by its vip field.
 * FightRecoverDYN carries the single power value that GetFightRecoverDyn produces.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class SysInfo
{
    [ProtoMember(1, IsRequired = true)] public int maxVipLevel;                     //最大VIP等级
    [ProtoMember(2, IsRequired = true)] public int pveLevel;                        //副本系统开启等级
    [ProtoMember(3, IsRequired = true)] public int equipupLevel;                    //装备系统开启等级
    [ProtoMember(4, IsRequired = true)] public int weaponupLevel;                   //兵器系统开启等级
    [ProtoMember(5, IsRequired = true)] public int unlockLiezhuanLevel;             //列传系统开启等级
    [ProtoMember(6, IsRequired = true)] public int starupLevel;                     //升星系统开启等级
    [ProtoMember(7, IsRequired = true)] public int unlockPvpLadderLevel;            //竞技场开启等级
    [ProtoMember(8, IsRequired = true)] public int unlockLilianLevel;               //历练开启等级
    [ProtoMember(9, IsRequired = true)] public int skillupLevel;                    //技能升级开启等级
    [ProtoMember(10, IsRequired = true)] public int levelupLevel;                   //武将升级开启等级
    [ProtoMember(11, IsRequired = true)] public int cashcowLevel;                   //摇钱树功能开启等级
    [ProtoMember(12, IsRequired = true)] public int lookForLevel;                   //寻访系统开启等级
    [ProtoMember(13, IsRequired = true)] public int wujiangDetailLevel;             //武将详情指引
    [ProtoMember(14, IsRequired = true)] public int huodongLevel;                   //活动系统开启等级
    [ProtoMember(15, IsRequired = true)] public int zhaoxiangLevel;                 //招降系统开启等级
    [ProtoMember(16, IsRequired = true)] public int dailyTaskLevel;                 //日常任务开启等级
    [ProtoMember(17, IsRequired = true)] public int maxWuJiangLevel;                //武将最高等级
    [ProtoMember(18, IsRequired = true)] public int maxWuJiangStar;                 //武将最高星级
    [ProtoMember(19, IsRequired = true)] public int maxWeaponStar;                  //兵器最高阶级
    [ProtoMember(20, IsRequired = true)] public int maxEquipLevel;                  //装备最高等级
    [ProtoMember(21, IsRequired = true)] public int maxSkillLevel;                  //技能最高等级
    [ProtoMember(22, IsRequired = true)] public int otherLevel;                     //好友开启等级
    /// <summary>
    /// CurrentVIPBuyCount picks the first row here whose vip equals the player's VipLevel.
    /// </summary>
    [ProtoMember(23, IsRequired = true)] public List<BuyCount> buyCountList;        //VIP购买次数列表
    [ProtoMember(24, IsRequired = true)] public int unlockFightSoulLevel;           //开启魂魄系统开启等级
    [ProtoMember(25, IsRequired = true)] public int fightSoul0Level;                //开启第1个魂魄
    [ProtoMember(26, IsRequired = true)] public int fightSoul1Level;                //开启第2个魂魄
    [ProtoMember(27, IsRequired = true)] public int fightSoul2Level;                //开启第3个魂魄
    [ProtoMember(28, IsRequired = true)] public int fightSoul3Level;                //开启第4个魂魄
    [ProtoMember(29, IsRequired = true)] public int fightSoul4Level;                //开启第5个魂魄
    [ProtoMember(30, IsRequired = true)] public int fightSoulMaxLevel;              //魂魄最大等级	
    [ProtoMember(31, IsRequired = true)] public int maxFightSoulNum;                //魂魄最大数量
    [ProtoMember(32, IsRequired = true)] public int unLockQunXiongLevel;            //群雄系统开启等级
    [ProtoMember(33, IsRequired = true)] public int unlockMoWangLevel;              //魔王系统开启等级
    [ProtoMember(34, IsRequired = true)] public int unLockHuBaoLevel;               //虎豹骑系统开启等级
    [ProtoMember(35, IsRequired = true)] public int unlockTongTianLevel;            //通天塔系统开启等级
    [ProtoMember(36, IsRequired = true)] public int unlockWangZheLevel;             //王者战场开启等级
    [ProtoMember(37, IsRequired = true)] public List<DaGuanReward> daGuanRewards;   //大馆翻牌奖励
    [ProtoMember(38, IsRequired = true)] public List<VIPLevelInfo> vipLevelInfos;   //VIP等级信息
    [ProtoMember(39, IsRequired = true)] public int saodanglingPrice;               //扫荡，题诗价格
    [ProtoMember(40, IsRequired = true)] public int saodanglingMaxBuyCount;         //扫荡，提示每天最大购买次数
    [ProtoMember(41, IsRequired = true)] public int unlockJiangliLevel;             //将礼开启等级

   
    /// <summary>
    /// 完全与当前玩家相关，故放在此处
    /// </summary>
    public BuyCount CurrentVIPBuyCount { get { return buyCountList.Find(buyCount => buyCount.vip == SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.VipLevel); } }
    /// <summary>
    /// Like CurrentVIPBuyCount, this searches on every read. It returns null when no row's vip
    /// equals the player's VipLevel, because List.Find yields the default for a reference type.
    /// With duplicate vip values, the first row wins.
    /// </summary>
    public VIPLevelInfo CurrentVIPLevelInfo { get { return vipLevelInfos.Find(levelInfo => levelInfo.vip == SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.VipLevel); } }

    /// <summary>
    /// 当前玩家的体力上限
    /// </summary>
    public int MaxPower { get { return SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.maxPower; } }

    /// <summary>
    /// 恢复一点体力后的值 (不超过上限)
    /// </summary>
    public FightRecoverDYN GetFightRecoverDyn(int power)
    {
        // A new object is built on every call; neither SysInfo nor the player is changed.
        FightRecoverDYN recover = new FightRecoverDYN();
        // Adds one point and clamps to the cap: power 49 with MaxPower 50 gives 50, and power 50
        // stays 50. A power already above the cap comes back lowered to the cap.
        recover.power = Mathf.Min(power + 1, MaxPower);
        return recover;
    }

    /// <summary>
    /// 给玩家加体力; 返回下次恢复的间隔(毫秒), 已满时返回0
    /// </summary>
    public int AddPower(PlayerInfo player, int count)
    {
        // Caps the result at player.maxPower but sets no lower bound, so a negative count lowers
        // power. Example: power 45, maxPower 50 and count 10 give 50.
        player.power = Mathf.Min(player.power + count, player.maxPower);
        // Continuing the example, 50 is not below 50, so 0 is returned. With count 3, power
        // becomes 48 and the reconvertime interval is returned, truncated to int by the cast.
        return player.power < player.maxPower ? (int)HttpWrapper.reconvertime : 0;
    }



    /// <summary>
    /// Creates the three lists, so a fresh SysInfo has empty tables instead of null and the Find
    /// calls in the Current properties have a list to search.
    /// </summary>
    public SysInfo()
    {
        buyCountList = new List<BuyCount>();
        daGuanRewards = new List<DaGuanReward>();
        vipLevelInfos = new List<VIPLevelInfo>();
    }
}

[ProtoContract]
public class BuyCount
{
    /// <summary>
    /// Key that CurrentVIPBuyCount matches against PlayerInfo.VipLevel.
    /// </summary>
    [ProtoMember(1, IsRequired = true)] public int vip;             //vip等级
    [ProtoMember(2, IsRequired = true)] public int silverCount;     //白银兑换金币可购买次数
    [ProtoMember(3, IsRequired = true)] public int pvpCount;        //竞技场可购买次数
    [ProtoMember(4, IsRequired = true)] public int pveCount;        //副本可购买次数
    [ProtoMember(5, IsRequired = true)] public int pveGuanQiaCount;//副本关卡提示次数
    [ProtoMember(6, IsRequired = true)] public int liezhuanGuanQiaCount;//列传关卡挑战次数
    [ProtoMember(7, IsRequired = true)] public int alwaysAttackCount;//VIP一键攻城次数
    [ProtoMember(8, IsRequired = true)] public int freeFillSignCount;//VIP免费补题诗的次数
}

[ProtoContract]
public class VIPLevelInfo
{
    /// <summary>
    /// Key that CurrentVIPLevelInfo matches against PlayerInfo.VipLevel.
    /// </summary>
    [ProtoMember(1, IsRequired = true)] public int vip;                //VIP等级
    [ProtoMember(2, IsRequired = true)] public int payMoney;        //总充值(RMB)
    [ProtoMember(3, IsRequired = true)] public int pvpCount;        //每日PVP购买次数
    [ProtoMember(4, IsRequired = true)] public int alwaysAttackCount;  //每日自动攻城次数
    [ProtoMember(5, IsRequired = true)] public int tongTianCount;      //每日识破次数
}

/// <summary>
/// 体力恢复结果
/// </summary>
public class FightRecoverDYN
{
    /// <summary>
    /// Player power after one recovery step, already clamped to the cap.
    /// </summary>
    public int power;
}
