/*
 * Shows floating text items above one target in order: AddText creates an item and queues it, and
 * Update releases the front of the queue no sooner than minDt seconds after the previous one, then
 * moves the shown items each frame until they report they should hide. Items are positioned from
 * startPos, a screen point computed from the target on the latest AddText, and CalcPos also hides
 * or shows the shown items as the target leaves or enters the game camera's view. The object
 * switches itself off once nothing is shown or queued, and AddText switches it back on.
 */
using System;
using System.Collections.Generic;
using LocalUtils;
using UnityEngine;

public class HUDText : MonoBehaviour {
    /// <summary>
    /// Minimum gap in seconds between two queued texts appearing; e.g. three texts added in one
    /// frame appear about 0, 0.3 and 0.6 seconds apart.
    /// </summary>
    public const float minDt = 0.3f;

    protected class Entry {
        public HudTextItemBase script;
        /// <summary>
        /// Arguments for Show, held only while the entry waits and set to null once shown.
        /// </summary>
        public object[] pars;
    }

    private List<Entry> mList = new List<Entry>();
    private Queue<Entry> waitQueue = new Queue<Entry>();
    private Transform target;

    [HideInInspector]
    public Camera gameCamera;
    [HideInInspector]
    public Camera uiCamera;

    public bool disableIfInvisible = true;
    private bool mIsVisible = false;

    private Vector3 lastPos;

    private int count;

    private string textItemName;
    private float height;
    private float TextOffset;
    private float lastTime = 0f;

    private Vector3 startPos;

    private void RecycleChildren()
    {
        var cache = ObjectCache.instance;
        for (var num = transform.childCount - 1; num >= 0; num--)
        {
            cache.Recycle(transform.GetChild(num).gameObject);
        }
    }

    public void ClearText()
    {
        waitQueue.Clear();
        RecycleChildren();
    }

    public void ClearQueue()
    {
        waitQueue.Clear();
    }

    /// <summary>
    /// Drops every queued and shown item and resets lastTime to 0, so the first text after binding
    /// can appear on the first frame where Time.time is at least minDt.
    /// </summary>
    public void BindGameObject(Camera targetCamera, Camera hudCamera, string textName, float height, float textOffset)
    {
        gameCamera = targetCamera;
        uiCamera = hudCamera;

        RecycleChildren();
        waitQueue.Clear();
        mList.Clear();

        textItemName = textName;
        this.height = height;
        this.TextOffset = textOffset;
        lastTime = 0f;
    }

    private Entry Create(Type itemType)
    {
        // Without a bound item name nothing can be created, and AddText then queues nothing.
        if (string.IsNullOrEmpty(textItemName))
        {
            return null;
        }

        var p = new Entry();
        var obj = (GameObject)ObjectCache.instance.CreateObject(textItemName);
        obj.MakeRelation(gameObject);
        // Reuses the item type's component on the cached object if present, else adds it.
        p.script = (HudTextItemBase)(obj.GetComponent(itemType) ?? obj.AddComponent(itemType));

        p.script.owner = this;

        return p;
    }

    private void Delete(Entry ent)
    {
        mList.Remove(ent);
        ObjectCache.instance.Recycle(ent.script.gameObject);
    }

    public void AddText(object[] pars, Type itemType)
    {
        if (!enabled) return;

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        bool vis;
        // Every shown item is laid out from this position, so each new text moves the anchor for
        // all of them; this needs Target and both cameras set.
        startPos = CalcPos(out vis);

        var t = Create(itemType);
        if (t == null) return;
        t.script.gameObject.transform.localPosition = new Vector3(0, TextOffset, 0);
        t.pars = pars;
        waitQueue.Enqueue(t);
    }

    private void Update()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        float dt = Time.time;

        if (waitQueue.Count > 0)
        {
            var front = waitQueue.Peek();

            if (dt - lastTime >= minDt)
            {
                lastTime = dt;
                front.script.StartTime = dt;
                front.script.Show(front.pars);
                front.pars = null;

                mList.Add(front);
                waitQueue.Dequeue();
            }
        }

        for (var i = mList.Count - 1; i >= 0; i--)
        {
            var entry = mList[i];
            if (entry.script.ShouldHide(dt))
            {
                // Once any shown text expires, texts still waiting are dropped rather than shown
                // late.
                ClearQueue();
                Delete(entry);
            }
            else
            {
                entry.script.UpdatePos(startPos, TextOffset, dt);
            }
        }

        if (gameObject.activeSelf && mList.Count == 0 && waitQueue.Count == 0)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        for (var i = mList.Count - 1; i >= 0; i--)
        {
            var entry = mList[i];
            if (entry.script != null) entry.script.enabled = false;
            else mList.RemoveAt(i);
        }

        waitQueue.Clear();
    }

    private Vector3 CalcPos(out bool isVisible)
    {
        var pos = target.position;
        pos.y = height;
        pos = gameCamera.WorldToViewportPoint(pos);

        // A perspective camera maps points behind it to z <= 0, which count as invisible; an
        // orthographic one only checks the 0..1 viewport range, and disableIfInvisible set to
        // false makes both visible.
        if (!gameCamera.isOrthoGraphic)
        {
            if (pos.z > 0f)
            {
                isVisible = (!disableIfInvisible || ((pos.x > 0f && pos.x < 1f) && (pos.y > 0f && pos.y < 1f)));
            }
            else
            {
                isVisible = false;
            }
        }
        else
        {
            isVisible = (!disableIfInvisible || ((pos.x > 0f && pos.x < 1f) && (pos.y > 0f && pos.y < 1f)));
        }

        // Toggle the visibility
        if (mIsVisible != isVisible)
        {
            SetVisible(isVisible);
        }

        pos = uiCamera.ViewportToWorldPoint(pos);

        var scale = ScaleManager.instance.Scale;

        // Divides by the UI scale and floors to whole units, e.g. x 123.7 with scale 1 gives 123.
        pos.x = Mathf.FloorToInt(pos.x / scale);
        pos.y = Mathf.FloorToInt(pos.y / scale);
        pos.z = 0f;

        return pos;
    }

    public Transform Target
    {
        set
        {
            target = value;
        }

        get
        {
            return target;
        }
    }

    public int activeCnt
    {
        get { return mList.Count; }
    }

    private void Start()
    {
        if (target != null)
        {
            // Toggle the visibility
            SetVisible(false);
        }
        else
        {
            Debug.LogError("Expected to have 'target' set to a valid transform", this);
            // Without a target CalcPos cannot run, so the component disables itself and AddText
            // then ignores calls.
            enabled = false;
        }
    }

    /// <summary>
    /// Cache the activeSelf so we don't set it redundantly (GC costs)
    /// </summary>
    private void SetVisible(bool val)
    {
        mIsVisible = val;
        int i = 0;
        for (int cnt = mList.Count; i < cnt; ++i)
        {
            var item = mList[i].script.gameObject;
            item.SetActive(val);
        }
    }
}
