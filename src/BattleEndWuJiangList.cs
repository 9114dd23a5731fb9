/*
 * Supplies the hero result list with its item prefab and BattleEndWujiangProp item type.
 */
using System;

public class BattleEndWuJiangList : ListBase<BattleEndWuJiang>
{
	protected override string PrefabName
	{
		get
		{
			return "ui_win_battleend_wujiangContent";
		}
	}

	protected override Type ItemType
	{
		get
		{
			return typeof(BattleEndWujiangProp);
		}
	}
}
