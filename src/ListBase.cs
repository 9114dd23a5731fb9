/*
 * Scroll list base that wires each cell's detail and button click wrappers to list-level callbacks
 * and applies a shared button title. BindValue connects a cell's wrappers to OnDetailClickEvent
 * and OnBtnClickEvent and then assigns the value. A click finds the owning ListItemBase<T>, asks
 * it whether the click is allowed, and forwards the cell's value to the assigned Action.
 * UpdateValue and IsVisible locate the cell that holds a given value.
 */
using LocalUtils;
using System;
using UnityEngine;

public class ListBase<T> : ScrollList<T>
{

    private Action<T> onDetailClick;

    public Action<T> OnDetailClick
    {
        get
        {
            return onDetailClick;
        }
        set
        {
            this.onDetailClick = value;
        }
    }


    private Action<T> onBtnClick;
    public Action<T> OnBtnClick
    {
        get
        {
            return onBtnClick;
        }
        set
        {
            this.onBtnClick = value;
        }
    }

    private string btnTitle;
    public string BtnTitle
    {
        get
        {
            return this.btnTitle;
        }
        set
        {
            this.btnTitle = value;
        }
    }

    /// <summary>
    /// Rebinds only the first cell whose value Equals val, so the cell redraws with the new state.
    /// If no cell matches, nothing changes.
    /// </summary>
    public void UpdateValue(T val)
    {
        for (var i = 0; i < this.Items.Length; ++i)
        {
            var scp = Utils.FindInParents<ListItemBase<T>>(this.Items[i]);
            if (scp.Value.Equals(val))
            {
                BindValue(val, this.Items[i]);
                break;
            }
        }
    }

    protected virtual void DoOnDetailClick(ListItemBase<T> script)
    {
        if (onDetailClick != null)
        {
            onDetailClick(script.Value);
        }
    }

    /// <summary>
    /// The sender may be a child widget, so the cell script is found by walking up the parents.
    /// CanClickDetail lets a cell veto the click before the callback runs.
    /// </summary>
    void OnDetailClickEvent(GameObject sender)
    {
        var script = Utils.FindInParents<ListItemBase<T>>(sender);
        if (script.CanClickDetail())
        {
            DoOnDetailClick(script);
        }
    }

    /// <summary>
    /// Does nothing when no callback is assigned, so lists without a button handler ignore clicks.
    /// </summary>
    protected virtual void DoOnBtnCheck(ListItemBase<T> script)
    {
        if (onBtnClick != null)
        {
            onBtnClick(script.Value);
        }
    }

    void OnBtnClickEvent(GameObject sender)
    {
        var script = Utils.FindInParents<ListItemBase<T>>(sender);
        if (script.CanClickBtn())
        {
            DoOnBtnCheck(script);
        }
    }

    /// <summary>
    /// Returns the first item GameObject whose cell value Equals val, or null when none matches.
    /// </summary>
    private GameObject FindObjOfVal(T val)
    {
        for (var i = 0; i < items.Count; i++)
        {
            var child = items[i].GetComponent<ListItemBase<T>>();
            if (child.Value.Equals(val))
            {
                return items[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns false when no cell holds the value; otherwise it defers to the base visibility check
    /// for that object.
    /// </summary>
    protected bool IsVisible(T val)
    {
        var obj = FindObjOfVal(val);
        if (obj == null)
        {
            return false;
        }
        return IsVisible(obj);
    }

    /// <summary>
    /// Handlers are wired before Value is set, so the cell's DoBindValue runs after its clicks are
    /// connected. An empty or null btnTitle leaves the cell's existing button text unchanged.
    /// </summary>
    protected override void BindValue(T val, GameObject obj)
    {
        var scp = obj.GetComponent<ListItemBase<T>>();
        if (scp.onDetailClick != null)
        {
            scp.onDetailClick.onClick = OnDetailClickEvent;
        }
        if (scp.onBtnClick != null)
        {
            scp.onBtnClick.onClick = OnBtnClickEvent;
        }

        if (!String.IsNullOrEmpty(btnTitle))
        {
            scp.BtnTitle = btnTitle;
        }

        scp.Value = val;
    }
}
