/*
 * Protobuf contracts for a player level-up: the new level with its power, yuanbao and yinbi
 * rewards and unlocked features, plus an extended form that carries it together with the updated
 * player, hero and package lists.
 */
using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// 升级解锁的功能
/// </summary>
[ProtoContract]
public class LevelUpUnlock
{
	[ProtoMember(1, IsRequired = true)]
	public string unlockId;
}

/// <summary>
/// 玩家升级信息
/// </summary>
[ProtoContract]
public class PlayerLevelUpInfo
{
	[ProtoMember(1, IsRequired = true)]
	public int level;
	[ProtoMember(2, IsRequired = true)]
	public int powerReward;
	[ProtoMember(3, IsRequired = true)]
	public int yuanbaoReward;
	[ProtoMember(4, IsRequired = true)]
	public int yinbiReward;
	[ProtoMember(5, IsRequired = true)]
	public List<LevelUpUnlock> unlocks;

	public PlayerLevelUpInfo()
	{
		// Lists are created empty in the constructor, so a message with no entries leaves an empty
		// list rather than null.
		unlocks = new List<LevelUpUnlock>();
	}
}

[ProtoContract]
public class PlayerLevelupInfoExt
{
	[ProtoMember(1, IsRequired = true)]
	public PlayerInfo playerInfo;
	[ProtoMember(2, IsRequired = true)]
	public List<WuJiangBase> infos;
	[ProtoMember(3, IsRequired = true)]
	public List<PackageItemInfo> packageItems;
	[ProtoMember(4, IsRequired = true)]
	public PlayerLevelUpInfo levelupInfo;

	public PlayerLevelupInfoExt()
	{
		infos = new List<WuJiangBase>();
		packageItems = new List<PackageItemInfo>();
	}
}
