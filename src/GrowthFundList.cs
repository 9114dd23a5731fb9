/*
 * Lists growth-fund level rows on the ui_item_growthfund prefab with GrowthFundProp as the item
 * component, and lets every row that carries that component start its effect on request.
 */
using UnityEngine;
using System;

public class GrowthFundList : ListBase<GrowthFundLevelItem> {
    protected override string PrefabName {
        get { return "ui_item_growthfund"; }
    }

    protected override Type ItemType {
        get { return typeof(GrowthFundProp); }
    }

    public void playFx() {
        for (int i = 0; i < items.Count; i++) {
            GameObject obj = items[i];
            GrowthFundProp prop = obj.GetComponent<GrowthFundProp>();
            if (prop != null) {
                prop.showFx();
            }
        }
    }
}
