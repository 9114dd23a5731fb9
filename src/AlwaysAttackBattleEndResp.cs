/*
 * Protobuf message for the end of one AlwaysAttack battle: win and game-over flags, silver, reward
 * items and per-WuJiang state, under field numbers 1 to 5.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class AlwaysAttackBattleEndResp
{
    [ProtoMember(1, IsRequired = true)]
    public bool isWin;

    [ProtoMember(2, IsRequired = true)]
    public int silver;

    [ProtoMember(3, IsRequired = true)]
    public bool isGameOver;

    [ProtoMember(4, IsRequired = true)]
    public List<BattleDropItem> rewardItems;

    [ProtoMember(5, IsRequired = true)]
    public List<AlwaysAttackWuJiang> wuJiangs;

    public AlwaysAttackBattleEndResp()
    {
        // Both lists start empty, so a new instance never exposes null collections.
        rewardItems = new List<BattleDropItem>();
        wuJiangs = new List<AlwaysAttackWuJiang>();
    }
}
