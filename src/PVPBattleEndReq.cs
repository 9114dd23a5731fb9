/*
 * Protobuf request and response shapes for ending a PVP battle, buying extra challenge counts and
 * resetting the fight cooldown. Each response carries a refreshed PVPInfo, and the purchase and
 * reset responses also carry PlayerInfo.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class PVPBattleEndReq
{
    [ProtoMember(1, IsRequired = true)]
    public string opponentId;
    [ProtoMember(2, IsRequired = true)]
    public bool isWin;

    public PVPBattleEndReq() { }

    /// <summary>
    /// Converts the numeric id to its decimal string, because opponentId is sent as a string; for
    /// example 42 becomes "42". isWin stays false until it is set.
    /// </summary>
    public PVPBattleEndReq(int opponentId)
    {
        this.opponentId = opponentId.ToString();
    }
}

[ProtoContract]
public class PVPBattleEndResp
{
    [ProtoMember(1, IsRequired = true)]
    public BattleEndRespExt battleEnd;
    [ProtoMember(2, IsRequired = true)]
    public PVPInfo pvpInfo;
}

[ProtoContract]
public class BuyPvpCountReq
{
    [ProtoMember(1, IsRequired = true)]
    public int val;
}

[ProtoContract]
public class BuyPvpCountResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool success;
    [ProtoMember(2, IsRequired = true)]
    public PVPInfo info;
    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
}

[ProtoContract]
public class PVPResetCDResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool success;
    [ProtoMember(2, IsRequired = true)]
    public PVPInfo info;
    [ProtoMember(3, IsRequired = true)]
    public PlayerInfo playerInfo;
}
