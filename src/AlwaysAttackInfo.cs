/*
 * Protobuf messages for AlwaysAttack progress and per-DaGuan rewards. AlwaysAttackInfo carries the
 * current DaGuan, status, pass flag, counts and four slot names, and copies them field by field.
 * From status and the count left for the current VIP level, it works out whether fighting, SaoDang
 * and restarting are allowed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class AlwaysAttackDaGuanItem
{
    [ProtoMember(1, IsRequired = true)]
    public int id;

    [ProtoMember(2, IsRequired = true)]
    public int silver;

    [ProtoMember(3, IsRequired = true)]
    public List<BattleDropItem> rewards;

    public AlwaysAttackDaGuanItem()
    {
        rewards = new List<BattleDropItem>();
    }

    /// <summary>
    /// The parameter shadows the id field and indexes rewards, so it must not be negative. Names
    /// starting with "wep[" are replaced by one fixed item name, and an index past the end gives an
    /// empty string.
    /// </summary>
    public string GetDropItem(int id)
    {
        if (id < this.rewards.Count)
        {
            if (rewards[id].name.StartsWith("wep["))
            {
                return "item_tongyongcailiao1";
            }
            return rewards[id].name;
        }
        else
        {
            return string.Empty;
        }
    }
}


[ProtoContract]
public class AlwaysAttackInfo
{
    [ProtoMember(1, IsRequired = true)]
    public int currentDaGuan;

    [ProtoMember(2, IsRequired = true)]
    public int status;

    [ProtoMember(3, IsRequired = true)]
    public bool passed;

    [ProtoMember(4, IsRequired = true)]
    public int todayCount;

    [ProtoMember(5, IsRequired = true)]
    public int totalCount;

    [ProtoMember(6, IsRequired = true)]
    public int minWuJiangLevel;

    [ProtoMember(7, IsRequired = true)]
    public string wuJiang0;

    [ProtoMember(8, IsRequired = true)]
    public string wuJiang1;

    [ProtoMember(9, IsRequired = true)]
    public string wuJiang2;

    [ProtoMember(10, IsRequired = true)]
    public string wuJiang3;

    public void CopyFrom(AlwaysAttackInfo sou)
    {
        this.currentDaGuan = sou.currentDaGuan;
        this.status = sou.status;
        this.passed = sou.passed;
        this.todayCount = sou.todayCount;
        this.totalCount = sou.totalCount;
        this.minWuJiangLevel = sou.minWuJiangLevel;
        this.wuJiang0 = sou.wuJiang0;
        this.wuJiang1 = sou.wuJiang1;
        this.wuJiang2 = sou.wuJiang2;
        this.wuJiang3 = sou.wuJiang3;
    }

    /// <summary>
    /// The VIP level's allowance minus todayCount: allowance 5 and todayCount 3 leave 2. The value
    /// goes negative once todayCount exceeds the allowance.
    /// </summary>
    private int LeaveCount
    {
        get { return SingletonBehaviour<HttpWrapper>.instance.SysInfo.CurrentVIPLevelInfo.alwaysAttackCount - this.todayCount; }
    }

    public bool CanFight
    {
        // Status 1 allows a fight even with 0 left, for example allowance 5 and todayCount 5;
        // status 0 needs at least one left.
        get { return (LeaveCount >= 0 && this.status == 1) || (LeaveCount > 0 && this.status == 0); }
    }

    public bool CanSaoDang
    {
        get { return LeaveCount > 0 && this.status == 0 && this.passed; }
    }

    public bool CanRestart
    {
        get { return LeaveCount > 0 && this.status != 0; }
    }
}
