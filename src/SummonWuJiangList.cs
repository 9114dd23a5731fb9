/*
 * Gives the checked list its cell prefab name and the SummonWuJiangItem component to attach to
 * each cell.
 */
using UnityEngine;
using System;

public class SummonWuJiangList : CheckedListBase<WuJiangBase> {
	
	#region member function

	protected override string PrefabName
	{
		get { return "ui_item_summonwujiang"; }
	}

	protected override Type ItemType
	{
		get { return typeof(SummonWuJiangItem); }
	}
	
	#endregion
}
