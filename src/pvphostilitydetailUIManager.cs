using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows an opponent from the hostility list: DoInitShow reads the PvP state and the opponent,
/// caches assets, then loads the 3D scene and fills the values. The challenge and formation buttons
/// are enabled only while attempts remain, and the opponent's generals are loaded in DoShow3D.
/// </summary>
public class pvphostilitydetailUIManager : PVPPlayerDetailBaseUIManager
{
    const string groupName = "PVPHostility";

    public UIButton formationBtn;
    public UIButton tiaozhanBtn;

    protected override void InitOther()
    {
        base.InitOther();

        List<UIButton> buttons = GetComponent<UIButtonContainer>().buttons;

        formationBtn = buttons[0];
        tiaozhanBtn = buttons[1];
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // pars[0] must be PVPInfo and pars[1] a Hostility.
        pvpInfo = (PVPInfo)pars[0];
        oppInfo = ((Hostility)pars[1]).oppInfo;

        var assets = new List<string>();
        CheckAssets(assets);

        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () =>
            {
                SingletonBehaviour<UI3DHelper>.instance.Load3DSence(SceneName, LightMapTime);
                LoadValue();

                if (onFinished != null)
                    onFinished();
            }, assets.ToArray());
    }

    /// <summary>
    /// A leaveCount of zero disables both buttons.
    /// </summary>
    void LoadValue()
    {
        fight.text = oppInfo.fight.ToString();
        ButtonHelper.SetButtonActive(formationBtn, pvpInfo.leaveCount > 0, false);
        ButtonHelper.SetButtonActive(tiaozhanBtn, pvpInfo.leaveCount > 0, false);
    }

    /// <summary>
    /// After a reload the window closes rather than refreshing.
    /// </summary>
    public override void AfterReloadValue()
    {
        OnCloseBtnClick(gameObject);
    }

    protected override void DoShow3D()
    {
        base.DoShow3D();
        LoadWuJiangs(oppInfo.wuJiangs);
    }
}
