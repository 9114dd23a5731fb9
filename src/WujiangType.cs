/// <summary>
/// actor 表 actorType 列的取值（Soldier.wujiangType / soldierType）
/// </summary>
public enum WujiangType
{
	YIJIANGQIN = 1,
}

public enum ESoldierType
{
	REFERENCE_ONEWJ = 1,
}
