/*
 * Tells the generic ListBase to build rows from the "ui_item_hubaorobrecord" prefab, with
 * HuBaoRobRecordItem attached to each.
 */
using UnityEngine;
using System;
using s2;

public class HuBaoRobRecordList : ListBase<RobRecord>{

	protected override string PrefabName {
		get {
			return "ui_item_hubaorobrecord";
		}
	}
	
	protected override Type ItemType {
		get {
			return typeof(HuBaoRobRecordItem);
		}
	}
}
