/*
 * Static delegate slots through which this code calls UI, sound, effects, loading screens, alerts,
 * localized strings and table loading that other code supplies by assigning them. Every slot
 * starts null, and invoking an unassigned one throws NullReferenceException, so callers need a
 * null check or the ?. operator. The slots are process-wide statics: assigning with = replaces any
 * earlier handler, while += combines handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class SysDelegate
{
    public static System.Action hideFloatHint = null;

    public static System.Action<string> playUISound = null;

    public delegate GameObject PlayFxLocal(string fxFullName, Transform parent, System.Action<GameObject, List<ParticleSystem>> onStart, System.Func<bool> userHalt, System.Action onFinish, bool needPs = false);
    /// <summary>
    /// Declared without an initializer but, as a static reference field, still null until assigned;
    /// the same holds for isLoadShow and loadResRoot.
    /// </summary>
    public static PlayFxLocal playLocalFx;

    /// <summary>
    /// Pointer and input hooks each receive the GameObject involved and a string. OnSelect, OnInput
    /// and OnKey add one bool, string or KeyCode argument.
    /// </summary>
    public static System.Action<GameObject, string> OnHover = null;
    public static System.Action<GameObject, string> OnLeave = null;
    public static System.Action<GameObject, string> OnPress = null;
    public static System.Action<GameObject, string> OnRelease = null;
    public static System.Action<GameObject, string> OnClick = null;
    public static System.Action<GameObject, string> OnSubmit = null;
    public static System.Action<GameObject, string> OnDoubleClick = null;
    public static System.Action<GameObject, string, bool> OnSelect = null;
    public static System.Action<GameObject, string, string> OnInput = null;
    public static System.Action<GameObject, string, KeyCode> OnKey = null;

    //other delegate
    public delegate void ShowAlertView(string title, string content, string canceltitle, System.Action OnCancelClickMethod, string suretitle, System.Action OnSureClickMethod, bool is3DFX = false);
    public static ShowAlertView showAlertView = null;

    public static System.Action showLoading = null;

    public static System.Action hideLoading = null;

    public static System.Action hideLoadAll = null;

    public static System.Action showLoadCollider = null;
    public static System.Action hideLoadCollider = null;

    public static Func<bool> isLoadShow;

    public static Action<bool, int> ShowTopWindowContent = null;
    public static Action HideTopWindow = null;
    public static Func<bool> hasTopWindow = null;

    public static Action<float> onBattleLoading = null;
    public static System.Action hideBattleLoading = null;

    public static Action<bool> showMainScene = null;

    public static System.Action closeBattleCam = null;

    public static Action<bool,int> showShadow = null;
    public static Action hideShadow = null;

    public delegate void ShowWarning(string title, string content, string suretitle, System.Action OnSureClickMethod, bool is3DFX = false);
    public static ShowWarning showWarning = null;

    public static Func<string, string> getLocalStr = null;

    /// <summary>
    /// When callers omit iconSpriteName, the default string is bound at each call site, so changing
    /// it requires recompiling the callers.
    /// </summary>
    public delegate void ShowBuyCountAlertView(string title, string content, int cost, string canceltitle, System.Action OnCancelClickMethod, string suretitle, System.Action OnSureClickMethod, bool is3DFX = false, string iconSpriteName = "ui_com_yuanbao1");
    public static ShowBuyCountAlertView showBuyCountAlertView = null;

    public static Action BindValue = null;
    public static Func<bool> hasNewGuide = null;

    public static Action<UIManager> changeWindow = null;

    /// <summary>
    /// Takes the same table name and decode flag as ResourceManager.LoadResTable.
    /// </summary>
    public delegate ResTableContainer.ResRoot LoadResRoot(string tblName, bool decode);
    public static LoadResRoot loadResRoot;
}
