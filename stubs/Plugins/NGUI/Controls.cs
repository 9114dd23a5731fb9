// Plain stand-in for NGUI (Tasharen Entertainment's UI library): buttons, toggles, sliders, text inputs and the
// EventDelegate lists they call. Setting a slider's or an input's value runs its onChange list, as NGUI does (not
// again while that list is running).
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback callback;

    public EventDelegate(Callback call) { callback = call; }

    public void Execute()
    {
        if (callback != null) callback();
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray()) d.Execute();
    }
}

public class UIButtonColor : MonoBehaviour
{
}

/// <summary>A button takes clicks through its collider: disabling it turns the collider off.</summary>
public class UIButton : UIButtonColor
{
    public bool isEnabled
    {
        get
        {
            Collider c = GetComponent<Collider>();
            return enabled && c != null && c.enabled;
        }
        set
        {
            Collider c = GetComponent<Collider>();
            if (c != null) c.enabled = value;
        }
    }
}

public class UIButtonScale : MonoBehaviour
{
}

public class UIToggle : MonoBehaviour
{
    public bool value;
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public int numberOfSteps;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] float rawValue;

    /// <summary>0..1, snapped to numberOfSteps positions when there are more than one.</summary>
    public float value
    {
        get
        {
            return numberOfSteps > 1 ? (float)System.Math.Round(rawValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : rawValue;
        }
        set
        {
            float before = this.value;
            rawValue = Mathf.Clamp01(value);
            if (before != this.value && current == null)
            {
                current = this;
                try { EventDelegate.Execute(onChange); }
                finally { current = null; }
            }
        }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
    public static UIInput current;

    public UILabel label;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string text = "";

    /// <summary>The typed text; the label shows it.</summary>
    public string value
    {
        get { return text; }
        set
        {
            value = value ?? "";
            if (text == value) return;
            text = value;
            if (label != null) label.text = value;
            if (current == null)
            {
                current = this;
                try { EventDelegate.Execute(onChange); }
                finally { current = null; }
            }
        }
    }
}
