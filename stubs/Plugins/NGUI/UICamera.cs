// Plain stand-in for NGUI (Tasharen Entertainment's UI library): UICamera, the event source, and NGUITools. With no
// screen to raycast, a click is injected on a named object: Click sends OnPress(true), OnPress(false) and OnClick to
// it with SendMessage, as NGUI's UICamera does for a touch on its collider; Drag sends OnPress(true), OnDrag(delta),
// OnPress(false). An object takes clicks when it is active,
// has an enabled collider and its layer is in the event mask of an active UICamera.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum EventType { World, UI }

    public EventType eventType = EventType.UI;
    public LayerMask eventReceiverMask = -1;

    static readonly List<UICamera> cameras = new List<UICamera>();

    void OnEnable() { cameras.Add(this); }
    void OnDisable() { cameras.Remove(this); }

    /// <summary>Sends an NGUI message to the object (no receiver needed).</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Whether a touch on the object would reach it.</summary>
    public static bool IsClickable(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        Collider c = go.GetComponent<Collider>();
        if (c == null || !c.enabled) return false;
        cameras.RemoveAll(k => k == null);
        foreach (UICamera k in cameras)
            if (k.isActiveAndEnabled && (k.eventReceiverMask.value & (1 << go.layer)) != 0) return true;
        return false;
    }

    /// <summary>A touch down and up on the object; false (and nothing sent) when it takes no clicks.</summary>
    public static bool Click(GameObject go)
    {
        if (!IsClickable(go)) return false;
        Notify(go, "OnPress", true);
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
        return true;
    }

    /// <summary>A touch down on the object, a drag by delta (pixels) and the touch up, with no click.</summary>
    public static bool Drag(GameObject go, Vector2 delta)
    {
        if (!IsClickable(go)) return false;
        Notify(go, "OnPress", true);
        Notify(go, "OnDrag", delta);
        Notify(go, "OnPress", false);
        return true;
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    /// <summary>The object and all its children.</summary>
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        for (int i = 0; i < go.transform.childCount; i++) SetLayer(go.transform.GetChild(i).gameObject, layer);
    }

    /// <summary>A copy of the prefab under parent, at its origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>Both ends included.</summary>
    public static int RandomRange(int min, int max)
    {
        if (min == max) return min;
        return Random.Range(min, max + 1);
    }
}
