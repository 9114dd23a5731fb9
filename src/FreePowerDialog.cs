/*
 * Shows a speech bubble over a unit with its name and a dialog line for a given day. Once
 * resp.timesup is set, the bubble glows and a click runs the supplied action.
 */
using UnityEngine;
using System;

public class FreePowerDialog : HudTitleBase
{
    public UILabel lbName;
    public UILabel text;
    public UI3DFX fx;
    public OnClickWrapper onClickWrapper;

    private Action<GameObject> doAction;
    private FreePowerResp resp;
    private string wujiangName;

    private void Awake()
    {

        var labels = GetComponent<UILabelContainer>().labels;
        var fxs = GetComponent<UI3DFxContainer>().ui3dFx;
        var clickWrappers = GetComponent<OnClickContainer>().onClickWrappers;
        followTarget = false;
        updateFrameCount = 2;

        lbName = labels[0];
        text = labels[1];
        fx = fxs[0];
        onClickWrapper = clickWrappers[0];
    }

    /// <summary>
    /// Returning false keeps the bubble shown regardless of time.
    /// </summary>
    protected override bool isShouldHide(float time)
    {
        return false;
    }

    /// <summary>
    /// pars order: click action, FreePowerResp, unit name, day number; the casts throw if the types
    /// differ.
    /// </summary>
    protected override void DoBindValue(object[] pars)
    {
        doAction = (Action<GameObject>)pars[0];
        resp = (FreePowerResp)pars[1];
        wujiangName = (string)pars[2];
        int day = (int)pars[3];

        // The handler is cleared when time is not up, so one left over from an earlier bind cannot
        // fire.
        if (resp.timesup)
            onClickWrapper.onClick = DoActionClick;
        else
            onClickWrapper.onClick = null;

        string drop = DropHelper.DropTitle(wujiangName);
        lbName.text = drop;

        // Dialog lookup uses the drop title, not the raw name, so the table's wujiang column must
        // hold titles.
        text.text = SingletonScriptable<FreePowerDialogManager>.instance.CheckSayContent(drop, day);
    }

    protected override void DoUpdateValue(object[] pars)
    {
        // Reads the resp stored by DoBindValue, so the glow follows any timesup change made to
        // that same object.
        if (resp.timesup)
        {
            if (!fx.IsPlaying)
                fx.Play(null);
        }
        else
        {
            fx.Stop();
        }
    }

    private void DoActionClick(GameObject obj)
    {
        doAction(obj);
    }
}
