/*
 * Base for pooled floating text items. Show records the battle camera position and activates the
 * item. UpdatePos places it at a start position plus a subclass offset, and ShouldHide ends it on
 * subclass timeout or camera movement. Callers must set StartTime, since every time passed to
 * subclasses is measured from it.
 */
using System;
using UnityEngine;
using LocalUtils.Animations;
public class HudTextItemBase : MonoBehaviour
{
    public HUDText owner
    {
        get;
        set;
    }

    private float startTime;


    public float StartTime
    {
        get
        {
            return startTime;
        }
        set
        {
            startTime = value;
        }
    }
    private Vector3 startPos;
    private Vector3 cameraPos;
    private bool isFirst = true;
    public void Show(object[] pars)
    {
        this.isFirst = true;
        cameraPos = SingletonBehaviour<BattleCamera>.instance.CurrentCameraPos;
        LocalUtils.Utils.SetActive(gameObject, true);
        DoShow(pars);
        RefreshFont();
    }

    public virtual void RefreshFont()
    {
        
    }

    public void UpdatePos(Vector3 pos, float textOffset, float time)
    {       
        if(isFirst)
        {
            // The anchor is captured only on the first update after Show or UpdateValue, so later
            // moves of the source do not drag the text.
            startPos = pos;
        }            
        Vector3 newPos = startPos + new Vector3(0, textOffset, 0) + DoCalcOffset(time - startTime);
        this.transform.localPosition = newPos;
        DoUpdateOthers(time-startTime);
        isFirst = false;
    }

    protected virtual void DoUpdateOthers(float time)
    {

    }
    protected virtual Vector3 DoCalcOffset(float time)
    {
        return Vector3.zero;
    }

    protected virtual bool isShouldHide(float time)
    {
        return false;
    }

    public bool ShouldHide(float time)
    {
        Vector3 pos = SingletonBehaviour<BattleCamera>.instance.CurrentCameraPos;
        // Any camera move beyond 0.5, as LocalUtils.Utils.Equals judges it, hides the item.
        return isShouldHide(time - startTime)||!LocalUtils.Utils.Equals(pos, cameraPos,0.5f);
    }

    public void Hide()
    {
        LocalUtils.Utils.SetActive(gameObject, false);
    }

    public void UpdateValue(object[] pars)
    {
        // Re-arming the anchor and re-running DoShow lets a visible item take new values;
        // RefreshFont is not called here.
        isFirst = true;
        DoShow(pars);
    }

    protected virtual void DoShow(object[] pars)
    {
        
    }

    public int depth
    {
        set
        {
            SetDepth(value);
        }
    }

    protected virtual void SetDepth(int val)
    {
        
    }
}
