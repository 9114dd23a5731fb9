/*
 * Protobuf state message holding a timesup flag, start, end and check-out timestamps, lock flag,
 * own rank, remaining and total counts, a formation, buff type and value, attack and life limits
 * with their money values, and display time strings. CopyFrom overwrites an existing instance
 * field by field instead of replacing it, so code holding a reference to this object sees the new
 * values. The battle-end screen reads timesup and leaveCount from the cached instance before
 * allowing another fight.
 */
using ProtoBuf;

[ProtoContract]
public class MoWangResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool timesup;

    [ProtoMember(2, IsRequired = true)]
    public long startTime;

    [ProtoMember(3, IsRequired = true)]
    public long endTime;

    [ProtoMember(4, IsRequired = true)]
    public long checkOutTime;

    [ProtoMember(5, IsRequired = true)]
    public bool islocked;

    [ProtoMember(6, IsRequired = true)]
    public int myRank;

    [ProtoMember(7, IsRequired = true)]
    public int leaveCount;

    [ProtoMember(8, IsRequired = true)]
    public int totalCount;

    [ProtoMember(9, IsRequired = true)]
    public Formation formation;

    [ProtoMember(10, IsRequired = true)]
    public int buffType;

    [ProtoMember(11, IsRequired = true)]
    public double buffValue;

    [ProtoMember(12, IsRequired = true)]
    public int attackLowerLimit;

    [ProtoMember(13, IsRequired = true)]
    public int attackHigherLimit;

    [ProtoMember(14, IsRequired = true)]
    public int attackMoney;

    [ProtoMember(15, IsRequired = true)]
    public int lifeLowerLimit;

    [ProtoMember(16, IsRequired = true)]
    public int lifeHigherLimit;

    [ProtoMember(17, IsRequired = true)]
    public int lifeMoney;

    [ProtoMember(18, IsRequired = true)]
    public string startTimeStr;

    [ProtoMember(19, IsRequired = true)]
    public string endTimeStr;
    
    public MoWangResp()
    {
        // Created up front because CopyFrom copies into this object rather than assigning it, and
        // would fail on null.
        formation = new Formation();
    }

    /// <summary>
    /// Copies all 19 serialized fields from sou; sou must be non-null or the first read throws
    /// NullReferenceException.
    /// </summary>
    public void CopyFrom(MoWangResp sou)
    {
        timesup = sou.timesup;
        startTime = sou.startTime;
        endTime = sou.endTime;
        checkOutTime = sou.checkOutTime;
        myRank = sou.myRank;
        islocked = sou.islocked;
        leaveCount = sou.leaveCount;
        totalCount = sou.totalCount;
        // Not a reference assignment: this instance keeps its own Formation object and copies
        // sou's values into it.
        formation.CopyFrom(sou.formation);
        buffType = sou.buffType;
        buffValue = sou.buffValue;
        attackLowerLimit = sou.attackLowerLimit;
        attackHigherLimit = sou.attackHigherLimit;
        attackMoney = sou.attackMoney;
        lifeLowerLimit = sou.lifeLowerLimit;
        lifeHigherLimit = sou.lifeHigherLimit;
        lifeMoney = sou.lifeMoney;
        startTimeStr = sou.startTimeStr;
        endTimeStr = sou.endTimeStr;
    }
}
