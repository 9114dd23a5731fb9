/*
 * YaoShuiPropList tells its list base which prefab and item type to create for each YaoShuiItem,
 * while ZoneProp holds zone labels and grids wired by index.
 */
using System;
using UnityEngine;

public class YaoShuiPropList : ListBase<YaoShuiItem>
{
	protected override string PrefabName
	{
		get
		{
			return "ui_item_exp";
		}
	}

	protected override Type ItemType
	{
		get
		{
			return typeof(YaoShuiPropItem);
		}
	}
}

public class ZoneProp : MonoBehaviour
{
	public UILabel lastZoneNum;
	public UILabel lastZoneName;
	public UILabel lastZoneStatus;
	public UILabel zoneFrom;
	public UILabel zoneTo;
	public UIGrid allZoneGrid;
	public UIGrid rightZoneGrid;

	/// <summary>
	/// This must be called explicitly before the fields are used; the labels container needs five
	/// entries and the grids container two.
	/// </summary>
	public void Init()
	{
		var labels = gameObject.GetComponent<UILabelContainer>().labels;
		var grids = gameObject.GetComponent<UIGridContainer>().grids;
		lastZoneNum = labels[0];
		lastZoneName = labels[1];
		lastZoneStatus = labels[2];
		zoneFrom = labels[3];
		zoneTo = labels[4];
		allZoneGrid = grids[0];
		rightZoneGrid = grids[1];
	}
}
