/// <summary>
/// Constant event and item names. Entries holding {0} or {1} are string.Format patterns and need
/// one or two arguments before use: BuyStoreItem with 7 becomes BuyStoreItem_7, and ResetPVECount
/// with 2 and 3 becomes BuyPVECount_2_3. The other entries are used exactly as written.
/// </summary>
public class TalkingDataDef
{
	public const string BuySilver = "BuySilver";
	public const string BuyPower = "BuyPower";
	public const string BuySaodangling = "BuySaodangling";
	public const string BuyStoreItem = "BuyStoreItem_{0}";
	public const string RefreshStore = "RefreshStore_{0}";
	public const string ResetPVECount = "BuyPVECount_{0}_{1}";
	public const string ResetPVPCount = "BuyPVPCount";
	public const string ResetPVPCD = "ResetPVPCD";
	public const string ResetLieZhuanCount = "BuyLieZhuanCount_{0}_{1}";
	public const string GoldLookFor = "GoldLookFor";
	public const string GoldHuntSoul = "GoldHuntSoul";
	public const string FillSign = "FillSign";
	public const string MoWangBuff = "MoWangBuff_{0}";
	
	public const string Power = "Power";
	public const string Silver = "Silver";
	public const string SaoDangLing = "SaoDangLing";
	public const string HuBaoLing = "HuBaoLing";
	public const string RobPower = "RobPower";
	public const string Soul = "Soul_{0}";
	public const string FightSoul = "FightSoul_{0}";
	public const string JingYanYaoShui = "JingYanYaoShui_{0}";
}
