/*
 * Formation list whose entries are built as TongTianFormationWuJiangItem objects from the named
 * prefab.
 */
using UnityEngine;
using System;

public class TongTianFormationWuJiangList: FormationBaseList<TongTianWuJiangEx>
{
	protected override string PrefabName {
		get {
			return "ui_item_tongtianformationwujiang";
		}
	}
	
	/// <summary>
	/// Builds a blank entry with an empty wuJiang name and isLock true; the item view reads the
	/// empty name as a blank slot and hides its cover and dead marker.
	/// </summary>
	protected override FormationWuJiangExt<TongTianWuJiangEx> CreateEmptyItem ()
	{
		WuJiangBase wuJiangBase = new WuJiangBase();
		wuJiangBase.name = string.Empty;

		TongTianWuJiangEx emptyInfo = new TongTianWuJiangEx();
		emptyInfo.wuJiang = wuJiangBase;

		FormationWuJiangExt<TongTianWuJiangEx> ext = new FormationWuJiangExt<TongTianWuJiangEx>();
		ext.wuJiangEx = emptyInfo;
		ext.isLock = true;
		
		return ext;
	}
	
	protected override bool AddEmptyIfNotFull {
		get {
			return true;
		}
	}
	
	protected override Type ItemType {
		get {
			return typeof(TongTianFormationWuJiangItem);
		}
	}
}
