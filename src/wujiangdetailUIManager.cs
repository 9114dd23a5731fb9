/*
 * Runs a detail screen for one wujiang picked from a list. On show it fetches an init response
 * through HttpWrapper, caches the scene and then the UI assets in two stages, and only then fills
 * the buttons, the list and the starting window. Picking another entry by click or swipe requests
 * that wujiang's detail and reloads the 3D model, stat labels, potion list, hint markers and any
 * open sub-panel. The shared initResp holds the current detail and the list, and checkIndex tracks
 * the list position that swipes move. Sub-panels for star, weapon, equip, skill and fight soul are
 * created on first use, hide the current window, and report back through PropUpdate or
 * OnPanelActive, which refresh stats and animate any fight gain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LocalUtils;
using LocalUtils.Animations;
using UnityEngine;

public class wujiangdetailUIManager : UIManager {

    /// <summary>
    /// Cache group that every asset cached by this screen is registered under; DeActive clears it
    /// once the static count drops to zero.
    /// </summary>
    const string groupName = "WuJiangDetail";

    /// <summary>
    /// InitOther overwrites each of these public references from the container components by index,
    /// so the container order must match the assignments there.
    /// </summary>
    public UILabel wuJiangNameLabel;
    /// <summary>
    /// Five star objects; LoadDetail shows one per star level and hides the rest.
    /// </summary>
    public List<GameObject> stars;
    public UILabel detail_level;
    public UISlider detail_expSlider;
    public UILabel detail_fight;
    public UILabel detail_life;
    public UILabel detail_hurt;
    public UILabel detail_normalDefense;
    public UILabel detail_magicDefense;
    public UILabel detail_hitRate;
    public UILabel detail_dodge;
    public UILabel detail_crit;

    public UISprite detail_country;
    public UISprite detail_talent;
    public UISprite detail_pos;
    public UILabel detail_exp;
    public UILabel lifeAdd;
    public UILabel hurtAdd;
    public UILabel hitAdd;
    public UILabel dodgeAdd;
    public UILabel critAdd;
    public UILabel pos;

    /// <summary>
    /// The two windows ChangeWindow switches between; any window other than the one passed in is
    /// deactivated.
    /// </summary>
    public GameObject jingyanWindow;
    public GameObject btnWindow;

    public GameObject levelupBtn;
    public GameObject starupBtn;
    public GameObject breakupBtn;
    public GameObject equipupBtn;
    public GameObject skillBtn;
    public GameObject fightSoulBtn;

    /// <summary>
    /// These components are added in InitOther and wired to the handlers below.
    /// </summary>
    public LieZhuanWuJiangList wuJiangList;
    public YaoShuiPropList yaoshuiList;
    public FingerMove fingerMove;
    public UI3DFX uiFx;
    public UI3DFX leftFX;
    public UI3DFX rightFX;

    /// <summary>
    /// Panel that shows the rising fight increase; it is hidden on init and only shown while
    /// FightAdd runs.
    /// </summary>
    public UIPanel fightAddPanel;
    public UILabel fightAdd;

    /// <summary>
    /// Markers that LoadHint turns on when the matching upgrade can currently be done.
    /// </summary>
    public GameObject wuJiangLevelupHint;
    public GameObject wuJiangStarupHint;
    public GameObject weaponBreakupHint;
    public GameObject equipLevelupHint;
    public GameObject skillLevelupHint;
    public GameObject fightSoulHint;

    /// <summary>
    /// Sub-panel objects, null until first opened; each Show call gets the existing object back so
    /// a panel can be reused rather than rebuilt.
    /// </summary>
    GameObject starUpObj;
    GameObject weaponUpObj;
    GameObject equipUpObj;
    GameObject skillUpObj;
    GameObject fightSoulObj;

    /// <summary>
    /// Toggled by OnPanelActive when a sub-panel reports that it became active or inactive.
    /// </summary>
    GameObject detailObj;

    /// <summary>
    /// The loaded 3D model, set in the Load3D callback; rotation, star effects and the weapon-up
    /// sequence all act on it.
    /// </summary>
    GameObject obj;
    /// <summary>
    /// Camera built in DoEnable, switched off and on by doHide and doUnhide, and destroyed in
    /// DeActive.
    /// </summary>
    GameObject cfwCam;

    /// <summary>
    /// Shared state: DoInitShow sets it, and OnDetail replaces only its detail when another wujiang
    /// is picked.
    /// </summary>
    WuJiangInitResp initResp;

    /// <summary>
    /// Index of the shown wujiang in initResp.wujiangs; swipes move it and FindIndex resets it
    /// after each detail load.
    /// </summary>
    int checkIndex;
    /// <summary>
    /// Last window given to ChangeWindow; the sub-panel openers hide it before showing their panel.
    /// </summary>
    GameObject currentWindow;

    /// <summary>
    /// Static, so it is shared by all instances: DoInitShow adds one, DeActive takes one away, and
    /// the cache group is cleared only when it reaches zero or below.
    /// </summary>
    static int count;
    /// <summary>
    /// Fight value recorded by LoadDetail before an upgrade; PropUpdate compares the new value
    /// against it to decide whether to animate.
    /// </summary>
    int oldFightVal;

    /// <summary>
    /// Maps container entries to fields: labels 0 to 17, sprites 0 to 2, game objects 0 to 22,
    /// three 3D effects, one slider and one panel.
    /// </summary>
    protected override void InitOther() {
        base.InitOther();
        this.resetTopWindow = true;
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var gameObjects = GetComponent<GameObjectContainer>().pars;
        var fx3ds = GetComponent<UI3DFxContainer>().ui3dFx;
        var sliders = GetComponent<UISliderContainer>().sliders;
        var panels = GetComponent<UIPanelContainer>().panels;
        this.wuJiangNameLabel = labels[0];
        this.stars = new List<GameObject>() {
            gameObjects[0],
            gameObjects[1],
            gameObjects[2],
            gameObjects[3],
            gameObjects[4]
        };
        this.detail_level = labels[1];
        this.detail_expSlider = sliders[0];
        this.detail_fight = labels[2];
        this.detail_life = labels[3];
        this.detail_hurt = labels[4];
        this.detail_normalDefense = labels[5];
        this.detail_magicDefense = labels[6];
        this.detail_hitRate = labels[7];
        this.detail_dodge = labels[8];
        this.detail_crit = labels[9];
        this.detail_country = sprites[0];
        this.detail_talent = sprites[1];
        this.detail_pos = sprites[2];
        this.detail_exp = labels[10];
        this.lifeAdd = labels[11];
        this.hurtAdd = labels[12];
        this.hitAdd = labels[13];
        this.dodgeAdd = labels[14];
        this.critAdd = labels[15];
        this.pos = labels[16];
        this.jingyanWindow = gameObjects[5];
        this.btnWindow = gameObjects[6];
        this.levelupBtn = gameObjects[7];
        this.starupBtn = gameObjects[8];
        this.breakupBtn = gameObjects[9];
        this.equipupBtn = gameObjects[10];
        this.skillBtn = gameObjects[11];
        this.fightSoulBtn = gameObjects[12];
        // New components are added to these objects here, so their callbacks must be wired below
        // before the lists are used.
        this.wuJiangList = gameObjects[13].AddComponent<LieZhuanWuJiangList>();
        this.yaoshuiList = gameObjects[14].AddComponent<YaoShuiPropList>();
        this.fingerMove = gameObjects[15].AddComponent<FingerMove>();
        this.uiFx = fx3ds[0];
        this.leftFX = fx3ds[1];
        this.rightFX = fx3ds[2];
        this.wuJiangLevelupHint = gameObjects[16];
        this.wuJiangStarupHint = gameObjects[17];
        this.weaponBreakupHint = gameObjects[18];
        this.equipLevelupHint = gameObjects[19];
        this.skillLevelupHint = gameObjects[20];
        this.fightSoulHint = gameObjects[21];
        this.detailObj = gameObjects[22];

        this.fightAddPanel = panels[0];
        this.fightAdd = labels[17];

        // Selecting a list entry loads its detail; clicking a potion tries a level up, and its
        // button opens the drop guide.
        this.wuJiangList.OnDetailClick = OnDetail;
        this.yaoshuiList.OnDetailClick = OnYaoShuiClick;
        this.yaoshuiList.OnBtnClick = OnYaoShuiAdd;
        // A left slide moves to the next wujiang and a right slide to the previous one.
        this.fingerMove.onSlideLeft = () => {
            MoveNext();
        };
        this.fingerMove.onSlideRight = () => {
            MoveBefore();
        };
    }

    /// <summary>
    /// Second-stage assets, cached by DoInitShow after the scene and lightmap are ready.
    /// </summary>
    void CheckAssets(List<string> assets) {
        AddAsset(assets, "ui_item_liezhuanwujiang");
        AddAsset(assets, "ui_item_exp");
        // The sub-panels are created inside the click (WuJiangDetailUIBase.CreateObj), so they are cached here.
        AddAsset(assets, "ui_win_starup", "ui_win_weaponupgrade", "ui_win_equipupgrade", "ui_win_skillupgrade", "ui_win_fightsoul");
    }

    /// <summary>
    /// Uses only the first action name, turns it into its full name, binds it to the model and
    /// plays it.
    /// </summary>
    void DoAni(GameObject obj, string[] actions) {
        string action = ResTableFullNameWrapper.AjustActionFullName(actions[0]);
        AnimationBehaviour ab = ModelWrapper.BindAni(obj, 1, action, 0.1f);
        ab.A(1, false, true);
    }

    /// <summary>
    /// Recycles every 3D model first, then looks up the "stand" row for this wujiang and loads the
    /// model with its weapon. The model starts at x -100 and is moved to the origin by a coroutine
    /// after it loads; if the callback gets null, obj keeps its previous value.
    /// </summary>
    void Load3D(WuJiang wuJiang) {
        SingletonBehaviour<UI3DHelper>.instance.RecycleAll3DModel();
        var mainRt = ResTableContainer.ecj("mainAni");

        var infos = mainRt.GetRow(wuJiang.name, new string[] { "stand" });
        var pos = new Vector3(-100, 0, 0);
        SingletonBehaviour<UI3DHelper>.instance.DoLoad3DModel(SingletonBehaviour<UI3DHelper>.instance.UI3DGroup, wuJiang.name, wuJiang.weapon.weaponHandType, wuJiang.weapon.detail.modelName, wuJiang.weapon.detail.assistModelName, pos, new Vector3(0, -12, 0), Vector3.one, false, infos, SingletonBehaviour<UI3DHelper>.instance.ActionAniAsset, person => {
            if (person != null) {
                this.obj = person;
                DoAni(this.obj, infos);
                SingletonBehaviour<UI3DHelper>.instance.LoadWuJiangFx(this.obj, wuJiang.name, wuJiang.detail.star);
                StartCoroutine(SingletonBehaviour<UI3DHelper>.instance.SetPosition(this.obj, Vector3.zero));
            }
        });
    }

    /// <summary>
    /// Fills every stat label from the wujiang detail; when the fight soul panel is open it then
    /// rewrites some of them as base plus bonus.
    /// </summary>
    void LoadDetail(WuJiang wuJiang) {
        // Baseline for the fight animation; it is overwritten on every reload, which is why
        // PropUpdate compares before reloading.
        oldFightVal = wuJiang.detail.fight;
        this.wuJiangNameLabel.text = ResTableFullNameWrapper.GetItem("actor", wuJiang.name, "title");
        Localization lo = Localization.instance;

        this.detail_talent.spriteName = AssetHelper.TalentIcon(wuJiang.name);
        // posType 0 picks one sprite, and any other value picks the other.
        switch (wuJiang.posType) {
            case 0:
                this.detail_pos.spriteName = "ui_com_qian1";
                break;
            default:
                this.detail_pos.spriteName = "ui_com_hou1";
                break;
        }

        // At or above the maximum level the exp text is blank; otherwise it reads current over
        // next, e.g. "120/300".
        this.detail_exp.text = wuJiang.detail.level >= SingletonBehaviour<HttpWrapper>.instance.SysInfo.maxWuJiangLevel ? string.Empty : wuJiang.currentExp + "/" + wuJiang.nextLevelExp;

        // With star 3 the first three objects are shown and the last two hidden; a star above five
        // shows all five.
        for (int i = 0; i < stars.Count; i++) {
            if (i < wuJiang.detail.star) {
                stars[i].SetActive(true);
            } else {
                stars[i].SetActive(false);
            }
        }
        this.detail_level.text = string.Format(lo.Get("level"), wuJiang.detail.level);
        this.pos.text = ResTableFullNameWrapper.GetItem("actor", wuJiang.name, "orientation");
        // Fill ratio is current over next exp, e.g. 120/300 gives 0.4.
        this.detail_expSlider.value = wuJiang.currentExp / (float)wuJiang.nextLevelExp;

        this.detail_fight.text = wuJiang.detail.fight.ToString();
        this.detail_life.text = wuJiang.detail.life.ToString();
        this.detail_hurt.text = wuJiang.detail.hurt.ToString();
        this.detail_normalDefense.text = wuJiang.detail.normalDefense.ToString();
        this.detail_magicDefense.text = wuJiang.detail.magicDefense.ToString();
        this.detail_hitRate.text = wuJiang.detail.hitRate.ToString();
        this.detail_dodge.text = wuJiang.detail.dodge.ToString();
        this.detail_crit.text = wuJiang.detail.crit.ToString();

        // County values 0 to 3 each pick a sprite; any other value leaves the sprite from the
        // previous wujiang.
        if (wuJiang.county == 0) {
            detail_country.spriteName = "ui_com_wei1";
        } else if (wuJiang.county == 1) {
            detail_country.spriteName = "ui_com_shu1";
        } else if (wuJiang.county == 2) {
            detail_country.spriteName = "ui_com_wu1";
        } else if (wuJiang.county == 3) {
            detail_country.spriteName = "ui_com_qun1";
        }

        detail_country.MakePixelPerfect();
        // The bonus labels are cleared every time and filled again only while the fight soul panel
        // exists and is active.
        critAdd.text = string.Empty;
        lifeAdd.text = string.Empty;
        dodgeAdd.text = string.Empty;
        hurtAdd.text = string.Empty;
        hitAdd.text = string.Empty;
        if (fightSoulObj != null) {
            if (fightSoulObj.activeSelf) {
                LoadDetailWithFightSoulAdd(wuJiang);
            }
        }
    }

    /// <summary>
    /// Splits each fight soul's bonus out of the shown total. Types 1, 3 and 5 are flat: crit 25
    /// with addVal 5 shows 20 and "+5". Types 2 and 4 are percentages: life 1200 with addVal 20
    /// shows 1200/1.2 = 1000 and "+20%". Other types are skipped, and a later soul of the same type
    /// overwrites the earlier one's labels.
    /// </summary>
    void LoadDetailWithFightSoulAdd(WuJiang wuJiang) {
        foreach (FightSoul soul in wuJiang.fightSouls) {
            switch (soul.soulItem.type) {
                case 1:
                    detail_crit.text = ((int)(wuJiang.detail.crit - soul.addVal)).ToString();
                    critAdd.text = "+" + soul.addVal;
                    break;
                case 2:
                    detail_life.text = ((int)(wuJiang.detail.life / (1f + soul.addVal / 100f))).ToString();
                    lifeAdd.text = "+" + soul.addVal + "%";
                    break;
                case 3:
                    detail_dodge.text = ((int)(wuJiang.detail.dodge - soul.addVal)).ToString();
                    dodgeAdd.text = "+" + soul.addVal;
                    break;
                case 4:
                    detail_hurt.text = ((int)(wuJiang.detail.hurt / (1f + soul.addVal / 100f))).ToString();
                    hurtAdd.text = "+" + soul.addVal + "%";
                    break;
                case 5:
                    detail_hitRate.text = ((int)(wuJiang.detail.hitRate - soul.addVal)).ToString();
                    hitAdd.text = "+" + soul.addVal;
                    break;
            }
        }
    }

    /// <summary>
    /// The grid is only repositioned while the exp window is current; ChangeWindow repositions it
    /// when switching to that window.
    /// </summary>
    void LoadYaoShui(WuJiangInitResp resp) {
        yaoshuiList.UpdateList(resp.yaoshuis);
        if (currentWindow == jingyanWindow) {
            yaoshuiList.grid.Reposition();
            yaoshuiList.Reposition();
        }
    }

    /// <summary>
    /// Tints every sprite, inactive children included, white and turns the press-scale effect back
    /// on; the object must carry a UIButtonScale.
    /// </summary>
    void EnableBtn(GameObject obj) {
        foreach (UISprite sp in obj.GetComponentsInChildren<UISprite>(true)) {
            sp.color = Color.white;
        }
		var bs = obj.GetComponent<UIButtonScale>();
		bs.enabled = true;
    }

    /// <summary>
    /// Grays the sprites and stops the press-scale effect; the click handlers still check the
    /// unlock level on their own.
    /// </summary>
    void DisableBtn(GameObject obj) {
        foreach (UISprite sp in obj.GetComponentsInChildren<UISprite>(true)) {
            sp.color = Color.gray;
        }
		var bs = obj.GetComponent<UIButtonScale>();
		bs.enabled = false;
    }

    void LoadBtn(GameObject btn, bool isEnable) {
        if (isEnable) {
            EnableBtn(btn);
        } else {
            DisableBtn(btn);
        }
    }

    /// <summary>
    /// Level-gated buttons are enabled when the player level reaches the unlock level from SysInfo;
    /// equip and skill are always enabled.
    /// </summary>
    void LoadBtns(WuJiang detail) {
        PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        this.LoadBtn(this.levelupBtn, sysInfo.levelupLevel <= playerInfo.Level);
        this.LoadBtn(this.starupBtn, sysInfo.starupLevel <= playerInfo.Level);
        this.LoadBtn(this.breakupBtn, sysInfo.weaponupLevel <= playerInfo.Level);
        this.LoadBtn(this.equipupBtn, true);
        this.LoadBtn(this.skillBtn, true);
        this.LoadBtn(this.fightSoulBtn, sysInfo.unlockFightSoulLevel <= playerInfo.Level);
    }

    /// <summary>
    /// True when star-up is unlocked, the owned soul count covers nextStarupSoul, and the star is
    /// still below the maximum.
    /// </summary>
    bool CanStarupWuJiang {
        get {
            WuJiang detail = initResp.detail;
            PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
            SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
            WuJiangBase wujiang = SingletonBehaviour<HttpWrapper>.instance.GetWuJiang(detail.name);
            return sysInfo.starupLevel <= playerInfo.Level && detail.nextStarupSoul <= wujiang.soulCount && detail.detail.star < sysInfo.maxWuJiangStar;
        }
    }

    /// <summary>
    /// Returns the first potion, in initResp.yaoshuis order, that the player owns at least one of;
    /// null when none is owned or the list is empty.
    /// </summary>
    YaoShuiItem HasYaoShui {
        get {
            for (int i = 0; i < initResp.yaoshuis.Count; i++) {
                var yaoshui = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(initResp.yaoshuis[i].name);
                if (yaoshui != null) {
                    if (yaoshui.count > 0) {
                        return initResp.yaoshuis[i];
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Also requires the wujiang level to be strictly below the player level: a player at 30 cannot
    /// raise a level-30 wujiang.
    /// </summary>
    bool CanLevelupWuJiang {
        get {
            YaoShuiItem yaoshui = HasYaoShui;
            WuJiang detail = initResp.detail;
            PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
            SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
            return yaoshui != null && sysInfo.levelupLevel <= playerInfo.Level && detail.detail.level < sysInfo.maxWuJiangLevel && detail.detail.level < playerInfo.Level;
        }
    }

    /// <summary>
    /// Both weapon materials must be in the package in at least their needed counts, the feature
    /// must be unlocked, and breakLevel must be below the weapon maximum.
    /// </summary>
    bool CanBreakupWeapon {
        get {
            WuJiang detail = initResp.detail;
            PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
            SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
            PackageItemInfo yaoshui = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(detail.weaponMat1.name);
            PackageItemInfo yaoshui2 = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(detail.weaponMat2.name);
            return sysInfo.weaponupLevel <= playerInfo.Level && yaoshui != null && detail.weaponMat1.needCount <= yaoshui.count && yaoshui2 != null && detail.weaponMat2.needCount <= yaoshui2.count && detail.weapon.detail.breakLevel < sysInfo.maxWeaponStar;
        }
    }

    /// <summary>
    /// Static so other panels can run the same check; an equip can only be raised while its level
    /// is below the wujiang level.
    /// </summary>
    public static bool CanEquipup(WuJiang wuj, WuJiangEquipment equip) {
        PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        return sysInfo.equipupLevel <= playerInfo.Level && equip.detail.level < wuj.detail.level;
    }

    /// <summary>
    /// Needs the unlock level, the material in the needed count, and a skill breakLevel below
    /// maxSkillLevel.
    /// </summary>
    public static bool CanSkillup(Skill skill, UseMaterial mat) {
        PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        PackageItemInfo yaoshui = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(mat.name);
        return sysInfo.skillupLevel <= playerInfo.Level && yaoshui != null && mat.needCount <= yaoshui.count && skill.detail.breakLevel < sysInfo.maxSkillLevel;
    }

    bool canEatFightSoul {
        get {
            return SingletonBehaviour<HttpWrapper>.instance.FightSoulCount() > 0;
        }
    }

    /// <summary>
    /// The equip hint shows if any of the three slots can be raised, and the skill hint if any of
    /// the three skills can.
    /// </summary>
    void LoadHint(WuJiang detail) {
        wuJiangLevelupHint.SetActive(CanLevelupWuJiang);
        wuJiangStarupHint.SetActive(CanStarupWuJiang);
        weaponBreakupHint.SetActive(CanBreakupWeapon);
        equipLevelupHint.SetActive(CanEquipup(detail, detail.weaponEquip) || CanEquipup(detail, detail.cloth) || CanEquipup(detail, detail.accessory));
        skillLevelupHint.SetActive(CanSkillup(detail.activeSkill, detail.activeSkillMat) || CanSkillup(detail.autoSkill1, detail.autoSkill1Mat) || CanSkillup(detail.autoSkill2, detail.autoSkill2Mat));
        fightSoulHint.SetActive(canEatFightSoul);
    }

    /// <summary>
    /// Order: labels first, which also resets oldFightVal, then the potion list, hints and any open
    /// sub-panel.
    /// </summary>
    void LoadDetailValue(WuJiang detail) {
        LoadDetail(detail);
        LoadYaoShui(initResp);
        LoadHint(detail);
        LoadOtherDetail(detail);
    }

    /// <summary>
    /// Only active sub-panels are switched to the new wujiang; a hidden one gets the current detail
    /// when its Show is next called.
    /// </summary>
    void LoadOtherDetail(WuJiang detail) {
        if (starUpObj != null) {
            if (starUpObj.activeSelf) {
                StarupUIManager.ChangeWuJiang(starUpObj, detail);
            }
        }
        if (weaponUpObj != null) {
            if (weaponUpObj.activeSelf) {
                WeaponUpgradeUIManager.ChangeWuJiang(weaponUpObj, detail);
            }
        }
        if (equipUpObj != null) {
            if (equipUpObj.activeSelf) {
                EquipUpgradeUIManager.ChangeWuJiang(equipUpObj, detail);
            }
        }
        if (skillUpObj != null) {
            if (skillUpObj.activeSelf) {
                SkillUpgradeUIManager.ChangeWuJiang(skillUpObj, detail);
            }
        }
        if (fightSoulObj != null) {
            if (fightSoulObj.activeSelf) {
                fightsoulUIManager.ChangeWuJiang(fightSoulObj, detail);
            }
        }
    }

    /// <summary>
    /// Scene key used by DoShow3D, doUnhide and the asset names built in DoInitShow.
    /// </summary>
    string SceneName {
        get {
            return "xrjm";
        }
    }

    /// <summary>
    /// Hides the main scene and shows this screen's scene at the origin with the day lightmap.
    /// </summary>
    protected override void DoShow3D() {
        SingletonBehaviour<MainSceneLoader>.instance.ShowScene(false);
        SingletonBehaviour<UI3DHelper>.instance.ShowScene(SceneName, Vector3.zero, Vector3.zero, LightmapTime.Day);
    }

    /// <summary>
    /// Falls back to index 0 when the name is not in the list, the same fallback as FindIndex.
    /// </summary>
    void LoadWuJiangs(List<WuJiangBase> wuJiangs, string detailName) {
        int checkIndex = 0;
        for (int i = 0; i < wuJiangs.Count; i++) {
            if (wuJiangs[i].name.Equals(detailName)) {
                checkIndex = i;
                break;
            }
        }
        this.wuJiangList.UpdateList(wuJiangs, checkIndex);
    }

    /// <summary>
    /// Stops at the first entry; selecting the entry through CheckedValue updates the list, and
    /// checkIndex is set again once a detail load finishes.
    /// </summary>
    void MoveBefore() {
        if (checkIndex <= 0) {
            return;
        }
        checkIndex--;
        wuJiangList.CheckedValue = initResp.wujiangs[checkIndex];
    }

    /// <summary>
    /// Stops at the last entry; with an empty list Count minus 1 is -1, so it returns at once.
    /// </summary>
    void MoveNext() {
        if (checkIndex >= initResp.wujiangs.Count - 1) {
            return;
        }
        checkIndex++;
        wuJiangList.CheckedValue = initResp.wujiangs[checkIndex];
    }

    /// <summary>
    /// Returns 0 when the name is not found, so a missing name shows the first entry.
    /// </summary>
    int FindIndex(string detailName) {
        for (int i = 0; i < initResp.wujiangs.Count; i++) {
            if (initResp.wujiangs[i].name.Equals(detailName)) {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// The request is async: the detail is swapped in only when the response arrives, and then the
    /// model, values and checkIndex follow it.
    /// </summary>
    void OnDetail(WuJiangBase info) {
        SingletonBehaviour<HttpWrapper>.instance.LoadWuJiangDetail(info.name, resp => {
            initResp.detail = resp;
            Load3D(initResp.detail);
            LoadDetailValue(initResp.detail);
            checkIndex = FindIndex(initResp.detail.name);
        }, null);
    }

    /// <summary>
    /// Increments count before anything else so each show pairs with one DeActive. pars[0], when
    /// present, must be a string name; otherwise an empty name is sent.
    /// </summary>
    protected override void DoInitShow(object[] pars, Action onFinished) {
        count++;

        string detailName = String.Empty;
        if (pars == null || pars.Length == 0) {
            detailName = String.Empty;
        } else {
            detailName = (string)pars[0];
        }
        SingletonBehaviour<HttpWrapper>.instance.LoadInitWuJiangDetail(detailName, resp => {
            this.initResp = resp;

            List<string> assets = new List<string>();
            string sceneName = ResTableFullNameWrapper.GetSceneFullName(SceneName);
            string lightmap = ResTableFullNameWrapper.GetLightmapFullName(sceneName, LightmapTime.Day);
            AddAsset(assets, sceneName);
            AddAsset(assets, lightmap);
            // First stage caches the scene and lightmap and loads the 3D scene; the nested second
            // stage caches the UI assets and only then fills the screen and calls onFinished.
            SingletonBehaviour<ObjectCache>.instance.CacheAssets(true, groupName, null, () => {
                SingletonBehaviour<UI3DHelper>.instance.Load3DSence(SceneName, LightmapTime.Day);

                List<string> resAssets = new List<string>();
                CheckAssets(resAssets);
                SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () => {
                    fightAddPanel.gameObject.SetActive(false);
                    LoadBtns(initResp.detail);
                    LoadWuJiangs(initResp.wujiangs, initResp.detail.name);
                    // Also hides any open sub-panel and runs LoadDetail for the current wujiang.
                    ChangeWindow(btnWindow);
                    if (onFinished != null) {
                        onFinished();
                    }
                }, resAssets.ToArray());
            }, assets.ToArray());
        }, null);
    }

    /// <summary>
    /// Relies on initResp set by DoInitShow; the arrow effects play only when the list holds more
    /// than seven entries.
    /// </summary>
    protected override void DoShowUI() {
        base.DoShowUI();
        checkIndex = FindIndex(initResp.detail.name);
        this.wuJiangList.CheckedValue = initResp.wujiangs[checkIndex];
        this.wuJiangList.Reposition();
        if (initResp.wujiangs.Count > 7) {
            leftFX.Play();
            rightFX.Play();
        }
    }

    /// <summary>
    /// Hiding recycles all 3D objects, so doUnhide has to reload the model and values from
    /// initResp.
    /// </summary>
    public override void doHide() {
        this.cfwCam.SetActive(false);
        SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
    }

    public override void doUnhide() {
        this.cfwCam.SetActive(true);
        SingletonBehaviour<UI3DHelper>.instance.ShowScene(SceneName, Vector3.zero, Vector3.zero, LightmapTime.Day);
        Load3D(initResp.detail);
        LoadDetailValue(initResp.detail);
    }

    /// <summary>
    /// The camera is destroyed and nulled so the next DoEnable builds a fresh one.
    /// </summary>
    protected override void DeActive() {
        count--;
        if (count <= 0) {
            SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName);
        }
        Destroy(this.cfwCam);
        this.cfwCam = null;
        SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
    }

    /// <summary>
    /// Builds the camera only once. It clears depth only, so it draws over cameras of lower depth,
    /// and it renders the default, body and weapon layers. Placed at z 5.5 and turned 180 degrees,
    /// it faces back toward the origin where Load3D puts the model.
    /// </summary>
    protected override void DoEnable() {
        if (cfwCam == null) {
            this.cfwCam = new GameObject("cfwWuJiangDetailCam");
            Camera fcam = cfwCam.AddComponent<Camera>();
            fcam.clearFlags = CameraClearFlags.Depth;
            fcam.depth = 2;
            fcam.cullingMask = 1 << LayerManager.Default | 1 << LayerManager.Body | 1 << LayerManager.Weapon;
            fcam.fieldOfView = 30;
            fcam.nearClipPlane = 0.01f;
            fcam.farClipPlane = 300;
            fcam.transform.localPosition = new Vector3(0.1f, 0.9f, 5.5f);
            fcam.transform.localRotation = Quaternion.Euler(-2, 180, 0);
            fcam.orthographic = false;
        }
        SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2);
    }

    protected override void DoActive() {
        SingletonBehaviour<BattleCamera>.instance.D();
    }

    void OnCloseBtnClick(GameObject sender) {
        ReturnBack(sender);
    }

    /// <summary>
    /// Deactivates any window that is not the target; the target is activated and reshown only if
    /// it was inactive.
    /// </summary>
    void SetActiveWindow(GameObject window, GameObject activeWindow) {
        if (window != activeWindow) {
            window.SetActive(false);
        } else {
            if (!window.activeSelf) {
                window.SetActive(true);
                MarkChangedHelper.Reshow(window);
            }
        }
    }

    /// <summary>
    /// Records the window, switches windows, repositions the potion list or hides the sub-panels,
    /// then reloads the labels, which also clears fight soul bonuses once that panel is hidden.
    /// </summary>
    void ChangeWindow(GameObject activeWindow) {
        this.currentWindow = activeWindow;
        SetActiveWindow(jingyanWindow, activeWindow);
        SetActiveWindow(btnWindow, activeWindow);
        if (activeWindow == jingyanWindow) {
            yaoshuiList.grid.Reposition();
            yaoshuiList.Reposition();
        } else if (activeWindow == btnWindow) {
            HideObj();
        }
        LoadDetail(initResp.detail);
    }

    /// <summary>
    /// Hides every sub-panel that exists and is active; null ones have not been opened yet.
    /// </summary>
    void HideObj() {
        if (starUpObj != null) {
            if (starUpObj.activeSelf) {
                starUpObj.SetActive(false);
            }
        }
        if (weaponUpObj != null) {
            if (weaponUpObj.activeSelf) {
                weaponUpObj.SetActive(false);
            }
        }
        if (equipUpObj != null) {
            if (equipUpObj.activeSelf) {
                equipUpObj.SetActive(false);
            }
        }
        if (skillUpObj != null) {
            if (skillUpObj.activeSelf) {
                skillUpObj.SetActive(false);
            }
        }
        if (fightSoulObj != null) {
            if (fightSoulObj.activeSelf) {
                fightSoulObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Levels up only when at least one of the potion is owned; otherwise the click does nothing.
    /// </summary>
    void OnYaoShuiClick(YaoShuiItem item) {
        PackageItemInfo yaoshui = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(item.name);
        if (yaoshui != null) {
            if (yaoshui.count > 0) {
                LevelUp(item.id);
            }
        }
    }

    /// <summary>
    /// Opens the drop guide window with the item name, 0, a finish callback and the wujiang name;
    /// PropUpdate runs when it finishes.
    /// </summary>
    void OnYaoShuiAdd(YaoShuiItem item) {
        Action onFinish = PropUpdate;
        ShowWindow(this.gameObject, "ui_win_dropguide", new object[] { item.name, 0, onFinish, initResp.detail.name }, true, null);

    }

    /// <summary>
    /// Sends the current level along with the potion id, and shows the status through the
    /// "wuJiangLevelupStatus_" key. Statuses 0 and 1 count as success; status 1 also plays an
    /// effect on the model.
    /// </summary>
    void LevelUp(int yaoshuiID) {
        SingletonBehaviour<HttpWrapper>.instance.WuJiangLevelup(initResp.detail.name, initResp.detail.detail.level, yaoshuiID, (status) => {
            Localization lo = Localization.instance;
            SingletonBehaviour<FloatView>.instance.Show(lo.Get("wuJiangLevelupStatus_" + status), true, 3);
            if (status == 0 || status == 1) {
                TDGAItem.OnUse("JingYanYaoShui_" + yaoshuiID);

                PropUpdate();
                this.uiFx.Play();
                if (status == 1) {
                    SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () => {
                        GameObject obj = SingletonBehaviour<FXManager>.instance.A("fx_person_tongyong_jinjie", this.obj.transform);
                    }, "fx_person_tongyong_jinjie");
                }
                this.yaoshuiList.grid.Reposition();
                this.yaoshuiList.Reposition();
            }
        }, null);
    }

    /// <summary>
    /// Returns to the button window, which hides every sub-panel.
    /// </summary>
    void OnReturnBtnClick(GameObject sender) {
        ChangeWindow(btnWindow);
    }

    /// <summary>
    /// Repeats the level check because a disabled button is only grayed and can still be clicked.
    /// </summary>
    public void ClickLevelup() {
        PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        if (playerInfo.Level >= sysInfo.levelupLevel) {
            ChangeWindow(jingyanWindow);
        } else {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("levelupUnlock"), sysInfo.levelupLevel), true, 3);
        }
    }

    void OnLevelupClick(GameObject sender) {
        ClickLevelup();
    }

    /// <summary>
    /// Finds the base entry by name in initResp.wujiangs and refreshes its list cell; empty names
    /// and names not in the list are ignored.
    /// </summary>
    void UpdateWuJiangInfo(string wuJiangName) {
        if (string.IsNullOrEmpty(wuJiangName)) {
            return;
        }
        WuJiangBase wuJiang = null;
        for (int i = 0; i < initResp.wujiangs.Count; i++) {
            if (initResp.wujiangs[i].name.Equals(wuJiangName)) {
                wuJiang = initResp.wujiangs[i];
                break;
            }
        }
        if (wuJiang != null) {
            wuJiangList.UpdateValue(wuJiang);
        }
    }

    /// <summary>
    /// The comparison must come before LoadDetailValue, because that call overwrites oldFightVal
    /// with the new fight value. After the reload it refreshes the list entry, the main UI, and
    /// every named member of the battle formation.
    /// </summary>
    void PropUpdate() {
        if (initResp.detail.detail.fight > oldFightVal) {
            StartCoroutine(FightAdd(oldFightVal, initResp.detail.detail.fight));
        }
        LoadDetailValue(initResp.detail);
        UpdateWuJiangInfo(initResp.detail.name);
		mainUIManager.refreshWuJiang(initResp.detail.name);
        var wujiangs = SingletonBehaviour<HttpWrapper>.instance.BattleFormation.wuJiangs;
        for (int j = 0; j < wujiangs.Count; j++) {
            if (!string.IsNullOrEmpty(wujiangs[j].wuJiang)) {
                UpdateWuJiangInfo(wujiangs[j].wuJiang);
            }
        }
    }

    /// <summary>
    /// Runs for one second of real time, so the time scale does not affect it. The panel eases up
    /// from 0 to 80 while the number rises linearly; going from 1000 to 1200, it shows 1100 at half
    /// a second. The panel sits one above the current depth offset, and the final value is set
    /// exactly when the loop ends.
    /// </summary>
    IEnumerator FightAdd(int oldVal, int finalVal) {
        fightAddPanel.depth = SingletonBehaviour<UIController>.instance.CalcDepthOffset() + 1;
        fightAddPanel.gameObject.SetActive(true);
        int fightAddVal = finalVal - oldVal;
        fightAdd.text = "+" + fightAddVal;
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < 1f) {
            float add = Time.realtimeSinceStartup - startTime;
            float pa = add / 1f;
            var pos = MyTween.EaseOutBack(0, 80, pa);
            fightAddPanel.gameObject.transform.localPosition = new Vector3(0, pos, 0);
            var num = MyTween.Linear(oldVal, finalVal, Mathf.Clamp01(pa));
            if (num < oldVal) {
                num = oldVal;
            }
            detail_fight.text = ((long)num).ToString();
            yield return null;
        }
        fightAddPanel.gameObject.SetActive(false);
        detail_fight.text = finalVal.ToString();
    }

    /// <summary>
    /// Reloads the star effect for the new star count, then caches and plays the shared effect on
    /// the model.
    /// </summary>
    void AfterStarUp() {
        SingletonBehaviour<UI3DHelper>.instance.LoadWuJiangFx(obj, initResp.detail.name, initResp.detail.detail.star);
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () => {
            GameObject obj = SingletonBehaviour<FXManager>.instance.A("fx_person_tongyong_jinjie", this.obj.transform);
        }, "fx_person_tongyong_jinjie");
    }

    /// <summary>
    /// Hides the current window and shows the star panel, reusing starUpObj; AfterStarUp runs on
    /// success and OnPanelActive on each toggle.
    /// </summary>
    public void Starup() {
        PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        if (playerInfo.Level >= sysInfo.starupLevel) {
            currentWindow.SetActive(false);
            starUpObj = StarupUIManager.Show(this.gameObject, starUpObj, initResp.detail, AfterStarUp, OnPanelActive);
        } else {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("starupUnlock"), sysInfo.starupLevel), true, 3);
        }
    }

    void OnStarupClick(GameObject sender) {
        Starup();
    }

    /// <summary>
    /// Polls a flag each frame until the effect is cached, then parents the effect to the hand
    /// pivot and gives it the old weapon's mesh. The old weapon is destroyed after 0.2 s, onFinish
    /// runs 0.2 s later, and the effect is removed after a further 0.5 s. The pivot's first child
    /// must carry a MeshFilter.
    /// </summary>
    IEnumerator PlayWeaponUpFx(Transform pivot, Action onFinish) {
        bool isFinish = false;
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () => {
            isFinish = true;
        }, "fx_weapon_tongyong_jinjie");
        while (isFinish == false) {
            yield return null;
        }

        GameObject fx = (GameObject)SingletonBehaviour<ObjectCache>.instance.CreateObject("fx_weapon_tongyong_jinjie");
        fx.transform.position = Vector3.zero;
        LocalUtils.Utils.MakeRelation(fx.transform, pivot);
        var oldTrans = pivot.GetChild(0);
        var oldMesh = oldTrans.GetComponent<MeshFilter>().sharedMesh;
        fx.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh = oldMesh;
        LocalUtils.Utils.SetActive(fx, true);

        yield return new WaitForSeconds(0.2f);
        Destroy(oldTrans.gameObject);

        yield return new WaitForSeconds(0.2f);
        onFinish();

        yield return new WaitForSeconds(0.5f);
        Destroy(fx);
    }

    /// <summary>
    /// Shows the detail object and refreshes the values when a panel becomes active, and hides it
    /// otherwise.
    /// </summary>
    void OnPanelActive(bool active) {
        if (active) {
            LocalUtils.Utils.SetActive(detailObj, true);
            PropUpdate();
        } else {
            LocalUtils.Utils.SetActive(detailObj, false);
        }
    }

    /// <summary>
    /// Counts the hands that hold a weapon and waits until each one's effect calls back; with no
    /// weapon in either hand the wait is skipped. It then equips the new weapon model and waits
    /// until the upgrade effect reports that it has finished.
    /// </summary>
    IEnumerator PlayWeaponUp() {
        var propR = LocalUtils.Utils.Find(obj.transform, "PropR");
        var propL = LocalUtils.Utils.Find(obj.transform, "PropL");
        int playCount = 0;
        int finishCount = 0;
        if (propR.childCount > 0) {
            finishCount++;
            StartCoroutine(PlayWeaponUpFx(propR, () => {
                playCount++;
            }));
        }
        if (propL.childCount > 0) {
            finishCount++;
            StartCoroutine(PlayWeaponUpFx(propL, () => {
                playCount++;
            }));
        }

        while (playCount < finishCount) {
            yield return null;
        }

        Weapon weapon = initResp.detail.weapon;
        bool isFinish = false;
        GameObject weaponObj = SingletonBehaviour<UI3DHelper>.instance.EquipWeapon(obj, weapon.weaponHandType, weapon.detail.modelName, weapon.detail.assistModelName, false);
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () => {
            GameObject fx = SingletonBehaviour<FXManager>.instance.A("fx_ui_tongyong_wqjj", weaponObj.transform.parent.parent.GetChild(1), null, () => {
                isFinish = true;
            });
        }, "fx_ui_tongyong_wqjj");


        while (isFinish == false) {
            yield return null;
        }
    }

    void AfterWeaponUp() {
        StartCoroutine(PlayWeaponUp());
    }

    /// <summary>
    /// Same pattern as Starup, gated by the weapon unlock level; AfterWeaponUp plays the swap
    /// sequence.
    /// </summary>
    public void Weaponup() {
        PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        if (playerInfo.Level >= sysInfo.weaponupLevel) {
            currentWindow.SetActive(false);
            weaponUpObj = WeaponUpgradeUIManager.Show(this.gameObject, weaponUpObj, initResp.detail, AfterWeaponUp, OnPanelActive);
        } else {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("weaponupUnlock"), sysInfo.weaponupLevel), true, 3);
        }
    }

    void OnBreakupClick(GameObject sender) {
        Weaponup();
    }

    /// <summary>
    /// Has no level check; the panel is reused through equipUpObj and calls PropUpdate when it
    /// finishes.
    /// </summary>
    public void Equipup() {
        currentWindow.SetActive(false);
        equipUpObj = EquipUpgradeUIManager.Show(this.gameObject, equipUpObj, initResp.detail, 3, PropUpdate);
    }

    void OnEquipupClick(GameObject sender) {
        Equipup();
    }

    public void ClickBackground() {
        OnBackgroundClick(this.gameObject);
    }

    void OnBackgroundClick(GameObject sender) {
        ChangeWindow(btnWindow);
    }

    /// <summary>
    /// Has no level check; the panel is reused through skillUpObj and calls PropUpdate when it
    /// finishes.
    /// </summary>
    public void Skillup() {
        currentWindow.SetActive(false);
        skillUpObj = SkillUpgradeUIManager.Show(this.gameObject, skillUpObj, initResp.detail, 1, PropUpdate);
    }

    void OnSkillupClick(GameObject sender) {
        Skillup();
    }

    /// <summary>
    /// Started by name so the release handler can stop it by the same name.
    /// </summary>
    void OnLeftArrowPress(GameObject sender) {
        StartCoroutine("RotateLeft");
    }

    void OnLeftArrowRelease(GameObject sender) {
        StopCoroutine("RotateLeft");
    }

    void OnRightArrowPress(GameObject sender) {
        StartCoroutine("RotateRight");
    }

    void OnRightArrowRelease(GameObject sender) {
        StopCoroutine("RotateRight");
    }

    /// <summary>
    /// Turns the model 2 degrees per frame around y, so the speed depends on frame rate, e.g. 120
    /// degrees per second at 60 fps; obj must already be loaded.
    /// </summary>
    IEnumerator RotateLeft() {
        while (true) {
            Vector3 pos = obj.transform.localEulerAngles;
            obj.transform.localRotation = Quaternion.Euler(pos.x, pos.y + 2, pos.z);
            yield return null;
        }
    }

    IEnumerator RotateRight() {
        while (true) {
            Vector3 pos = obj.transform.localEulerAngles;
            obj.transform.localRotation = Quaternion.Euler(pos.x, pos.y - 2, pos.z);
            yield return null;
        }
    }


    /// <summary>
    /// True only when the weapon panel is active in the hierarchy and its isShow is set.
    /// </summary>
    bool ShowBreakHint(GameObject obj) {
        if (weaponUpObj != null) {
            if (weaponUpObj.activeInHierarchy) {
                WeaponUpgradeUIManager wuum = weaponUpObj.GetComponent<WeaponUpgradeUIManager>();
                return wuum.isShow;
            }
        }
        return false;
    }

    /// <summary>
    /// LoadDetail runs after Show so the now-active fight soul panel makes the labels show base
    /// values plus bonuses.
    /// </summary>
    void OnFightSoulClick(GameObject sender) {
        PlayerInfo playerInfo = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        if (playerInfo.Level >= sysInfo.unlockFightSoulLevel) {
            currentWindow.SetActive(false);
            fightSoulObj = fightsoulUIManager.Show(this.gameObject, fightSoulObj, initResp.detail, PropUpdate);
            LoadDetail(initResp.detail);
        } else {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("fightsoulUnlock"), sysInfo.unlockFightSoulLevel), true, 3);
        }
    }

    public void ClickFightSoul() {
        OnFightSoulClick(this.gameObject);
    }
}
