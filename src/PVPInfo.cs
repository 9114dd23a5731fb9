/*
 * Protobuf shapes for asking for a player's PVP state and for the state itself: rank, challenge
 * counts, purchase price, formation and fight cooldown. CopyFrom refreshes an existing PVPInfo in
 * place from a newly received one.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class PVPReq
{
    [ProtoMember(1, IsRequired = true)]
    public string playerId;
}

[ProtoContract]
public class PVPInfo
{
    /// <summary>
    /// 玩家排名
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public int rank;

    /// <summary>
    /// 剩余挑战次数
    /// </summary>
    [ProtoMember(2, IsRequired = true)]
    public int leaveCount;

    /// <summary>
    /// 总挑战次数
    /// </summary>
    [ProtoMember(3, IsRequired = true)]
    public int totalCount;

    /// <summary>
    /// 用户购买挑战次数
    /// </summary>
    [ProtoMember(4, IsRequired = true)]
    public int buyCount;

    /// <summary>
    /// 购买额外挑战次数的价格
    /// </summary>
    [ProtoMember(5, IsRequired = true)]
    public int buyMoney;

    /// <summary>
    /// 是否可以购买
    /// </summary>
    [ProtoMember(6, IsRequired = true)]
    public bool canBuy;

    /// <summary>
    /// 阵容信息
    /// </summary>
    [ProtoMember(7, IsRequired = true)]
    public Formation formation;

    /// <summary>
    /// 可再次切磋的时间点
    /// </summary>
    [ProtoMember(8, IsRequired = true)]
    public long nextFightTime;

    /// <summary>
    /// 重置切磋cd的价格
    /// </summary>
    [ProtoMember(9, IsRequired = true)]
    public int resetCDMoney;

    /// <summary>
    /// Creates the formation up front, because CopyFrom copies into it instead of replacing the
    /// reference.
    /// </summary>
    public PVPInfo()
    {
        formation = new Formation();
    }

    /// <summary>
    /// Copies field by field, so anyone holding this instance sees the new values. The formation
    /// object itself is kept and only its contents are copied, so sou and sou.formation must not be
    /// null.
    /// </summary>
    public void CopyFrom(PVPInfo sou)
    {
        rank = sou.rank;
        leaveCount = sou.leaveCount;
        totalCount = sou.totalCount;
        buyCount = sou.buyCount;
        buyMoney = sou.buyMoney;
        canBuy = sou.canBuy;
        formation.CopyFrom(sou.formation);
        nextFightTime = sou.nextFightTime;
        resetCDMoney = sou.resetCDMoney;
    }
}
