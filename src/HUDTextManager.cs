/*
 * Keeps one HUDText per target GameObject under this singleton, created from the cached prefabName
 * object and rebound on every CreateHudText call. Start caches the asset group and warms up 20
 * prefab instances; the other methods forward to the registered HUDText and do nothing for targets
 * never created here.
 */
using UnityEngine;
using System;
using LocalUtils;

public class HUDTextManager : SingletonBehaviour<HUDTextManager> {
    public string prefabName;

    private System.Collections.Generic.Dictionary<GameObject, HUDText> HudTextDict;

    private Camera hudCamera;

    protected override void Awake()
    {
        base.Awake();
        // The HUD camera is the one rendering this object's layer and is passed to every HUDText.
        hudCamera = Utils.FindCameraForLayer(gameObject.layer);
        HudTextDict = new System.Collections.Generic.Dictionary<GameObject, HUDText>();
    }

    private void Start()
    {
        ObjectCache.instance.CacheAssets(true, "ui_item_hudtext", null, () =>
        {
            ObjectCache.instance.WarmupGameObject(prefabName, 20);
        }, prefabName);
    }

    private void Destroy()
    {
        ObjectCache.instance.ClearGroup("ui_item_hudtext");
    }

    public HUDText CreateHudText(Camera targetCamera, GameObject targetGameObj, string textName, float height, float textOffset)
    {
        // An existing entry is rebound, which clears its queued and shown text.
        if (HudTextDict.ContainsKey(targetGameObj))
        {
            var result = HudTextDict[targetGameObj];
            result.BindGameObject(targetCamera, hudCamera, textName, height, textOffset);
            return result;
        }

        var target = targetGameObj.transform;
        if (target != null)
        {
            var gameObject = (GameObject)ObjectCache.instance.CreateObject(prefabName, true);
            gameObject.MakeRelation(this.gameObject);
            var result = gameObject.GetComponent<HUDText>() ?? gameObject.AddComponent<HUDText>();
            result.Target = target;
            HudTextDict.Add(targetGameObj, result);
            result.BindGameObject(targetCamera, hudCamera, textName, height, textOffset);
            return result;
        }
        Debug.LogError(targetGameObj.name + " has no child named headnub");
        return null;
    }

    public void DestroyHudText(GameObject targetGameObj)
    {
        if (!HudTextDict.ContainsKey(targetGameObj)) return;

        var result = HudTextDict[targetGameObj];
        // The entry leaves the map before its object goes back to the cache, so later calls for
        // this target are ignored.
        HudTextDict.Remove(targetGameObj);

        result.ClearText();
        ObjectCache.instance.Recycle(result.gameObject);
    }

    public void ClearText(GameObject targetGameObj)
    {
        if (!HudTextDict.ContainsKey(targetGameObj)) return;

        var result = HudTextDict[targetGameObj];
        result.ClearText();
    }

    public void ClearTextQueue(GameObject targetGameObj)
    {
        if (!HudTextDict.ContainsKey(targetGameObj)) return;

        var result = HudTextDict[targetGameObj];
        result.ClearQueue();
    }

    public void Clear()
    {
        var cache = ObjectCache.instance;
        // Recycles every instance while iterating and empties the map only afterwards, since the
        // dictionary cannot change during foreach.
        foreach (var item in HudTextDict.Values)
        {
            item.ClearText();
            cache.Recycle(item.gameObject);
        }
        HudTextDict.Clear();
    }

    public void AddText(GameObject targetGameObj, object[] pars, Type itemType)
    {
        // Text for a target without a HUDText is dropped; CreateHudText must come first.
        if (!HudTextDict.ContainsKey(targetGameObj)) return;

        var result = HudTextDict[targetGameObj];
        result.AddText(pars, itemType);
    }
}
