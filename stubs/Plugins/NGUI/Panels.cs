// Plain stand-in for NGUI (Tasharen Entertainment's UI library): panels, scroll views and grids, in the project's
// modified form (UIGrid.Panel / UIGrid.ScrollView, UIGrid.sortByPos). A panel clips to baseClipRegion (centre x, y,
// size z, w) moved by clipOffset, as the prefab sets it; a scroll view moves its panel's content and reports it
// through onMove; a grid lays its children out in cells.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public int depth;
    public float alpha = 1f;
    public int startingRenderQueue = 3000;
    /// <summary>Clip rectangle in the panel's space: centre (x, y), size (z, w). A zero size clips nothing.</summary>
    public Vector4 baseClipRegion;
    public Vector2 clipOffset;

    bool clipped { get { return baseClipRegion.z > 0f && baseClipRegion.w > 0f; } }

    /// <summary>The clip size, or the screen for a panel that does not clip.</summary>
    public Vector2 GetViewSize()
    {
        return clipped ? new Vector2(baseClipRegion.z, baseClipRegion.w) : new Vector2(Screen.width, Screen.height);
    }

    /// <summary>Whether any part of the widget lies inside the clip rectangle.</summary>
    public bool IsVisible(UIWidget w)
    {
        if (!clipped) return true;
        float cx = baseClipRegion.x + clipOffset.x, cy = baseClipRegion.y + clipOffset.y;
        float hx = baseClipRegion.z / 2f, hy = baseClipRegion.w / 2f;
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (Vector3 c in w.worldCorners)
        {
            Vector3 p = transform.InverseTransformPoint(c);
            minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
            minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
        }
        return maxX > cx - hx && minX < cx + hx && maxY > cy - hy && minY < cy + hy;
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public OnDragNotification onMove;
    public bool disableDragIfFits;
    public Vector2 relativePositionOnReset = Vector2.zero;
    Vector3 startPosition;
    Vector2 startClipOffset;

    void Awake()
    {
        startPosition = transform.localPosition;
        UIPanel p = panel;
        if (p != null) startClipOffset = p.clipOffset;
    }

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    /// <summary>Moves the content; the panel's clip moves the other way so the view stays in place.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition = transform.localPosition + relative;
        UIPanel p = panel;
        if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
        if (onMove != null) onMove();
    }

    /// <summary>Back to where the content started.</summary>
    public void ResetPosition()
    {
        UIPanel p = panel;
        Vector2 clip = p != null ? p.clipOffset : startClipOffset;
        MoveRelative(new Vector3(clip.x - startClipOffset.x, clip.y - startClipOffset.y, 0f));
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    /// <summary>Lays children out in the order of their current positions (else in child order).</summary>
    public bool sortByPos = true;

    public UIPanel Panel { get { return FindInParents<UIPanel>(); } }
    public UIScrollView ScrollView { get { return FindInParents<UIScrollView>(); } }

    T FindInParents<T>() where T : Component
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>Row by row (Horizontal) or column by column (Vertical), maxPerLine cells a line (0: one line).</summary>
    public void Reposition()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        if (sortByPos)
        {
            bool h = arrangement == Arrangement.Horizontal;
            list.Sort((a, b) => {
                Vector3 pa = a.localPosition, pb = b.localPosition;
                int c = h ? pb.y.CompareTo(pa.y) : pa.x.CompareTo(pb.x);
                return c != 0 ? c : (h ? pa.x.CompareTo(pb.x) : pb.y.CompareTo(pa.y));
            });
        }
        int x = 0, y = 0;
        foreach (Transform t in list)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
    }
}
