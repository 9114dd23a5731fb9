/*
 * A level travels as one protobuf message holding the map, player and enemy warrior lists, the
 * player flock, the enemy flocks, a random seed and a mode. FirstBattleInfo wraps one LevelInfo
 * together with a list of candidate player warriors.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class LevelInfo
{
    /// <summary>
    /// Every reference member starts non-null, so a newly constructed level can be filled or read
    /// without null checks.
    /// </summary>
    public LevelInfo()
    {
        map = new MapInfo();
        playerWarrior = new List<WarriorData>();
        enemyWarrior = new List<WarriorData>();
        playerFlockData = new FlockData();
        enemyFlockData = new List<FlockData>();
    }

    [ProtoMember(1, IsRequired = true)]
    public MapInfo map;
    [ProtoMember(2, IsRequired = true)]
    public List<WarriorData> playerWarrior;
    [ProtoMember(3, IsRequired = true)]
    public List<WarriorData> enemyWarrior;
    [ProtoMember(4, IsRequired = true)]
    public FlockData playerFlockData;
    [ProtoMember(5, IsRequired = true)]
    public List<FlockData> enemyFlockData;
    [ProtoMember(6, IsRequired = true)]
    public int randomSeed;
    [ProtoMember(7, IsRequired = true)]
    public int mode;

}

[ProtoContract]
public class FirstBattleInfo {

    public FirstBattleInfo() {
        firstLevelInfo = new LevelInfo();
        playerCandi = new List<WarriorData>();
    }

    /// <summary>
    /// Keeps the given LevelInfo by reference rather than copying it; only the candidate list is
    /// created fresh.
    /// </summary>
    public FirstBattleInfo(LevelInfo info) {
        firstLevelInfo = info;
        playerCandi = new List<WarriorData>();
    }

    [ProtoMember(1, IsRequired = true)]
    public LevelInfo firstLevelInfo;
    [ProtoMember(2, IsRequired = true)]
    public List<WarriorData> playerCandi;
}
