/*
 * Reward list built from TongTianRewardItem prefabs. playFx walks the spawned objects and starts
 * each one's reward effect, skipping objects without that component.
 */
using UnityEngine;
using System;

public class TongTianRewardList: ListBase<BattleDropItem>
{
	protected override string PrefabName {
		get {
			return "ui_item_tongtianrewarditem";
		}
	}
	
	protected override Type ItemType {
		get {
			return typeof(TongTianRewardItem);
		}
	}

	public void playFx ()
	{
		for (int i = 0; i < items.Count; i++) {
			GameObject go = items [i];
			TongTianRewardItem rItem = go.GetComponent<TongTianRewardItem> ();
			if (rItem != null)
				rItem.PlayFx ();
		}
	}
}
