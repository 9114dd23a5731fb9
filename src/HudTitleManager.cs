/*
 * Keeps one pooled head-up title object per target GameObject and routes create, rebind, update
 * and release calls to it. A dictionary keyed by the target holds the live HudTitle instances.
 * CreateHudTitle either rebinds an existing entry or takes a prefab instance from ObjectCache,
 * parents it under this manager and registers it. DestroyHudTitle and Clear call ClearTitle and
 * hand instances back to the pool. Start loads and warms up the prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Core.Module;
using LocalUtils;

public class HudTitleManager : SingletonBehaviour<HudTitleManager> {
    public string prefabName;

    //       GameObject      HudTitle
    Dictionary<GameObject, HudTitle> HudTextDict;

    private Camera hudCamera;

    protected override void Awake() {
        base.Awake();
        // The camera that renders this object's layer is handed to every title at bind time as the
        // HUD camera.
        hudCamera = Utils.FindCameraForLayer(gameObject.layer);
        HudTextDict = new Dictionary<GameObject, HudTitle>();
    }

    void Start() {
        ObjectCache.instance.CacheAssets(true, "ui_item_hudtitle", null, () => {
            // Runs only after the asset group has loaded, and pre-creates 20 pooled instances of
            // the prefab.
            ObjectCache.instance.WarmupGameObject(prefabName, 20);
        }, new string[] { prefabName });
    }

    void Destroy() {
        ObjectCache.instance.ClearGroup("ui_item_hudtitle");
    }

    public HudTitle CreateHudTitle(Camera targetCamera, GameObject targetGameObj, string titleName, object[] pars, float height, Type itemType) {
        // A second call for the same target reuses its title and only rebinds it, so a target
        // never gets two titles.
        if (HudTextDict.ContainsKey(targetGameObj)) {
            HudTitle res = HudTextDict[targetGameObj];
            res.BindGameObject(targetCamera, hudCamera, titleName, pars, height, itemType);
            return res;
        }

        Transform target = targetGameObj.transform;
        if (target != null) {
            GameObject obj = ObjectCache.instance.CreateObject(prefabName, true) as GameObject;
            Utils.MakeRelation(obj, gameObject);

            // The component is added when the prefab lacks it, so the title returned on this path
            // is never null.
            HudTitle HudTitle = obj.GetComponent<HudTitle>();
            if (HudTitle == null) {
                HudTitle = obj.AddComponent<HudTitle>();
            }
            HudTitle.Target = target;
            HudTextDict.Add(targetGameObj, HudTitle);
            HudTitle.BindGameObject(targetCamera, hudCamera, titleName, pars, height, itemType);
            return HudTitle;
        } else {
            Debug.LogError(targetGameObj.name + " has no child named headnub");
            return null;
        }
    }

    public void DestroyHudTitle(GameObject targetGameObj) {
        if (!HudTextDict.ContainsKey(targetGameObj)) {
            return;
        }

        HudTitle HudTitle = HudTextDict[targetGameObj];
        // With the entry removed before recycling, a later UpdateValue or DestroyHudTitle for this
        // target does nothing.
        HudTextDict.Remove(targetGameObj);
        HudTitle.ClearTitle();
        ObjectCache.instance.Recycle(HudTitle.gameObject);
    }

    public void Clear() {
        var objPool = ObjectCache.instance;

        // The dictionary is emptied only after the loop, because removing entries while
        // enumerating Values would throw.
        foreach (HudTitle HudTitle in HudTextDict.Values) {
            HudTitle.ClearTitle();
            objPool.Recycle(HudTitle.gameObject);
        }

        HudTextDict.Clear();
    }

    public void UpdateValue(GameObject targetGameObj, object[] pars = null) {
        // Targets without a title are ignored, and pars, which defaults to null, is passed through
        // unchanged.
        if (!HudTextDict.ContainsKey(targetGameObj)) {
            return;
        }

        HudTitle HudTitle = HudTextDict[targetGameObj];
        HudTitle.UpdateValue(pars);
    }

}
