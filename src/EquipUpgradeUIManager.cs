/*
 * Drives the equipment upgrade window for one hero. equipType selects the piece shown: weapon (3),
 * cloth (1), or accessory (any other value, normally 2). The panel shows that piece's current
 * stats beside its next-level stats and cost. Show stores the type and wires the click handlers,
 * and LoadValue rebinds the stat panel and the three tabs. The level-up buttons send a request
 * through HttpWrapper, and its callback either plays the ShowSuccess sequence or shows a localized
 * status message; StopFX and ShowSuccess both end in UpdateValue, which notifies the opener,
 * refreshes the top window and reloads the panel.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using LC.Protobuf;

public class EquipUpgradeUIManager : WuJiangDetailUIBase<EquipUpgradeUIManager>
{
    public EquipItemProp weapon;
    public EquipItemProp cloth;
    public EquipItemProp accessory;

    public GameObject weaponLevelupHint;
    public GameObject clothLevelupHint;
    public GameObject accessoryLevelupHint;

    public EquipItem before_item;
    public UILabel before_life;
    public UILabel before_hurt;
    public UILabel before_normalDefense;
    public UILabel before_magicDefense;

    public EquipItem after_item;
    public UILabel after_life;
    public UILabel after_hurt;
    public UILabel after_normalDefense;
    public UILabel after_magicDefense;

    public UILabel silver;

    public UIButton levelupBtn;
    public UIButton autoLevelupBtn;

    public GameObject success;
    public GameObject successShadow;

    public UI3DFX successFx;

    public UI3DFX procFx;
    public UI3DFX procFxEnd;

    public OnClickWrapper onLevelUpClick;
    public OnClickWrapper onAutoLevelUpClick;
    public OnClickWrapper onWeaponClick;
    public OnClickWrapper onClothClick;
    public OnClickWrapper onAccessoryClick;


    //调整位置使用
    public GameObject beforeObj;
    public GameObject afterObj;
    public GameObject beforeDesp;
    public GameObject beforeVal;
    public GameObject afterProp;
    public GameObject hint;
    public GameObject silverObj;
    public GameObject stretch;

    protected override void Awake()
    {
        base.Awake();
        // Every widget is taken by index from the container components, so the order of entries in
        // each container list on the prefab must match these indices; changing one side means
        // changing the other.
        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<OnClickWrapper> buttons = GetComponent<OnClickContainer>().onClickWrappers;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
        List<UI3DFX> ui3dFx = GetComponent<UI3DFxContainer>().ui3dFx;
        List<UIButton> uibutton = GetComponent<UIButtonContainer>().buttons;

        // The three tab slots and the two preview items get their components added at runtime
        // rather than found on the prefab.
        weapon = pars[0].AddComponent<EquipItemProp>();
        cloth = pars[1].AddComponent<EquipItemProp>();
        accessory = pars[2].AddComponent<EquipItemProp>();

        weaponLevelupHint = pars[3];
        clothLevelupHint = pars[4];
        accessoryLevelupHint = pars[5];

        before_item = pars[6].AddComponent<EquipItem>();
        before_life = labels[0];
        before_hurt = labels[1];
        before_normalDefense = labels[2];
        before_magicDefense = labels[3];

        after_item = pars[7].AddComponent<EquipItem>();
        after_life = labels[4];
        after_hurt = labels[5];
        after_normalDefense = labels[6];
        after_magicDefense = labels[7];

        silver = labels[8];

        levelupBtn = uibutton[0];
        autoLevelupBtn = uibutton[1];

        success = pars[8];
        successShadow = pars[9];
        successFx = ui3dFx[0];

        procFx = ui3dFx[1];
        procFxEnd = ui3dFx[2];

        onLevelUpClick = buttons[1];
        onAutoLevelUpClick = buttons[2];
        onWeaponClick = buttons[3];
        onClothClick = buttons[4];
        onAccessoryClick = buttons[5];

        beforeObj = pars[10];
        afterObj = pars[11];
        beforeDesp = pars[12];
        beforeVal = pars[13];
        // afterProp is hidden or shown by CalcPosition independently of the object that
        // beforeVal moves.
        afterProp = pars[14];
        hint = pars[15];
        silverObj = pars[16];
        stretch = pars[17];
    }

    /// <summary>
    /// Selected piece: 3 is weapon, 1 is cloth, anything else is accessory, as read by CheckEquip
    /// and NextAttr. It is set from the subType given to Show and by the tab handlers.
    /// </summary>
    int equipType;

    /// <summary>
    /// Current state of the selected piece; -1 and 2 both land on the accessory branch.
    /// </summary>
    WuJiangEquipment CheckEquip
    {
        get
        {
            if (equipType == 3) return wuJiang.weaponEquip;
            else if (equipType == 1) return wuJiang.cloth;
            else return wuJiang.accessory;
        }
    }

    /// <summary>
    /// Stats the selected piece would have one level up, taken from the hero object rather than
    /// computed here.
    /// </summary>
    EquipAttrDetail NextAttr
    {
        get
        {
            if (equipType == 3) return wuJiang.nextLevelWeapon;
            else if (equipType == 1) return wuJiang.nextLevelCloth;
            else return wuJiang.nextLevelAccessory;
        }
    }

    /// <summary>
    /// Both the player-level gate and the hero-level cap must pass; BindValue uses this to switch
    /// the two buttons.
    /// </summary>
    private bool canEquipUp { get { return unlock && notMaxLevel; } }

    private bool unlock
    {
        get
        {
            // Unlocked once the player's level reaches the server-sent equipupLevel; for example,
            // level 20 with equipupLevel 20 passes.
            return SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level >= SingletonBehaviour<HttpWrapper>.instance.SysInfo.equipupLevel;
        }
    }

    private bool notMaxLevel
    {
        get
        {
            // A piece may not exceed its hero's level: with the hero at 30, a piece at 30 gives
            // false and a piece at 29 gives true.
            return CheckEquip.detail.level < wuJiang.detail.level;
        }
    }

    /// <summary>
    /// Runs the same two checks as canEquipUp in a fixed order, so a locked feature reports the
    /// unlock message before any level-cap message. Each failure shows a floating text for 3
    /// seconds.
    /// </summary>
    private bool CheckEquipUp()
    {
        Localization localization = Localization.instance;
        if (!unlock)
        {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(localization.Get("equipupUnlock"), SingletonBehaviour<HttpWrapper>.instance.SysInfo.equipupLevel)
                , true, 3f);

            return false;
        }
        if (!notMaxLevel)
        {
            SingletonBehaviour<FloatView>.instance.Show(localization.Get("equipupmaxlevel"), true, 3f);
            return false;
        }

        return true;
    }

    void BindValue()
    {
        WuJiangEquipment list = CheckEquip;
        EquipAttrDetail NLEA = NextAttr;

        // Weapons show the star of the hero's weapon, while cloth and accessory use the hero's own
        // star.
        int star;
        if (equipType == 3)
        {
            star = wuJiang.weapon.detail.star;
        }
        else
        {
            star = wuJiang.detail.star;
        }
        
        before_item.BindValue(list.name, star, list.detail.level);
        before_life.text = list.detail.life.ToString();
        before_hurt.text = list.detail.hurt.ToString();
        before_normalDefense.text = list.detail.normalDefense.ToString();
        before_magicDefense.text = list.detail.magicDefense.ToString();

        // The after item keeps the same name and star and swaps in only the next level, so the two
        // previews differ just in level and stats.
        after_item.BindValue(list.name, star, NLEA.level);
        after_life.text = NLEA.life.ToString();
        after_hurt.text = NLEA.hurt.ToString();
        after_normalDefense.text = NLEA.normalDefense.ToString();
        after_magicDefense.text = NLEA.magicDefense.ToString();

        silver.text = list.nextLevelMoney.ToString();
        // Both buttons switch together, following canEquipUp; the click handlers still re-check
        // through CheckEquipUp.
        if (canEquipUp)
        {
            ButtonHelper.SetButtonActive(levelupBtn, true, false);
            ButtonHelper.SetButtonActive(autoLevelupBtn, true, false);
        }
        else
        {
            ButtonHelper.SetButtonActive(levelupBtn, false, true);
            ButtonHelper.SetButtonActive(autoLevelupBtn, false, true);
        }

        // Layout follows the global maxEquipLevel from SysInfo, a separate limit from the
        // hero-level cap checked in notMaxLevel.
        CalcPosition(list.detail.level >= SingletonBehaviour<HttpWrapper>.instance.SysInfo.maxEquipLevel);
    }

    private void CalcPosition(bool isMaxLevel)
    {
        // At max level only the current stats remain: the before column moves to x 0 with its
        // labels at 55 and 135, and the after column, afterProp and the cost are hidden while hint
        // shows. Otherwise the before column sits at -88 to leave room for the after column.
        if (isMaxLevel)
        {
            SetPositionX(beforeObj, 0);
            SetPositionX(beforeDesp, 55);
            SetPositionX(beforeVal, 135);

            afterObj.SetActive(false);
            afterProp.SetActive(false);
            silverObj.SetActive(false);
            hint.SetActive(true);
        }
        else
        {
            SetPositionX(beforeObj, -88);
            SetPositionX(beforeDesp, 0);
            SetPositionX(beforeVal, 45);
            
            afterObj.SetActive(true);
            afterProp.SetActive(true);
            silverObj.SetActive(true);
            hint.SetActive(false);
        }
    }

    private void LoadHint()
    {
        // Tab hints come from the detail manager's CanEquipup for each piece, whichever tab is
        // selected.
        weaponLevelupHint.SetActive( wujiangdetailUIManager.CanEquipup(wuJiang,wuJiang.weaponEquip));
        clothLevelupHint.SetActive( wujiangdetailUIManager.CanEquipup(wuJiang,wuJiang.cloth));
        accessoryLevelupHint.SetActive( wujiangdetailUIManager.CanEquipup(wuJiang,wuJiang.accessory));
    }
    
    void LoadTab()
    {
        // Each tab gets its own type code (3, 1 or 2) together with the currently selected
        // equipType.
        weapon.BindValue(wuJiang, 3, equipType);
        cloth.BindValue(wuJiang, 1, equipType);
        accessory.BindValue(wuJiang, 2, equipType);
        LoadHint();
    }

    protected override void LoadValue()
    {
        // Base data first, then the stat panel, then the tabs and their hints.
        base.LoadValue();
        BindValue();
        LoadTab();
    }

    protected override void Show(WuJiang wuJ, Action update, int subType = -1)
    {
        // equipType must be stored here because base.Show is passed -1 instead of subType.
        // Handlers are reassigned on every Show, replacing earlier ones.
        equipType = subType;
        success.SetActive(false);
        successShadow.SetActive(false);

        stretch.SetActive(false);

        onLevelUpClick.onClick = OnLevelupClick;
        onAutoLevelUpClick.onClick = OnAutoLevelupClick;
        onWeaponClick.onClick = OnweaponClick;
        onClothClick.onClick = OnclothClick;
        onAccessoryClick.onClick = OnaccessoryClick;

        base.Show(wuJ, update, -1);
    }

    public static GameObject Show(GameObject parent, GameObject obj, WuJiang wuJ, int equipType, Action update)
    {
        // Opens the ui_win_equipupgrade window through the base class, then runs the instance Show
        // with equipType as subType.
        EquipUpgradeUIManager UIManager = WuJiangDetailUIBase<EquipUpgradeUIManager>.Show(parent, obj, "ui_win_equipupgrade");
        UIManager.Show(wuJ, update, equipType);
        return UIManager.gameObject;
    }

    public static void ChangeWuJiang(GameObject obj, WuJiang wuJ)
    {
        // Finds the manager on an already shown window object and hands it the new hero.
        EquipUpgradeUIManager uiManager = obj.GetComponent<EquipUpgradeUIManager>();
        uiManager.ChangeWuJiang(wuJ);
    }

    /// <summary>
    /// Cancels any level-up animation still running, so a tab switch or new request never overlaps
    /// an old one. Stopping by name works because ShowSuccess is only started with the string
    /// overload. Ends with a refresh through UpdateValue.
    /// </summary>
    private void StopFX()
    {
        procFx.Stop();
        procFxEnd.Stop();
        successFx.Stop();

        StopCoroutine("ShowSuccess");

        success.SetActive(false);

        stretch.SetActive(false);
        UpdateValue();
    }

    /// <summary>
    /// Clicking the tab already selected does nothing; otherwise effects stop before the switch so
    /// the old animation cannot refresh the panel later.
    /// </summary>
    private void OnweaponClick(GameObject sender)
    {
        if (equipType != 3)
        {
            StopFX();
            equipType = 3;
            LoadValue();
        }
    }

    private void OnclothClick(GameObject sender)
    {
        if (equipType != 1)
        {
            StopFX();
            equipType = 1;
            LoadValue();
        }
    }

    private void OnaccessoryClick(GameObject sender)
    {
        if (equipType != 2)
        {
            StopFX();
            equipType = 2;
            LoadValue();
        }
    }

    /// <summary>
    /// Level-up feedback runs in stages. First comes 0.7 s of forge effect in scaled time. The
    /// success badge then scales up over 0.5 s of real time, holds 0.5 s, hides, and the panel
    /// refreshes; stretch stays active for the whole run.
    /// </summary>
    IEnumerator ShowSuccess()
    {
        stretch.SetActive(true);

        SingletonBehaviour<AudioManager>.instance.PlayUI("sound_forge");
        procFx.Play(null);
        yield return new WaitForSeconds(0.7f);

        SingletonBehaviour<AudioManager>.instance.PlayUI("music_succeed");
        procFxEnd.Play(null);
        success.SetActive(true);

        successFx.Play(null);
        float showTime = Time.realtimeSinceStartup;
        float t;
        while (Time.realtimeSinceStartup - showTime < 0.5f)
        {
            // Progress runs from 0 to 1 over 0.5 s (0.25 s in gives 0.5) and is eased between
            // scale 0.1 and 1.2.
            t = LocalUtils.Animations.MyTween.EaseOutBack(0.1f, 1.2f, (Time.realtimeSinceStartup - showTime) / 0.5f);
            success.transform.localScale = new Vector3(t, t, t);
            yield return null;
        }
        // The loop can end just short of 0.5 s, so the final scale is set exactly.
        success.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

        showTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - showTime < 0.5f)
        {
            yield return null;
        }

        success.SetActive(false);

        successFx.Stop();

        // Values refresh only after the animation, so the panel keeps showing the old level until
        // the badge goes away.
        UpdateValue();
        stretch.SetActive(false);
    }

    /// <summary>
    /// Notifies through the base class's onPropUpdate, refreshes the top window's shared values,
    /// then reloads this panel.
    /// </summary>
    private void UpdateValue()
    {
        onPropUpdate();
        SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
        LoadValue();
    }

    protected override void OnCloseBtnClick(GameObject sender)
    {
        // Refreshes once more before closing so the opener sees the latest equipment state.
        UpdateValue();
        base.OnCloseBtnClick(sender);
    }

    private void OnLevelupClick(GameObject sender)
    {
        WuJiangEquipment list = CheckEquip;

        if (CheckEquipUp())
        {
            // Affordability is checked against the cost of one level only.
            if (SingletonBehaviour<TopWindowContent>.instance.CheckSilver(list.nextLevelMoney))
            {
                StopFX();
                // Silver use is recorded before the server answers, using the locally known cost,
                // whatever status comes back.
                TDGAItem.OnUse("Silver", list.nextLevelMoney);
                // Sends the piece's current level and type; the returned status picks the outcome.
                SingletonBehaviour<HttpWrapper>.instance.LevelupEquip(wuJiang.name, list.detail.level, equipType, (int status) =>
                    {
                        // Statuses 0, 6, 7 and 8 show the localized text equipLevelupStatus_ plus
                        // the number (status 6 uses equipLevelupStatus_6); any other status is
                        // treated as success.
                        if (status != 0 &&
                            status != 6 &&
                            status != 7 &&
                            status != 8)
                        {
                            // The window may have been deactivated during the request, and a
                            // coroutine cannot start on an inactive object, hence the check.
                            if (gameObject.activeSelf) StartCoroutine("ShowSuccess");
                        }
                        else
                        {
                            Localization localization = Localization.instance;
                            SingletonBehaviour<FloatView>.instance.Show(localization.Get("equipLevelupStatus_" + status.ToString()), false, 3f);
                        }

                        // The forge sound plays for every status, success or not.
                        SingletonBehaviour<AudioManager>.instance.PlayUI("sound_forge");
                    });

            }
        }
    }

    /// <summary>
    /// Follows the same checks as OnLevelupClick, but the silver actually spent is only known from
    /// the response.
    /// </summary>
    private void OnAutoLevelupClick(GameObject sender)
    {
        WuJiangEquipment list = CheckEquip;
        if (CheckEquipUp())
        {
            if (SingletonBehaviour<TopWindowContent>.instance.CheckSilver(list.nextLevelMoney))
            {
                StopFX();
                SingletonBehaviour<HttpWrapper>.instance.AutoLevelupEquip(wuJiang.name, list.detail.level, equipType, (EquipAutoLevelupResp resp) =>
                    {
                        // Silver use is logged from the server's costMoney for every response,
                        // including the message statuses.
                        TDGAItem.OnUse("Silver", resp.costMoney);
                        if (resp.status != 0 &&
                            resp.status != 6 &&
                            resp.status != 7 &&
                            resp.status != 8)
                        {
                            if (gameObject.activeSelf) StartCoroutine("ShowSuccess");
                        }
                        else
                        {
                            Localization localization = Localization.instance;
                            SingletonBehaviour<FloatView>.instance.Show(localization.Get("equipLevelupStatus_" + resp.status.ToString()), false, 3f);
                        }
                    });
            }
        }
    }
}
