/// <summary>
/// 请求地址 (HttpWrapper.7): 与同一功能的字符串地址相同
/// </summary>
public static class CommandId
{
	/// <summary>
	/// Each value is a request address string. Constants with the same value reach the same
	/// address, and C# rejects two case labels with the same constant in one switch.
	/// </summary>
	public const string CMD_ALWAYS_ATTACK_BATTLE_END = "AlwaysAttackBattleEnd";
	public const string CMD_ALWAYS_ATTACK_RESTART = "AlwaysAttackRestart";
	public const string CMD_ALWAYS_ATTACK_SAODANG = "AlwaysAttackSaoDang";
	public const string CMD_ALWAYS_ATTACK_START = "AlwaysAttackStart";
	public const string CMD_BUY_SAODANGLING = "BuySaodangling";
	public const string CMD_BUY_WANGZHE = "BuyWangZheCount";
	public const string CMD_CLICK_MAIL_ATTACHMENT = "clickMailAttachement";
	/// <summary>
	/// Callers reach the server by the value, not the name, so this daily-task sign-in constant
	/// goes to the clickReward address.
	/// </summary>
	public const string CMD_DAILY_TASK_QIANDAO = "clickReward";
	public const string CMD_DELETE_MAIL = "deleteMail";
	public const string CMD_EAT_FIGHT_SOUL = "EatFightSoul";
	public const string CMD_END_HUSONG = "StartHuSong";
	public const string CMD_EQUIP_FIGHT_SOUL = "EquipFightSoul";
	public const string CMD_EQUIP_FIGHT_SOUL_ONE = "EquipFightSoulOne";
	public const string CMD_GET_DAGUAN_REWARD = "GetDaguanReward";
	public const string CMD_GET_FREE_POWER = "GetFreePower";
	public const string CMD_GET_GIFT = "RewardGiftCode";
	public const string CMD_GET_PAY_GIFT = "GetPayGift";
	/// <summary>
	/// Has the same value as ProtocolIDs.HENGSAO_BATTLE, just as CMD_QUNXIONG_BATTLE_END matches
	/// ProtocolIDs.QUNXIONG_BATTLE, so either class reaches the same address.
	/// </summary>
	public const string CMD_HENGSAO_BATTLE_END = "HengSaoBattleEnd";
	public const string CMD_HUBAO = "LoadHuBaoResp";
	public const string CMD_HUBAO_BATTLE_END = "HuBaoBattleEnd";
	public const string CMD_HUBAO_REWARD = "GetHuBaoReward";
	public const string CMD_HUBAO_SEARCH = "HuBaoSearch";
	public const string CMD_LOGIN = "loginGame";
	public const string CMD_MONTH_CARD = "InitMonthCard";
	public const string CMD_MOWANG = "LoadMoWangResp";
	public const string CMD_MOWANG_BATTLE_END = "MoWangBattleEnd";
	public const string CMD_MOWANG_BUFF = "MoWangBuff";
	public const string CMD_PLAYER_LEVELUP = "getPlayerLevelUp";
	public const string CMD_PVP_FORMATION = "PVPChangeFormation";
	public const string CMD_QUNXIONG_BATTLE_END = "QunXiongBattleEnd";
	/// <summary>
	/// Shares LoadRank with ProtocolIDs.RANK_INIT.
	/// </summary>
	public const string CMD_RANK_INFOS = "LoadRank";
	public const string CMD_REWARD_FIRST_PAY_GIFT = "GetFirstPayGift";
	public const string CMD_REWARD_GROWTH_FUND = "RewardGrowthFund";
	public const string CMD_REWARD_MONTH_CARD = "GetMonthCard";
	public const string CMD_REWARD_VIP_GIFT = "RewardVIPGift";
	public const string CMD_REWARD_VIP_LEVEL_GIFT = "RewardVIPLevelGift";
	public const string CMD_REWARD_WUJIANG = "RewardWuJiang";
	public const string CMD_ROB_RECORD = "GetRobRecords";
	public const string CMD_SELECT_WANGZHE_OPP = "SelectWangZheOpp";
	public const string CMD_SIGN = "SignToday";
	public const string CMD_SUMMON = "SummonWuJiang";
	/// <summary>
	/// CMD_UPDATE_NOTICE below holds this same syncSysInfo string, so code that branches on the
	/// value cannot tell the two apart.
	/// </summary>
	public const string CMD_SYS_NOTICE = "syncSysInfo";
	public const string CMD_TONGTIAN_BATTLE_END = "TongTianBattleEnd";
	public const string CMD_TONGTIAN_RESET = "ResetTongTian";
	public const string CMD_TONGTIAN_SAODANG = "TongTianSaoDang";
	public const string CMD_UPDATE_NOTICE = "syncSysInfo";
	public const string CMD_WANGZHE_BATTLE = "WangZheBattle";
	public const string CMD_WANGZHE_BATTLE_END = "WangZheBattleEnd";
	public const string CMD_WANGZHE_CHANGE_FORMATION = "WangZheChangeFormation";
	public const string CMD_WANGZHE_RANK = "LoadWangZheRank";
}

/// <summary>
/// 请求地址 (HttpWrapper.6): 与同一功能的字符串地址相同
/// </summary>
public static class ProtocolIDs
{
	/// <summary>
	/// These are const, so their values are copied into compiled callers, and a changed value only
	/// reaches callers in another assembly once those are rebuilt.
	/// </summary>
	public const string BUY_ACTION = "BuyPower";
	public const string BUY_GIFTITEM = "BuyGiftItem";
	public const string BUY_LIEZHUAN_COUNT = "BuyLieZhuanCount";
	public const string BUY_PVE_COUNT = "BuyPVECount";
	public const string BUY_PVP_COUNT = "BuyPvpCount";
	public const string BUY_SLIVER = "BuySilver";
	public const string CHAT_GROUP = "chooseChatHead";
	public const string CHECK_ORDER = "checkOrder";
	public const string CREATE_ORDER = "createOrder";
	/// <summary>
	/// DAGUAN_INFO, PVE_INIT and PVE_INIT_XIAOGUAN all hold LoadPVEDaGuanDetail, so all three lead
	/// to one address.
	/// </summary>
	public const string DAGUAN_INFO = "LoadPVEDaGuanDetail";
	public const string HENGSAO_BATTLE = "HengSaoBattleEnd";
	public const string LIEZHUAN_BATTLE = "LieZhuanBattle";
	public const string LIEZHUAN_BATTLE_END = "LieZhuanBattleEnd";
	/// <summary>
	/// LIEZHUAN_INFO, LIEZHUAN_INIT and LIEZHUAN_INIT_XIAOGUAN share LieZhuanDetail.
	/// </summary>
	public const string LIEZHUAN_INFO = "LieZhuanDetail";
	public const string LIEZHUAN_INIT = "LieZhuanDetail";
	public const string LIEZHUAN_INIT_XIAOGUAN = "LieZhuanDetail";
	public const string MAIN_INIT = "syncMainInfo";
	public const string PACKAGE_ADD_ITEMS = "addPackageItems";
	public const string PACKAGE_USE_SOUL = "useSoul";
	public const string PVE_BATTLE = "PVEBattleEnd";
	public const string PVE_INIT = "LoadPVEDaGuanDetail";
	public const string PVE_INIT_XIAOGUAN = "LoadPVEDaGuanDetail";
	public const string PVP_BATTLE_END = "PVPBattleEnd";
	public const string PVP_INIT = "GetPVPInfo";
	public const string PVP_RESETCD = "PVPResetCD";
	public const string QUNXIONG_BATTLE = "QunXiongBattleEnd";
	public const string RANK_INIT = "LoadRank";
	public const string STORE_BUYITEM = "buyStoreItem";
	public const string STORE_INIT = "InitStore";
	public const string STORE_REFRESH = "RefreshStore";
	public const string WUJIANG_BREAKUP = "WuJiangBreakup";
	public const string WUJIANG_EQUIP_AUTO_LEVELUP = "AutoLevelupEquip";
	public const string WUJIANG_EQUIP_LEVELUP = "LevelupEquip";
	public const string WUJIANG_FORMATION = "ChangeFormation";
	/// <summary>
	/// WUJIANG_INFO and WUJIANG_INIT are both WuJiangDetail.
	/// </summary>
	public const string WUJIANG_INFO = "WuJiangDetail";
	public const string WUJIANG_INIT = "WuJiangDetail";
	public const string WUJIANG_LEVELUP = "WuJiangLevelup";
	public const string WUJIANG_SKILL_LEVELUP = "SkillLevelup";
	public const string WUJIANG_WEAPON_BREAKUP = "WeaponBreakup";
}
