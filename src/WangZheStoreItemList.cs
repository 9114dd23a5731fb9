/*
 * Store item list naming its entry prefab and StoreItemProp as item type for ListBase.
 */
using UnityEngine;

public class WangZheStoreItemList : ListBase<StoreItem> {
	protected override string PrefabName {
		get {
			return "ui_win_wzstore_content";
		}
	}
	
	protected override System.Type ItemType {
		get {
			return typeof(StoreItemProp);
		}
	}
	
	/// <summary>
	/// Calls playFx on each item that has a StoreItemProp and skips the rest.
	/// </summary>
	public void playFx() {
		for(int i = 0; i < items.Count; i ++) {
			var go = items[i];
			var storeItemProp = go.GetComponent<StoreItemProp>();
			if(storeItemProp != null) {
				storeItemProp.playFx();
			}
		}
	}
}
