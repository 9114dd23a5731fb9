/*
 * Overrides PrefabName and ItemType for sign rewards: the ui_item_signReward prefab with a
 * SignRewardProp component.
 */
using System;
using UnityEngine;

public class SignRewardScrollList :ListBase<SignReward> {
	protected override string PrefabName{
		get{
			return "ui_item_signReward";
		}
	}
	
	protected override Type ItemType{
		get{
			return typeof(SignRewardProp);
		}
	}
}
