/*
 * Builds the bottom tab bar for the activity screens. It wires eight buttons and enables each one
 * by comparing the player's level with an unlock level from SysInfo. It then highlights the tab
 * for the current activity, shows per-tab hint markers and plays the selected tab's effect.
 * Callers use the static Show, which loads the prefab asynchronously, attaches this component and
 * runs DoEnable. Each tab click ignores the window already open, shows a floating message with the
 * unlock level when the player's level is too low, and otherwise switches windows through the
 * shared UI manager.
 */
using System;
using UnityEngine;
using Core.Module;
using LocalUtils;

public class HuoDongBottomView : MonoBehaviour {
    public ButtonList bottomList;
    public GameObject hengSaoObj;
    public GameObject alwaysAttackObj;
    public GameObject qunXiongObj;
    public GameObject moWangObj;
    public GameObject huBaoObj;
    public GameObject tongTianObj;
    public GameObject wangZheObj;
    public GameObject homeObj;
    /// <summary>
    /// Effect on the highlighted tab. ShowSelectedObj sets it; it stays null when no tab matches
    /// the current type or when the tab has no UI3DFX.
    /// </summary>
    private UI3DFX fx;

    void Awake() {
        // Container order is fixed: objects 0–7 are the tab buttons in the order assigned below,
        // and button list 0 is the bar driven by DoEnable.
        var objs = GetComponent<GameObjectContainer>().pars;
        var buttonList = GetComponent<ButtonListContainer>().buttonLists;

        bottomList = buttonList[0];
        hengSaoObj = objs[0];
        alwaysAttackObj = objs[1];
        qunXiongObj = objs[2];
        moWangObj = objs[3];
        huBaoObj = objs[4];
        tongTianObj = objs[5];
        wangZheObj = objs[6];
        homeObj = objs[7];
        hengSaoObj.GetComponent<OnClickWrapper>().onClick = OnhengsaoClick;
        // The alwaysAttack button is the one named LiLian, so its click handler, its level check
        // and its ForeachEnable case all use the LiLian unlock level.
        alwaysAttackObj.GetComponent<OnClickWrapper>().onClick = OnLiLianClick;
        qunXiongObj.GetComponent<OnClickWrapper>().onClick = OnqunxiongClick;
        moWangObj.GetComponent<OnClickWrapper>().onClick = OnmowangClick;
        huBaoObj.GetComponent<OnClickWrapper>().onClick = OnhubaoClick;
        tongTianObj.GetComponent<OnClickWrapper>().onClick = OnTongTianClick;
        wangZheObj.GetComponent<OnClickWrapper>().onClick = OnWangZheClick;
        homeObj.GetComponent<OnClickWrapper>().onClick = OnHomeClick;
    }

    public static void Show(GameObject parent, EHuoDongType huodongType) {
        // The prefab is created only inside the completion callback of the "rule" asset group, so
        // Show can return before the bar exists.
        ObjectCache.instance.CacheAssets(false, "rule", null, () => {
            var go = ObjectCache.instance.CreateObject("huodongbottom", false) as GameObject;
            Utils.MakeRelation(go, parent, true);
            go.SetActive(true);
            // The object is already active here, so Awake runs during AddComponent and fills the
            // fields before view.Show uses them.
            HuoDongBottomView view = go.AddComponent<HuoDongBottomView>();
            view.Show(huodongType);
        }, new string[] { "huodongbottom" });

    }

    void Show(EHuoDongType curType) {
        DoEnable(curType);
    }

    void DoEnable(EHuoDongType curType) {
        // Player and system info are read once here and captured by the predicate below.
        PlayerInfo info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        //  底部按钮
        bottomList.ForeachEnable((string btnName) => {


            // Example: with unlockMoWangLevel 25, "MoWang" yields false at level 20 and true at
            // level 25.
            switch (btnName) {
                case "HengSao": {
                        return info.Level >= sysInfo.huodongLevel ? true : false;
                    }
                case "QunXiong": {
                        return info.Level >= sysInfo.unLockQunXiongLevel ? true : false;
                    }
                case "LiLian": {
                        return info.Level >= sysInfo.unlockLilianLevel ? true : false;
                    }
                case "MoWang": {
                        return info.Level >= sysInfo.unlockMoWangLevel ? true : false;
                    }
                case "HuBao": {
                        return info.Level >= sysInfo.unLockHuBaoLevel ? true : false;
                    }
                case "TongTian": {
                        return info.Level >= sysInfo.unlockTongTianLevel ? true : false;
                    }
                case "WangZhe": {
                        return info.Level >= sysInfo.unlockWangZheLevel ? true : false;
                    }
            }
            // Names without a case, such as the home button's, yield true, so that button has no
            // level gate.
            return true;
        }, () => {
            // ShowSelect must run before the effect check, because ShowSelect is what sets fx to
            // the selected tab's effect. The effect is started only when it exists and is not
            // already playing.
            ShowSelect(curType);
            LoadHint();
            if (fx != null) {
                if (!fx.IsPlaying) {
                    fx.Play();
                }
            }
        });
    }

    void ShowSelect(EHuoDongType curType) {
        // The checks are independent ifs, so a type with no matching tab highlights nothing and
        // leaves fx unchanged.
        if (curType == EHuoDongType.HengSao) {
            ShowSelectedObj(hengSaoObj);
        }

        if (curType == EHuoDongType.AlwaysAttack) {
            ShowSelectedObj(alwaysAttackObj);
        }

        if (curType == EHuoDongType.QunXiong) {
            ShowSelectedObj(qunXiongObj);
        }

        if (curType == EHuoDongType.MoWang) {
            ShowSelectedObj(moWangObj);
        }

        if (curType == EHuoDongType.HuBao) {
            ShowSelectedObj(huBaoObj);
        }

        if (curType == EHuoDongType.TongTian) {
            ShowSelectedObj(tongTianObj);
        }

        if (curType == EHuoDongType.WangZhe) {
            ShowSelectedObj(wangZheObj);
        }
    }

    void ShowSelectedObj(GameObject obj) {
        fx = obj.GetComponent<UI3DFX>();
        // Takes the second UISprite and the first UILabel found under the tab, so the order of the
        // tab's children decides which widgets change. A tab with fewer than two sprites would
        // throw.
        var sprite = obj.GetComponentsInChildren<UISprite>()[1];
        var label = obj.GetComponentsInChildren<UILabel>()[0];
        sprite.spriteName = "ui_main_xiatubiao2";
        // On a 0–255 scale, the selected label tint is about RGB 255, 235, 156.
        label.color = new Color(1, 0.92156863f, 0.6117647f);
    }

    bool HengSaoHint() {
        return SingletonBehaviour<HttpWrapper>.instance.HasHengSao();
    }

    bool AlwaysAttackHint() {
        return SingletonBehaviour<HttpWrapper>.instance.HasAlwaysAttack();
    }

    bool QunXiongHint() {
        return SingletonBehaviour<HttpWrapper>.instance.HasQunXiong();
    }

    bool MoWangHint() {
        return SingletonBehaviour<HttpWrapper>.instance.HasMoWang();
    }

    bool HuBaoHint() {
        return SingletonBehaviour<HttpWrapper>.instance.HasHuBao();
    }

    bool TongTianHint() {
        return SingletonBehaviour<HttpWrapper>.instance.HasTongTian();
    }

    bool WangZheHint() {
        return SingletonBehaviour<HttpWrapper>.instance.HasWangZhe();
    }

    /// <summary>
    /// The hint predicate runs only when the marker exists, and its result sets the marker's
    /// visibility directly.
    /// </summary>
    void LoadHintItem(GameObject hintObj, Func<bool> hintable) {
        if (hintObj != null) {
            hintObj.SetActive(hintable());
        }
    }

    void LoadHint() {
        // Child 0 of every tab is its hint marker; the home button gets none.
        LoadHintItem(hengSaoObj.transform.GetChild(0).gameObject, HengSaoHint);
        LoadHintItem(alwaysAttackObj.transform.GetChild(0).gameObject, AlwaysAttackHint);
        LoadHintItem(qunXiongObj.transform.GetChild(0).gameObject, QunXiongHint);
        LoadHintItem(moWangObj.transform.GetChild(0).gameObject, MoWangHint);
        LoadHintItem(huBaoObj.transform.GetChild(0).gameObject, HuBaoHint);
        LoadHintItem(tongTianObj.transform.GetChild(0).gameObject, TongTianHint);
        LoadHintItem(wangZheObj.transform.GetChild(0).gameObject, WangZheHint);
    }

    protected virtual void OnHomeClick( UnityEngine.GameObject sender ){
        // Declared protected virtual so a subclass can replace the home action. The base version
        // returns home through the UI manager.
        SingletonBehaviour<UIController>.instance.uiManager.ReturnHome(SingletonBehaviour<UIController>.instance.uiManager.gameObject, null);
    }

    void OnLiLianClick(GameObject sender) {
        // The UI manager object's name is compared with the target window name, so clicking the
        // tab of the window already open does nothing.
        if (SingletonBehaviour<UIController>.instance.uiManager.gameObject.name.Equals("ui_win_alwaysattack")) {
            return;
        }

        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < sysInfo.unlockLilianLevel) {
            // The localized text is used as a format string, with the unlock level as its only
            // argument.
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("lilianUnlock"), sysInfo.unlockLilianLevel), true);
            return;
        }

        // This switch passes null and false explicitly, as the WangZhe handler also does. The
        // other tabs call the two-argument form.
        SingletonBehaviour<UIController>.instance.uiManager.ChangeWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_alwaysattack", null, false);
    }

    void OnhengsaoClick(GameObject sender) {
        if (SingletonBehaviour<UIController>.instance.uiManager.gameObject.name.Equals("ui_win_hengsao")) {
            return;
        }
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        // HengSao is gated by huodongLevel rather than a tab-specific unlock field, matching its
        // ForeachEnable case.
        if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < sysInfo.huodongLevel) {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("hengsaoClick"), sysInfo.huodongLevel), true);
            return;
        }
        // Every tab handler follows the same order: the same-window check first, then the level
        // gate, then the window change.
        SingletonBehaviour<UIController>.instance.uiManager.ChangeWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_hengsao");
    }

    void OnqunxiongClick(GameObject sender) {
        if (SingletonBehaviour<UIController>.instance.uiManager.gameObject.name.Equals("ui_win_qunxiong")) {
            return;
        }

        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < sysInfo.unLockQunXiongLevel) {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("qunxiongClick"), sysInfo.unLockQunXiongLevel), true);
            return;
        }
        SingletonBehaviour<UIController>.instance.uiManager.ChangeWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_qunxiong");
    }

    void OnmowangClick(GameObject sender) {
        if (SingletonBehaviour<UIController>.instance.uiManager.gameObject.name.Equals("ui_win_mowang")) {
            return;
        }

        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < sysInfo.unlockMoWangLevel) {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("mowangClick"), sysInfo.unlockMoWangLevel), true);
            return;
        }
        SingletonBehaviour<UIController>.instance.uiManager.ChangeWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_mowang");
    }


    void OnhubaoClick(GameObject sender) {
        if (SingletonBehaviour<UIController>.instance.uiManager.gameObject.name.Equals("ui_win_hubao")) {
            return;
        }

        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < sysInfo.unLockHuBaoLevel) {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("hubaoClick"), sysInfo.unLockHuBaoLevel), true);
            return;
        }
        SingletonBehaviour<UIController>.instance.uiManager.ChangeWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_hubao");
    }

    void OnTongTianClick(GameObject sender) {
        if (SingletonBehaviour<UIController>.instance.uiManager.gameObject.name.Equals("ui_win_tongtian")) {
            return;
        }

        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < sysInfo.unlockTongTianLevel) {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("tongtianClick"), sysInfo.unlockTongTianLevel), true);
            return;
        }
        SingletonBehaviour<UIController>.instance.uiManager.ChangeWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_tongtian");
        return;
    }

    void OnWangZheClick(GameObject sender) {
        if (SingletonBehaviour<UIController>.instance.uiManager.gameObject.name.Equals("ui_win_wangzhe")) {
            return;
        }
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < sysInfo.unlockWangZheLevel) {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("wangzheClick"), sysInfo.unlockWangZheLevel), true);
            return;
        }
        SingletonBehaviour<UIController>.instance.uiManager.ChangeWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_wangzhe", null, false);
    }
}
