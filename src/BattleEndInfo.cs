/*
 * Per-enemy and per-player damage records for a finished battle are protobuf contracts.
 * BattleEndInfo bundles those lists with a win flag, a url, the current enemy flock id and an
 * untyped payload, and it carries no contract attributes itself.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract]
public class EnemyInfoOnBattleEnd {
    [ProtoMember(1, IsRequired = true)]
    public string name;
    [ProtoMember(2, IsRequired = true)]
    public int bloodLoss;
    [ProtoMember(3, IsRequired = true)]
    public int flockId;
    [ProtoMember(4, IsRequired = true)]
    public int rowId;
    [ProtoMember(5, IsRequired = true)]
    public int colId;
}

[ProtoContract]
public class PlayerInfoOnBattleEnd {
    [ProtoMember(1, IsRequired = true)]
    public string name;
    [ProtoMember(2, IsRequired = true)]
    public int bloodLoss;
}

public class BattleEndInfo {
    public string url;
    public bool isWin;
    public object info;
    public List<EnemyInfoOnBattleEnd> enemyInfo;
    public int nowEnemyFlockId;
    public List<PlayerInfoOnBattleEnd> playerInfo;
}
