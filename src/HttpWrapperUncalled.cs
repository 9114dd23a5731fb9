/*
 * Supplies helpers, nested types and small service classes that HttpWrapper's members reference.
 * Lookups read wuJCache: the store refresh item by type, the formation positions, the first and
 * total fight power of the formation. The remaining members return fixed or passed-through values:
 * a plain sum of three bonuses, empty requests and power stats, two blank camp stats, the same
 * WuJiang instance and a one-count soul package item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// HttpWrapper.6/.7 中没有调用者的方法所用到的成员 (闯关开始/结束, 公告更新, 伙伴魂魄, 充值查询).
// 项目里没有好友列表和战斗统计, 这里只保存它们的值, 没有东西会填充.
public partial class HttpWrapper : SingletonBehaviour<HttpWrapper>
{
	// 公告更新 (UpdateNotice)
	public event Action<SysNotice> onNoticeUpdate;

	FriendCache friendCache = new FriendCache();
	BattleModifier battleModifier = new BattleModifier();

	// 按类型找商店刷新项
	StoreRefreshItem GetStoreOrder(string typeId)
	{
		// Find returns the first match in list order, or the type's default when none matches.
		return wuJCache.storeRefreshItems.Find(p => p.typeId == typeId);
	}

	// 收据只有 IAP 充值才有
	string GetReceiptData()
	{
		return string.Empty;
	}

	// 上阵的位置
	void FillCorpsInfo(List<FormationPos> corpsInfo)
	{
		// AddRange appends, so entries already in the caller's list stay in front of the formation
		// positions.
		corpsInfo.AddRange(wuJCache.formation.wuJiangs);
	}

	// 三项加成之和
	int CalcAllPowerResult(OperationStat stat, int attack, int defense, int hp)
	{
		// For attack 100, defense 50 and hp 300 this returns 450; stat is not read.
		return attack + defense + hp;
	}

	class FriendCache
	{
		public List<WuJiangBase> wuJiangs = new List<WuJiangBase>();

		// 战力不超过我方的第一个好友武将
		public WuJiangBase findOneWuJiang(WuJiangBase hero, int teamPower)
		{
			// Returns the first match in list order, not the strongest one, and null when none has
			// fight at or below teamPower; hero is not read.
			return wuJiangs.Find(w => w.fight <= teamPower);
		}
	}

	class BattleModifier
	{
		public int allAttackPowerPercent;
		public int allDefensePowerPercent;
		public int allHpPowerPercent;
	}

	public struct TeamStat
	{
		public int teamPower;
	}

	partial class WuJiangCache
	{
		public int camp;

		public WuJiangBase GetWuJiang(string name)
		{
			return FindWuJiangInfo(name);
		}

		// 阵上第一个武将
		public WuJiangBase heroWuJiang
		{
			get
			{
				// Empty slots are skipped, so the result is the first filled position's WuJiang,
				// or null if none is filled or the lookup finds nothing.
				FormationPos pos = formation.wuJiangs.Find(p => !string.IsNullOrEmpty(p.wuJiang));
				return pos == null ? null : FindWuJiangInfo(pos.wuJiang);
			}
		}

		// 阵上武将战力之和
		public TeamStat playerInfo
		{
			get
			{
				// With fight values 1200 and 800 and one empty slot, teamPower is 2000; names the
				// lookup does not find add nothing.
				TeamStat stat = new TeamStat();
				foreach (FormationPos pos in formation.wuJiangs)
				{
					WuJiangBase w = string.IsNullOrEmpty(pos.wuJiang) ? null : FindWuJiangInfo(pos.wuJiang);
					if (w != null)
						stat.teamPower += w.fight;
				}
				return stat;
			}
		}

		public AlwaysAttackBattleEndReq CreateBattleEndReq(OperationStat[] stats)
		{
			// The stats are not read and the request comes back with its default fields.
			return new AlwaysAttackBattleEndReq();
		}
	}
}

/// <summary>
/// 加成状态 (百分比和固定值)
/// </summary>
public class PowerStat
{
	public int attackPercent;
	public int defensePercent;
	public int hpPercent;
	public int attackPower;
	public int defensePower;
	public int hpPower;
}

public static class StatusChecker
{
	public static PowerStat GetPower(GameObject go)
	{
		// Every field of the returned stat is zero whatever object is passed.
		return new PowerStat();
	}
}

public static class FightManager
{
	// 按阵营的战斗统计
	public static OperationStat[] campStats = new OperationStat[] { new OperationStat(), new OperationStat() };
}

/// <summary>
/// 主界面加载完成后交给调用者
/// </summary>
public class LoadingManager
{
	public static readonly LoadingManager Instance = new LoadingManager();

	/// <summary>
	/// Runs the callback at once, on the caller's stack.
	/// </summary>
	public void MainInit(Action<MainPBResponse> onFinished, MainPBResponse data)
	{
		if (onFinished != null)
			onFinished(data);
	}
}

/// <summary>
/// 伙伴 (武将) 转为详情或背包中的魂魄
/// </summary>
public class TransAllHuoBanConfigManager
{
	static readonly TransAllHuoBanConfigManager instance = new TransAllHuoBanConfigManager();

	public static TransAllHuoBanConfigManager Instance()
	{
		return instance;
	}

	public WuJiang TransHuoBanToDetail(WuJiang wuJiang)
	{
		// Returns the same instance, not a copy, so changes the caller makes show up in the
		// original.
		return wuJiang;
	}

	public WuJiang TransChiHuoBanToDetail(WuJiang wuJiang)
	{
		return wuJiang;
	}

	public PackagePlayerItem TransHuoBanToPackage(WuJiang wuJiang)
	{
		PackagePlayerItem item = new PackagePlayerItem();
		// A WuJiang named abc becomes item soul_abc with count 1.
		item.itemId = "soul_" + wuJiang.name;
		item.count = 1;
		return item;
	}

	public PackagePlayerItem TransChiHuoBanToPackage(WuJiang wuJiang)
	{
		return TransHuoBanToPackage(wuJiang);
	}
}
