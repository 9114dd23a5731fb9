/*
 * Base for hero-detail windows that have a main panel, a success panel and a close button. The
 * static Show reuses or instantiates the window's GameObject and returns its T component, adding
 * one if absent. The instance Show then activates the window, layers its panels, stores the hero
 * and update callback, and calls LoadValue for the subclass to fill in. ChangeWuJiang reloads
 * values for another hero without re-showing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WuJiangDetailUIBase<T> : MonoBehaviour where T : UnityEngine.Component
{
    /// <summary>
    /// 基本面板
    /// </summary>
    public UIPanel panel;
    /// <summary>
    /// 升级成功面板
    /// </summary>
    public UIPanel successPanel;
    public OnClickWrapper onCloseBtnClick;

    protected WuJiang wuJiang;

    protected Action onPropUpdate;

    protected virtual void Awake()
    {
        // Relies on containers on the same GameObject: panels[0] is the main panel, panels[1] the
        // success panel, and btns[0] the close button. At least two panels and one button must be
        // listed.
        List<UIPanel> panels = GetComponent<UIPanelContainer>().panels;
        List<OnClickWrapper> btns = GetComponent<OnClickContainer>().onClickWrappers;

        panel = panels[0];
        successPanel = panels[1];
        onCloseBtnClick = btns[0];
    }

    //override
    protected virtual void LoadValue()
    {
    }

    protected virtual void Show(WuJiang wuJ, Action update, int subType = -1)
    {
        gameObject.SetActive(true);
        int depth = SingletonBehaviour<UIController>.instance.CalcDepthOffset();

        MarkChangedHelper.ResetAnchor(gameObject);

        // The main panel sits one below the computed depth, so the success panel, set to the depth
        // itself, layers above it.
        panel.depth = depth - 1;
        panel.gameObject.SetActive(true);

        successPanel.depth = depth;

        this.wuJiang = wuJ;
        this.onPropUpdate = update;

        // wuJiang and onPropUpdate are assigned before this call, so LoadValue overrides can read
        // them.
        LoadValue();

        onCloseBtnClick.onClick = OnCloseBtnClick;
    }

    protected static T Show(GameObject parent, GameObject obj, String prefabName)
    {
        if (obj != null)
        {
            obj.SetActive(true);
        }
        else
        {
            obj = CreateObj(parent, prefabName);
        }

        T comp = obj.GetComponent<T>();

        if (comp == null)
        {
            comp = obj.AddComponent<T>();
        }

        return comp;

    }

    private static GameObject CreateObj(GameObject parent, String prefabName)
    {
        // obj is set only inside the callback passed to CacheAssets, so the returned value is
        // whatever that callback assigned by the time CacheAssets returns, otherwise null.
        GameObject obj = null;
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, "wujiangdetail", null, () =>
        {
            obj = SingletonBehaviour<ObjectCache>.instance.CreateObject(prefabName, true) as GameObject;
            LocalUtils.Utils.MakeRelation(obj, parent, true);
        }, prefabName);

        return obj;
    }

    protected virtual void ChangeWuJiang(WuJiang wuJ)
    {
        wuJiang = wuJ;
        LoadValue();
    }

    protected virtual void OnCloseBtnClick(GameObject sender)
    {
        (SingletonBehaviour<UIController>.instance.uiManager as wujiangdetailUIManager).ClickBackground();
        gameObject.SetActive(false);
    }

    protected void SetPositionX(GameObject obj, float x)
    {
        Vector3 localPos = obj.transform.localPosition;
        obj.transform.localPosition = new Vector3(x, localPos.y, localPos.z);
    }
}
