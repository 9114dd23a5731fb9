/*
 * Defines the protobuf-net message shapes used when a battle ends: a request with the stage ids,
 * the outcome and a player count; a reply with player and per-WuJiang gains, drops, retry limits
 * and stars; and an extended reply that wraps that reply with player, formation and item data. The
 * battle end screen reads the reply to show gains and stars, and it checks needPower and
 * leaveCount before allowing a retry.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class PVEBattleEndReq
{
	/// <summary>
	/// Tag numbers define the wire format, so changing one breaks decoding with the other side.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public int daguanID;
	[ProtoMember(2, IsRequired = true)]
	public int xiaoguanID;
	[ProtoMember(3, IsRequired = true)]
	public bool isWin;
	[ProtoMember(4, IsRequired = true)]
	public int activePlayerCount;
}

[ProtoContract]
public class BattleEndWuJiang
{
	/// <summary>
	/// 武将名称
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public string name;
	/// <summary>
	/// 旧等级
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	public int oldLevel;
	/// <summary>
	/// 新等级
	/// </summary>
	[ProtoMember(3, IsRequired = true)]
	public int newLevel;
	/// <summary>
	/// 增加经验
	/// </summary>
	[ProtoMember(4, IsRequired = true)]
	public int expAdd;
	/// <summary>
	/// 旧经验百分比
	/// </summary>
	[ProtoMember(5, IsRequired = true)]
	public float oldExpRate;
	/// <summary>
	/// 新经验百分比
	/// </summary>
	[ProtoMember(6, IsRequired = true)]
	public float newExpRate;
	/// <summary>
	/// 星级颜色
	/// </summary>
	[ProtoMember(7, IsRequired = true)]
	public int star;
}

[ProtoContract]
public class BattleEndResp
{
	/// <summary>
	/// Starting with empty lists means a reply with no WuJiang or drop entries still gives empty,
	/// non-null lists for the screen to iterate.
	/// </summary>
	public BattleEndResp()
	{
		wuJiangs = new List<BattleEndWuJiang>();
		items = new List<BattleDropItem>();
	}

	[ProtoMember(1, IsRequired = true)]
	public int playerExpAdd;
	[ProtoMember(2, IsRequired = true)]
	public int moneyAdd;
	[ProtoMember(3, IsRequired = true)]
	public int playerOldLevel;
	[ProtoMember(4, IsRequired = true)]
	public int playerNewLevel;
	[ProtoMember(5, IsRequired = true)]
	public float oldPlayerExpRate;
	[ProtoMember(6, IsRequired = true)]
	public float newPlayerExpRate;
	[ProtoMember(7, IsRequired = true)]
	public bool isWin;
	[ProtoMember(8, IsRequired = true)]
	public List<BattleEndWuJiang> wuJiangs;
	[ProtoMember(9, IsRequired = true)]
	public List<BattleDropItem> items;
	[ProtoMember(10, IsRequired = true)]
	public int count;
	/// <summary>
	/// needPower and leaveCount are used by the battle end screen to allow or refuse a retry: power
	/// is compared against needPower, and leaveCount is compared against zero.
	/// </summary>
	[ProtoMember(11, IsRequired = true)]
	public int needPower;
	[ProtoMember(12, IsRequired = true)]
	public int leaveCount;
	/// <summary>
	/// On a win, the battle end screen reveals this many of its three star objects one after
	/// another.
	/// </summary>
	[ProtoMember(13, IsRequired = true)]
	public int star;
}

[ProtoContract]
public class BattleEndRespExt
{
	/// <summary>
	/// As in BattleEndResp, the list fields start empty, so absent optional members leave empty
	/// lists instead of null.
	/// </summary>
	public BattleEndRespExt()
	{
		wuJiangDetails = new List<WuJiang>();
		packageItems = new List<PackageItemInfo>();
		infos = new List<WuJiangBase>();
	}

	[ProtoMember(1, IsRequired = true)]
	public BattleEndResp resp;
	[ProtoMember(2, IsRequired = true)]
	public PlayerInfo playerInfo;
	[ProtoMember(3, IsRequired = true)]
	public Formation formation;
	[ProtoMember(4, IsRequired = false)]
	public List<WuJiang> wuJiangDetails;
	// 当前打的武将只包含name, level, exp
	[ProtoMember(5, IsRequired = false)]
	public List<WuJiangBase> infos;
	// 掉落
	[ProtoMember(6, IsRequired = false)]
	public List<PackageItemInfo> packageItems;
}
