/*
 * Protobuf contracts for requests and a few responses. Most carry a single id or index, several
 * have no fields at all, and the larger ones carry formations, mail ids or the result of an
 * AlwaysAttack battle. Every list field is created empty in its constructor.
 */
using System.Collections.Generic;
using ProtoBuf;

// 只带参数的请求 (HttpWrapper.6 / HttpWrapper.7)

[ProtoContract]
public class MainInitData
{
}

[ProtoContract]
public class WuJiangInitReq
{
}

[ProtoContract]
public class WuJiangInfoReq
{
	[ProtoMember(1, IsRequired = true)]
	public int index;

	/// <summary>
	/// The parameterless constructor is kept beside the convenience one because the serializer
	/// builds instances through it when reading.
	/// </summary>
	public WuJiangInfoReq() { }

	public WuJiangInfoReq(int index)
	{
		this.index = index;
	}
}

[ProtoContract]
public class WuJiangFormationReq
{
}

[ProtoContract]
public class WuJiangBreakupReq
{
	[ProtoMember(1, IsRequired = true)]
	public string name;
	[ProtoMember(2, IsRequired = true)]
	public int star;

	public WuJiangBreakupReq() { }

	/// <summary>
	/// The argument goes into star; name is left for the caller to set.
	/// </summary>
	public WuJiangBreakupReq(int index)
	{
		this.star = index;
	}
}

[ProtoContract]
public class PveInitReq
{
}

[ProtoContract]
public class PveBattleReq
{
}

[ProtoContract]
public class PveBattleInfoReq
{
	[ProtoMember(1, IsRequired = true)]
	public int id;

	public PveBattleInfoReq() { }

	public PveBattleInfoReq(int id)
	{
		this.id = id;
	}
}

[ProtoContract]
public class PveInitXiaoGuanReq
{
	[ProtoMember(1, IsRequired = true)]
	public int id;

	public PveInitXiaoGuanReq() { }

	public PveInitXiaoGuanReq(int id)
	{
		this.id = id;
	}
}

[ProtoContract]
public class DaGuanInfoReq
{
	[ProtoMember(1, IsRequired = true)]
	public int id;

	public DaGuanInfoReq() { }

	public DaGuanInfoReq(int id)
	{
		this.id = id;
	}
}

[ProtoContract]
public class LieZhuanInitReq
{
}

[ProtoContract]
public class LieZhuanInfoReq
{
	[ProtoMember(1, IsRequired = true)]
	public int id;

	public LieZhuanInfoReq() { }

	public LieZhuanInfoReq(int id)
	{
		this.id = id;
	}
}

[ProtoContract]
public class BuyPVPCountReq
{
	[ProtoMember(1, IsRequired = true)]
	public int id;

	public BuyPVPCountReq() { }

	public BuyPVPCountReq(int id)
	{
		this.id = id;
	}
}

[ProtoContract]
public class PVPResetReq
{
	/// <summary>
	/// targetIndex picks the opponent slot to reset.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public int targetIndex;

	public PVPResetReq() { }

	public PVPResetReq(int targetIndex)
	{
		this.targetIndex = targetIndex;
	}
}

[ProtoContract]
public class ChatGroupReq
{
	[ProtoMember(1, IsRequired = true)]
	public string chatType;
	/// <summary>
	/// chatType names the channel as a string; selectIndex is the chosen entry within it.
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	public int selectIndex;

	public ChatGroupReq() { }

	public ChatGroupReq(string chatType, int selectIndex)
	{
		this.chatType = chatType;
		this.selectIndex = selectIndex;
	}
}

[ProtoContract]
public class DailyQiandaoReq
{
}

[ProtoContract]
public class ClickMailAttachmentReq
{
	/// <summary>
	/// The whole mail info object is sent, not just its id.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public PlayerMailInfo mail;
}

[ProtoContract]
public class DeleteMailReq
{
	/// <summary>
	/// A list of ids, so one request can delete several mails at once.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public List<long> mailId;

	public DeleteMailReq()
	{
		mailId = new List<long>();
	}
}

[ProtoContract]
public class SelectWangZheOppReq
{
	[ProtoMember(1, IsRequired = true)]
	public List<Formation> formations;

	public SelectWangZheOppReq()
	{
		formations = new List<Formation>();
	}
}

/// <summary>
/// 战斗统计
/// </summary>
[ProtoContract]
public class OperationStat
{
}

[ProtoContract]
public class AlwaysAttackStartReq
{
	/// <summary>
	/// formationInfo gives the placed positions; alwaysAttackWuJiang lists hero names as strings.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public List<FormationPos> formationInfo;
	[ProtoMember(2, IsRequired = true)]
	public List<string> alwaysAttackWuJiang;

	public AlwaysAttackStartReq()
	{
		formationInfo = new List<FormationPos>();
		alwaysAttackWuJiang = new List<string>();
	}
}

[ProtoContract]
public class AlwaysAttackStartResp
{
}

/// <summary>
/// AlwaysAttack 战斗结束: 胜负, 己方武将与敌方的失血, 当前敌军波次
/// </summary>
[ProtoContract]
public class AlwaysAttackBattleEndReq
{
	/// <summary>
	/// isWin is the outcome; the lists hold per-hero and per-enemy state at the end, and
	/// nowEnemyFlockId is the enemy wave reached.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public bool isWin;
	[ProtoMember(2, IsRequired = true)]
	public List<AlwaysAttackWuJiang> wuJiangs;
	[ProtoMember(3, IsRequired = true)]
	public List<EnemyInfoOnBattleEnd> enemies;
	[ProtoMember(4, IsRequired = true)]
	public int nowEnemyFlockId;

	public AlwaysAttackBattleEndReq()
	{
		wuJiangs = new List<AlwaysAttackWuJiang>();
		enemies = new List<EnemyInfoOnBattleEnd>();
	}
}

[ProtoContract]
public class AlwaysAttackBattleEndRequestEx
{
	[ProtoMember(1, IsRequired = true)]
	public AlwaysAttackBattleEndReq req;
	/// <summary>
	/// isGameOver is an int, not a bool, unlike isWin in the wrapped request.
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	public int isGameOver;
	[ProtoMember(3, IsRequired = true)]
	public List<FormationPos> corpsInfo;
	/// <summary>
	/// The wrapper adds the final corps positions and a combined power result to the plain end
	/// request.
	/// </summary>
	[ProtoMember(4, IsRequired = true)]
	public int allPowerResult;

	public AlwaysAttackBattleEndRequestEx()
	{
		corpsInfo = new List<FormationPos>();
	}
}

/// <summary>
/// 武将名称
/// </summary>
[ProtoContract]
public class WuJiangName
{
	[ProtoMember(1, IsRequired = true)]
	public string title;
}

[ProtoContract]
public class ChatHeadInfo
{
	[ProtoMember(1, IsRequired = true)]
	public string name;
	[ProtoMember(2, IsRequired = true)]
	public string recvName;
	[ProtoMember(3, IsRequired = true)]
	public string sprite;
	[ProtoMember(4, IsRequired = true)]
	public int level;
	/// <summary>
	/// locked is sent with the head info beside its level and sprite name.
	/// </summary>
	[ProtoMember(5, IsRequired = true)]
	public bool locked;
}

[ProtoContract]
public class WuJiangBreakupResp
{
	/// <summary>
	/// breakupStatus comes with both the full hero detail and its base record.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public int breakupStatus;
	[ProtoMember(2, IsRequired = true)]
	public WuJiang detail;
	[ProtoMember(3, IsRequired = true)]
	public WuJiangBase wuJiangBase;
}
