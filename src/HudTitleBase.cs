/*
 * Timing and placement rules for a HUD title, driven by HudTitle each frame. Binding or updating
 * arms isFirst, which suppresses hiding and forces one placement.
 */
using System;
using UnityEngine;

public class HudTitleBase : MonoBehaviour
{

    public bool followTarget = false;
    public int updateFrameCount = 2;
    private int count = 0;
    private float lastTime;

    public float LastTime
    {
        get
        {
            return lastTime;
        }
        set
        {
            lastTime = value;
        }
    }
    private bool isFirst = true;
    private Vector3 targetPos = Vector3.zero;

    public void AfterUpdatePos(Vector3 pos)
    {
        this.targetPos = pos;
    }
    public bool ShouldHide(Vector3 pos,float time)
    {
        // Hides on subclass timeout since LastTime, or when the projected position drifts more
        // than 10 from where the title was last placed.
        return (!isFirst) && (isShouldHide(time - lastTime)||!LocalUtils.Utils.Equals(pos,targetPos,10f));
    }

    protected virtual bool isShouldHide(float time)
    {
        return false;
    }

    public bool ShouldUpdatePos()
    {
        bool rst=(isFirst || (followTarget && isShouldUpdate()));
        isFirst = false;
        return rst;
    }

    protected virtual bool isShouldUpdate()
    {
        // With updateFrameCount 2, calls 1 to 4 return false, true, false, true. The value must
        // not be zero, since % 0 throws.
        count++;
        return count % updateFrameCount == 0;
    }
    public void BindValue(object[] pars)
    {
        this.isFirst = true;
        this.count = 0;
        DoBindValue(pars);
    }

    protected virtual void DoBindValue(object[] pars)
    {
        
    }

    protected virtual void DoUpdateValue(object[] pars)
    {

    }

    public void UpdateValue(object[] pars)
    {
        this.isFirst = true;
        DoUpdateValue(pars);
    }
}
