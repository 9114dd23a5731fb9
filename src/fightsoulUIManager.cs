/*
 * Fight-soul page of the WuJiangDetailUIBase window. Awake adds a FightSoulScriptItem to each of
 * pars 0-4. LoadValue binds each slot to the soul whose pos matches its index, using the unlock
 * level from SysInfo. Clicking a slot below that level shows a FloatView message; otherwise it
 * opens ui_win_eatsoul with the wuJiang, the slot and a refresh callback. The equip button calls
 * equipFightSoulOne, and on success the page rebinds all slots and calls onPropUpdate.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class fightsoulUIManager : WuJiangDetailUIBase<fightsoulUIManager> {
    public List<FightSoulScriptItem> fightSoulItems;
    public OnClickWrapper onEquipBtnClick;
    protected override void Awake() {
        base.Awake();

        List<OnClickWrapper> onClicks = GetComponent<OnClickContainer>().onClickWrappers;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;

        // The list order is the slot position that LoadFightSoul uses, so pars 0-4 map to slots
        // 0-4.
        fightSoulItems = new List<FightSoulScriptItem> {
			pars[0].AddComponent<FightSoulScriptItem>(),
            pars[1].AddComponent<FightSoulScriptItem>(),
            pars[2].AddComponent<FightSoulScriptItem>(),
            pars[3].AddComponent<FightSoulScriptItem>(),
            pars[4].AddComponent<FightSoulScriptItem>()
		};

        //equipButton
        onEquipBtnClick = onClicks[1];
        

    }

    protected override void Show(WuJiang wuJ, Action update, int subType = -1) {
        // Hooks the equip button before the base Show runs, and passes subType -1 whatever the
        // caller gave.
        onEquipBtnClick.onClick = OnEquipBtnClick;
        base.Show(wuJ, update, -1);
    }

    /// <summary>
    /// Hides the base static Show: it gets the ui_win_fightsoul window from the base helper, then
    /// runs the instance Show.
    /// </summary>
    public static new GameObject Show(GameObject parent, GameObject obj, WuJiang wuJ, Action update) {
        fightsoulUIManager winMgr = WuJiangDetailUIBase<fightsoulUIManager>.Show(parent, obj, "ui_win_fightsoul");
        winMgr.Show(wuJ, update, -1);
        return winMgr.gameObject;
    }

    public static void ChangeWuJiang(GameObject obj, WuJiang wuJ) {
        // obj must carry a fightsoulUIManager, or winMgr is null and the next line throws.
        fightsoulUIManager winMgr = obj.GetComponent<fightsoulUIManager>();
        winMgr.ChangeWuJiang(wuJ);
    }

    protected override void LoadValue() {
        // Base values load first, then the five slots are rebound.
        base.LoadValue();
        LoadFightSoul();
    }

    void LoadFightSoul() {
        SysInfo s = HttpWrapper.instance.SysInfo;
        // Each slot gets its fixed position and the matching SysInfo unlock level, for example
        // slot 2 with fightSoul2Level.
        fightSoulItems[0].BindValue(DoFightSoulClick, findFightSoul(wuJiang.fightSouls, 0), 0, s.fightSoul0Level);
        fightSoulItems[1].BindValue(DoFightSoulClick, findFightSoul(wuJiang.fightSouls, 1), 1, s.fightSoul1Level);
        fightSoulItems[2].BindValue(DoFightSoulClick, findFightSoul(wuJiang.fightSouls, 2), 2, s.fightSoul2Level);
        fightSoulItems[3].BindValue(DoFightSoulClick, findFightSoul(wuJiang.fightSouls, 3), 3, s.fightSoul3Level);
        fightSoulItems[4].BindValue(DoFightSoulClick, findFightSoul(wuJiang.fightSouls, 4), 4, s.fightSoul4Level);
    }

    /// <summary>
    /// Linear search that returns the first soul with a matching pos, or null, which the slot shows
    /// as empty or locked.
    /// </summary>
    FightSoul findFightSoul(List<FightSoul> fightSouls, int pos) {
        for (int i = 0; i < fightSouls.Count; i++) {
            if (fightSouls[i].pos == pos) {
                return fightSouls[i];
            }
        }
        return null;
    }

    void DoFightSoulClick(FightSoul fightSoul, int pos, int unLockLevel) {
        int level = HttpWrapper.instance.PlayerInfo.Level;
        // Repeats the slot's lock check, using the unlock level the slot passed back.
        if (level < unLockLevel) {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("UnLockLevel"), unLockLevel), false, 3);
            return;
        }
        // DoOnUpdate travels in the argument array as an Action for the opened window.
        Action c = DoOnUpdate;
        SingletonBehaviour<UIController>.instance.ShowWindow(
            SingletonBehaviour<UIController>.instance.uiManager.gameObject,
            "ui_win_eatsoul",
            new object[] { wuJiang, pos, c }, true);
    }

    void DoOnUpdate() {
        // Rebinding reads wuJiang.fightSouls again, so it reflects changes only if that list was
        // updated before the call.
        LoadFightSoul();
        onPropUpdate();
    }

    void OnEquipBtnClick(GameObject sender) {
        SingletonBehaviour<HttpWrapper>.instance.equipFightSoulOne(wuJiang.name, aok);
    }

    void aok(bool success) {
        // A failed request leaves the page unchanged.
        if (success) {
            DoOnUpdate();
        }
    }
}
