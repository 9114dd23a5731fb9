/*
 * Lists DaGuanIndex values, each shown by PVEDaGuanItem from prefab ui_item_pvedaguan.
 */
using System;

public class PVEDaGuanList : CheckedListBase<DaGuanIndex>
{
	protected override string PrefabName
	{
		get
		{
			return "ui_item_pvedaguan";
		}
	}

	protected override Type ItemType
	{
		get
		{
			return typeof(PVEDaGuanItem);
		}
	}
}
