// 消息 id：与界面里直接写的数字相同（见 MsgDef）。

public enum MsgTypeInGlobal
{
	QuitBattle = 3,
	LevelStart = 117,
	PrologueEnd = 118,
	ExitBattle = 119,
}

public enum MsgTypeInSoldier
{
	Dead = 112,
	Disappear = 113,
	ToPos = 130,
}

public enum MsgTypeOutLevelBehaviour
{
	BattleEnd = 111,
	SoldierCreated = 114,
	AddSoldierUIWithColider = 131,
}

public enum MsgTypeInLevelBehaviour
{
	PVEBattleStarted = 102,
	SendWD = 116,
}

public enum MsgType
{
	/// <summary>
	/// This has the same number, 114, as MsgTypeOutLevelBehaviour.SoldierCreated.
	/// </summary>
	OnSpawnSoldier = 114,
	ChangeHP = 115,
	SlowTimeEnd = 129,
}

public enum EMsgCenter
{
	ShowBattle = 125,
}

public enum MessageID
{
	/// <summary>
	/// This has the same number, 125, as EMsgCenter.ShowBattle.
	/// </summary>
	FormationFight = 125,
}

public static class GlobalMsgT
{
	/// <summary>
	/// These constants are casts of enum members, so renumbering a member changes them too; the
	/// last two are plain numbers tied to no enum.
	/// </summary>
	public const int Multiple_Rabbit_PersonDead = (int)MsgTypeInSoldier.Dead;
	public const int Multiple_Rabbit_PersonVanish = (int)MsgTypeInSoldier.Disappear;
	public const int Multiple_Rabbit_AddPerson = (int)MsgTypeOutLevelBehaviour.SoldierCreated;
	public const int Multiple_Rabbit_DecreaseBlood = (int)MsgType.ChangeHP;
	public const int Multiple_Rabbit_InitBattle = (int)MsgTypeInLevelBehaviour.SendWD;
	public const int Prologue_End = (int)MsgTypeInGlobal.PrologueEnd;
	public const int Battle_Boss_Enter = 123;
	public const int Multiple_Rabbit_FightEnd = 124;
}

public partial class MsgCenterT<TMessage>
{
	public enum MSG_TYPE
	{
		/// <summary>
		/// These members take their numbers from other enums: BATTLE_START is 102, SOLDIER_DEL is
		/// 117 like LevelStart, and SET_BOSS is 123.
		/// </summary>
		BATTLE_START = MsgTypeInLevelBehaviour.PVEBattleStarted,
		SOLDIER_DEL = MsgTypeInGlobal.LevelStart,
		SET_BOSS = GlobalMsgT.Battle_Boss_Enter,
	}
}

public static class GameCommon
{
	public enum TipType
	{
		/// <summary>
		/// LevelLoaded is 116, the same number as SendWD.
		/// </summary>
		LevelLoaded = MsgTypeInLevelBehaviour.SendWD,
	}
}
