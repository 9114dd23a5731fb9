/*
 * Shared game constants: the shapes of server callbacks, enums whose explicit values fix what an
 * int cast to them means, global delegate hooks, integer id tables, and the protobuf login and
 * zone contracts. No type here has method bodies, so changing a member's value changes how every
 * stored or received number of that type is read. The static GlobalDelegate fields are shared
 * mutable hooks that stay null until some caller assigns them.
 */
using UnityEngine;
using System;

/// <summary>
/// Callback that receives an error string and a typed response in one call; the non-generic form
/// below receives only the error string.
/// </summary>
public delegate void OnServerResponse<ResponseT>(string httpErr, ResponseT response);
/// <summary>
/// Takes the same arguments as OnServerResponse but returns a bool, so whoever invokes it can read
/// a result back from the handler.
/// </summary>
public delegate bool StageServerResponse<ResponseT>(string httpErr, ResponseT response);
public delegate void OnServerResponse(string httpErr);


public enum Country : int{
	Wei = 0,
	Shu = 1,
	Wu = 2,
	Other = 3,
	All = 4,
}	


public enum JobType : int{
	Tank = 0,
	closeDPS = 1,
	farDPS =2,
	Assist = 3,
}

public enum EHuBaoGrade : int{
	Low = 0,
	Midium = 1,
	High = 2,
}

public enum EHuBaoType : int
{
	Silver = 0,
	Exp = 1,
}

public enum EHuBaoStatus : int{
	NotStart = 0,
	Started = 1,
	Done = 2,
}

public enum EReceiveStatus : int
{
	CANNOT_RECEIVE,
	CAN_RECEIVE,
	RECEIVED,
}

//开服返利
public enum EGrowthFundStatus : int{
	NotBought = 0,
	CanReceive = 1,
	Received = 2,
}

public enum EBuyType
{
	silver = 0,
	power = 1
}

public enum EQiangDuoStatus : int
{
	/// <summary>
	/// Only 0 and 3 are named; an int of 1 or 2 cast to this type is legal but has no name, and
	/// ToString prints the bare number.
	/// </summary>
	Success = 0,
	Fail = 3,
}

public enum ESignStatus : int
{
	CANNOT_SIGN,
	CAN_SIGN,
	SIGNED,
}

public enum ERewardWuJiangStatus : int{
	TODAY_CANRECEIVE = 0,
	TODAY_RECEIVED = 1,
	FINISHED = 2,
}

public enum EMoWangBuffType : int{
	None = 0,
	Attack = 1,
	Life = 2,
}

public enum EAlwaysAttackStatus : int{
	NotStart = 0,
	Started = 1,
	Passed = 2,
}

public enum EItemType : int
{
	CANNOTSELL = 0,
	CANNOTUSE = 1,
	TILI = 2,
	JINGYAN = 3,
	CAILIAO = 4,
	JIANGHUN = 5,
}

public enum EDebateStatus : int
{
	NotComplete = 0,
	Done = 1,
}

public enum UpdateState
{
	CheckResource,
	Update,
	unZip,
}

/// <summary>
/// Process-wide hooks: each field is null until some code assigns it, and invoking an unassigned
/// one throws NullReferenceException, so a caller must check for null or rely on the order of
/// setup.
/// </summary>
public static class GlobalDelegate{
public delegate void GcResource(bool force = false);
/// <summary>
/// Defaults on a delegate's parameters apply when the call leaves them out; for example,
/// debate(key, init, done) passes redialog as false.
/// </summary>
public delegate void Debate(string key, Action initDebate, Action onFinished,string playerWuJiang = "",bool redialog = false);
public delegate void ShowFightHUDText(GameObject target, Soldier.CampType camp, bool fromLeftToRight, FightHUDInfoType type, int val);
	
	public static Debate debate;
	public static Action returnHome;
	public static ShowFightHUDText showFightHUDText;
	/// <summary>
	/// The last type argument of Func is the return type, so these hooks take a string and a bool
	/// and return the loaded info.
	/// </summary>
	public static Func<string, bool, FirstBattleInfo> loadFirstBattle;
	public static Func<string, bool, LevelInfo> loadShowSkillLevel;
}



public static class Ani_Soldier
{

	public const int  A = 0;
	public const int  B = 1;
	public const int  C = 2;			
	public const int  D = 3;
	public const int  E = 4;
	public const int  F = 5;
	public const int  G = 6;
	public const int  H = 7;
	public const int  I = 8;																																
	public const int  J = 9;
	public const int  K = 10;
	public const int  L = 11;	
	public const int  M = 12;
	public const int  N = 13;
	public const int  O = 14;
	public const int  P = 15;					
	public const int  Q = 16;	
	public const int  R = 16;
	public const int  S = 20;
	public const int  T = 30;		
}

/// <summary>
/// Starts at 1, so default(SkillType), which is 0, has no name.
/// </summary>
public enum SkillType 
{
	Skill_Active = 1,
	Skill_Auto1 = 2,
	Skill_Auto2 = 3,
}


public enum Sex : int{
	Man = 0,
	Woman = 1,
}

public enum Gender : int
{
	/// <summary>
	/// MALE and FEMALE follow implicitly as 1 and 2, while in Sex above Man is 0 and Woman is 1.
	/// </summary>
	UNKNOW = 0,
	MALE,
	FEMALE
}


public enum DialogType : int{
	self = 0,
	enemy = 1,
	Me = 2,
	NoPerson = 3,
}

/// <summary>
/// Shares names with EHuoDongType but not values: MoWang is 2 here and 3 there, and HuBao is 3 here
/// and 4 there, so casting one type to the other gives the wrong member.
/// </summary>
public enum ERuleType : int
{
	GCBZ = 1,
	MoWang = 2,
	HuBao = 3,
	HengSao = 4,
	QunXiong = 5,
	TongTian = 6,
	WangZhe = 7,
	RewardWuJiang = 8,
}

public enum EHuoDongType : int
{
	HengSao = 0,
	AlwaysAttack = 1,
	QunXiong = 2,
	MoWang = 3,
	HuBao = 4,
	TongTian = 5,
	WangZhe = 6,
}

public enum SkillLevelupStatus
{
	success = 0,
	NoMat,
	maxLevel,
}

public enum EquipLevelupStatus
{
	Fail = 0,
	/// <summary>
	/// Level1 to Level5 take 1 to 5, so MaxLevel is 6, PlayerLevel 7, NoMoney 8 and Success 9;
	/// inserting a member shifts every later value.
	/// </summary>
	Level1,
	Level2,
	Level3,
	Level4,
	Level5,
	MaxLevel,
	PlayerLevel,
	NoMoney,
	Success,
}



/// <summary>
/// Starts at 1, so a zeroed field of this type holds 0, which has no name.
/// </summary>
public enum EquipType : int
{
	Equip_Cloth = 1,
	Equip_Accessory = 2,
	Equip_Weapon = 3,
}


public enum AttackType : int
{
	Normal =0,
	Skill = 1,
}

public enum HurtType : int
{
	Normal = 0,
	Magic = 1,
}

public enum WeaponHandType: int
{
	Right = 0,
	Left = 1,
	All =2,
}

public enum ActionType : int
{
	Single = 0,	//只播放一个索引
	Rand = 1,	//随机播放
	SeqLoop = 2,	//按序循环
}

public enum ResType : int{
	Model =0,
	Mat = 1,
	Tex =2,
	Action = 3,
	Fx = 4,
	Sound = 5,
}

public enum StretchType : int
{
	stretch_all = 0, // 全部填充
	stretch_horz = 1, // 水平方向填充
	stretch_vert = 2, // 垂直方向填充
	Stretch_sameScale = 3, // 与屏幕等比缩放
}

public enum ResourceType : int
{
	Resource_General = 0,
	Resource_Bundle = 1,
	Resource_Language = 2,
	Resource_ResTable = 3,
	Resource_Code = 4,
	Resource_Config = 5,
}

public enum LanguageCode : int
{
	hans = 0,
	hant = 1,
	unknown = 2,
}

public enum LightmapTime : int{
	Day = 0,
	Night = 1,
    /// <summary>
    /// None follows implicitly as 2.
    /// </summary>
    None
}

public enum Effect : int
{
	None = 0,
	Outline = 1,
	Shadow = 2,
}

public enum LevelupStatus : int{
	AddExp = 0,
	Levelup = 1,
	MaxLevel = 2,
	PlayerLevel = 3,
	NoYaoShui = 4,
}

public enum DialogId : int
{
	Start = 0,
	Win = 1,
	Lost = 2,
}

public enum FightHUDInfoType{
	Miss = 0,
	Hit = 1,
	CritHit = 2,
	HealHp = 3,
	BiteHp = 4,
	Enbuff =5,
	Debuff = 6,
	Interupted = 7,
	/// <summary>
	/// BUFF and DEBUFF alias 5 and 6, so a single switch cannot list both BUFF and Enbuff as cases,
	/// and ToString of 5 may return either name.
	/// </summary>
	BUFF = Enbuff,
	DEBUFF = Debuff,
}

public enum WXErrCode : int
{
	WXSuccess           = 0,    /**< 成功    */
	WXErrCodeCommon     = -1,   /**< 普通错误类型    */
	WXErrCodeUserCancel = -2,   /**< 用户点击取消并返回    */
	WXErrCodeSentFail   = -3,   /**< 发送失败    */
	WXErrCodeAuthDeny   = -4,   /**< 授权失败    */
	WXErrCodeUnsupport  = -5,   /**< 微信不支持    */
    WXErrCodeNoWX       = -6,   /**< 没有安装微信    */
};

public enum WXMessage
{
	Test = 0,
	Share = 1,
}

public enum AccountType : int{
	ANONYMOUS	= 0,//未绑定账户
	REGISTERED	= 1,//注册账户
	SINA_WEIBO	= 2,//新浪微博账户
	QQ			= 3,//腾讯QQ账户
	QQ_WEIBO	= 4,//腾讯微博账户
	ND91        = 5,
    /// <summary>
    /// TYPE1 to TYPE10 run from 11 to 20, so TYPEn is n + 10; the values 6 to 10 have no member.
    /// </summary>
    TYPE1       = 11,
    TYPE2       = 12,
    TYPE3       = 13,
    TYPE4       = 14,
    TYPE5       = 15,
    TYPE6       = 16,
    TYPE7       = 17,
    TYPE8       = 18,
    TYPE9       = 19,
    TYPE10      = 20,
};

public enum PosType : int
{
	Front = 0,
	Back = 1,
}

public enum EGiftCodeStatus
{
	Success = 0,
	NotExist,
	/// <summary>
	/// NotExist is implicitly 1 and 2 has no member; the members after ReceivedSameType count on
	/// from 3, giving NoCount 4, WrongChannel 5 and InvalidDate 6.
	/// </summary>
	ReceivedSameType = 3,
	NoCount,
	WrongChannel,
	InvalidDate,
} 

public enum EGiftType
{
	PUTONG,
	YUEKA,
	GROWTHFUND,
}

public enum ESaodangType
{
	pve = 0,
	liezhuan =1,
	hengsao =2,
	qunxiong = 3,
}

/// <summary>
/// DropTableItem.type: where an item drops. 1-6 are the numbers dropGuideItem shows; the two sweep
/// chains come after them.
/// </summary>
public enum EDropType : int
{
	PveXiaoGuan = 1,
	LieZhuanXiaoGuan = 2,
	Pvp = 3,
	GoldTreasure = 4,
	Jingji = 5,
	Lilian = 6,
	HengSaoXiaoGuan = 7,
	QunXiongXiaoGuan = 8,
}

/// <summary>
/// RankReq.rankType: which ranking the rank window loads.
/// </summary>
public enum ERankType : int
{
	WangZhe = 1,
}

public enum EmailType : int
{
	GONGGAO = 1,
	JIANGLI=2,
	/// <summary>
	/// ACTIVITY shares the value 2 with JIANGLI, so the two compare equal and cannot both appear as
	/// switch cases.
	/// </summary>
	ACTIVITY = JIANGLI,
}

/// <summary>
/// Differs from Country: wei is 3 here but Wei is 0 there, while shu and wu match at 1 and 2.
/// </summary>
public enum QunXiongType : int
{
	shu=1,
	wu=2,
	wei=3,
	qun=4,
}

public enum ETaskType : int
{
	OneTask = 0,
	RENWU = 1,
}

public enum WeaponBreakupStatus
{
	Success,
	MaxLevel,
	NoMaterial,
}

public enum BreakupStatus
{
	Success = 0,
	NotEnoughSoul,
	MaxBreakLevel,
}

public enum FlyType
{
	flyUp,
	flyDownLeft,
	flyDownRight,
}

/// <summary>
/// The values have gaps, with 107, 120, 121 and 127 left unnamed, so a number between 100 and 134
/// need not match a constant.
/// </summary>
public static class MsgDef
{
	public const int A = 100;	//登陆游戏网络
	public const int B = 101;	//登陆初始化
	public const int C = 102;	//战斗开始
	public const int D = 103;	//战斗结束
	public const int E = 104;	//战斗反馈
	public const int F = 105;
	public const int G = 106;
	public const int H = 108;	//资源加载完成
	public const int I = 109;
	public const int J = 110;	
	public const int K = 111;	//武将攻击信息改变
	public const int L = 112;	//被攻击者信息改变(攻击/技能/buff)
	public const int M = 113;	//攻击目标转变(攻击/技能/buff)
	public const int N = 114;	//攻击目标则座位转变
	public const int O = 115;	//天赋界面
	public const int P = 116;	// sevenStoreBuy result
	public const int Q = 117;
	public const int R = 118;
	public const int S = 119;	//关闭充值界面
	public const int T = 122;
	public const int U = 123;	//show subWindow back btn
	public const int V = 124;
	public const int W = 125;	//show alert
	public const int X = 126;	//抢夺战换人
	public const int Y = 128;
	public const int Z = 129;
	public const int AB = 130;
	public const int BB = 131; //技能消息 
	public const int CB = 132; //刷新列表 激活状态
	public const int DB = 133; //横扫 切 挂机
	public const int EB = 134;
}



/// <summary>
/// Connection messages of the UI, after the MsgDef ids (100-134) so the two never meet.
/// </summary>
public enum MessageType
{
	ReConnect = 200,
	AfterConnect = 201,
}

public delegate void OnGetAppMsgFromWXEvent(string title ,string description ,string extInfo, byte[] data);
public delegate void OnResponseToSentToWXEvent(WXErrCode  errCode);

/// <summary>
/// The ProtoMember numbers 1 to 4 are the protobuf wire tags and must match the peer's schema;
/// renaming a field keeps compatibility, but renumbering one breaks decoding.
/// </summary>
[ProtoBuf.ProtoContract]
public struct LoginRequest
{
	[ProtoBuf.ProtoMember(1, IsRequired = true)]
	public string uniqueIdentifier;

	[ProtoBuf.ProtoMember(2,IsRequired = true)]
	public byte[] randomBytes;
	[ProtoBuf.ProtoMember(3, IsRequired = true)]
	public byte[] encodeBytes;


	[ProtoBuf.ProtoMember(4, IsRequired = true)]
	public int configVersion;
}

/// <summary>
/// Because this is a struct, copying it copies the references to certificate and randomBytes, not
/// the bytes themselves.
/// </summary>
[ProtoBuf.ProtoContract]
public struct LoginRequestEncode
{
	[ProtoBuf.ProtoMember(1, IsRequired = true)]
	public byte[] certificate;
	[ProtoBuf.ProtoMember(2, IsRequired = true)]
	public byte[] randomBytes;
}


[ProtoBuf.ProtoContract]
public struct ZoneInfo

{
	[ProtoBuf.ProtoMember(1, IsRequired = true)]
	public int zoneId;
	
	
	[ProtoBuf.ProtoMember(2,IsRequired = true)]
	public string zoneDbName;
	[ProtoBuf.ProtoMember(3, IsRequired = true)]
	public string zoneChName;
	
	
	[ProtoBuf.ProtoMember(4, IsRequired = true)]
	public int zoneStatus;
	//0未开启,1入选开启
}

public enum WzWarType : int{
	/// <summary>
	/// The number after Wz halves each time the value rises by one: value v stands for 2^(12 - v),
	/// so Wz256 is 4 (2^8) and Wz4 is 10 (2^2).
	/// </summary>
	Wz256 = 4,
	Wz128 = 5,
	Wz64 = 6,
	Wz32 = 7,
	Wz16 = 8,
	Wz8 = 9,
	Wz4 = 10,
}

public enum EPayStatus : int
{
	Success = 0,
	Fail = 1,
}


public interface INewGuideHelper{
	bool checkUnlock(int index, int unlockLevel, int unLockLevelId);
}
