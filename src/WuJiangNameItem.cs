/*
 * WuJiangNameItem binds a WuJiangName's title to a label taken in Awake, and WuJiangNameList names
 * the item prefab and type used to build rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class WuJiangNameItem : ListItemBase<WuJiangName>
{
	public UILabel title;

	void Awake()
	{
		// Uses the first label and first click wrapper; each container needs at least one entry.
		List<UILabel> labels = base.GetComponent<UILabelContainer> ().labels;

		List<OnClickWrapper> onClicks = base.GetComponent<OnClickContainer> ().onClickWrappers;

		this.onDetailClick = onClicks [0];

		this.title = labels [0];
	}

	protected override void DoBindValue (WuJiangName val)
	{
		this.title.text = val.title;
	}
}

public class WuJiangNameList : ListBase<WuJiangName>
{
	protected override string PrefabName {
		get {
			return "ui_item_wujiangname";
		}
	}

	protected override System.Type ItemType {
		get { 
			return typeof(WuJiangNameItem); 
		} 
	}
}
