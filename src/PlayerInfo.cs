/*
 * Protobuf record of the player's profile, level, currencies and power. Every field is marked
 * required, so protobuf-net always writes it.
 */
using ProtoBuf;

[ProtoContract]
public class PlayerInfo
{
    [ProtoMember(1, IsRequired = true)] public string playerId;
    [ProtoMember(2, IsRequired = true)] public string nickName;
    [ProtoMember(3, IsRequired = true)] public int VipLevel;
    [ProtoMember(4, IsRequired = true)] public int currentMoney;
    [ProtoMember(5, IsRequired = true)] public int nextVipNeedMoney;
    [ProtoMember(6, IsRequired = true)] public int Exp;
    [ProtoMember(7, IsRequired = true)] public int NextExp;
    [ProtoMember(8, IsRequired = true)] public int Level;
    [ProtoMember(9, IsRequired = true)] public int gold;
    /// <summary>
    /// The only 64-bit counter here; the other counters are int.
    /// </summary>
    [ProtoMember(10, IsRequired = true)] public long silver;
    [ProtoMember(11, IsRequired = true)] public int power;
    [ProtoMember(12, IsRequired = true)] public int Status;
    [ProtoMember(13, IsRequired = true)] public int maxPower;
    [ProtoMember(14, IsRequired = true)] public int popularity;
    [ProtoMember(15, IsRequired = true)] public int honor;
    [ProtoMember(16, IsRequired = true)] public int moneyWZ;
    [ProtoMember(17, IsRequired = true)] public string headTexture;

    /// <summary>
    /// Property wrapper over the power field, so reads and writes through either name touch the
    /// same value.
    /// </summary>
    public int Power { get { return power; } set { power = value; } }

    /// <summary>
    /// Copies all seventeen fields by plain assignment. Strings are immutable, so later changes to
    /// info's fields cannot alter the values copied here.
    /// </summary>
    public void CopyFrom(PlayerInfo info)
    {
        playerId = info.playerId;
        nickName = info.nickName;
        VipLevel = info.VipLevel;
        currentMoney = info.currentMoney;
        nextVipNeedMoney = info.nextVipNeedMoney;
        Exp = info.Exp;
        NextExp = info.NextExp;
        Level = info.Level;
        gold = info.gold;
        silver = info.silver;
        power = info.power;
        Status = info.Status;
        maxPower = info.maxPower;
        popularity = info.popularity;
        honor = info.honor;
        moneyWZ = info.moneyWZ;
        headTexture = info.headTexture;
    }
}
