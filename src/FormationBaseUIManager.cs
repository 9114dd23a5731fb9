/*
 * Runs a four-slot formation screen. The player selects a slot, then picks a unit from a scrolling
 * list to fill it. Shared state is formationInfo, which holds the four slot names and the
 * candidate units, and checkIndex, the 1-based slot being edited. A subclass supplies
 * formationWuJiangs and wuJiangList and calls LoadValue. Each pick writes a name into
 * formationInfo and redraws the slots and the total fight. Focus then moves to the next empty slot
 * that some unit can fill; if there is none, the list is refreshed for the current slot.
 * FormationBaseWuJiang draws one slot and reports clicks back.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class FormationBaseUIManager<T> : UIManager where T : FormationWuJiangEx
{
    public UILabel fight;
    public UIButton fightBtn;
    public UI3DFX leftFX;
    public UI3DFX rightFX;

    protected int backLevel = 1;

    /// <summary>
    /// Indexed 0 to 3 by LoadFormation, so it must hold at least four slot views in slot order;
    /// CheckFormationPos matches them by formationPos instead.
    /// </summary>
    protected List<FormationBaseWuJiang<T>> formationWuJiangs;
    protected FormationBaseList<T> wuJiangList;

    /// <summary>
    /// 1-based slot being edited. Slots 1 and 2 accept posType 0 units and slots 3 and 4 accept
    /// posType 1; it stays 0 until LoadValue runs.
    /// </summary>
    private int checkIndex;

    /// <summary>
    /// Read by GetAutoIndex, IsExistUnlockedWuJiang and OnWuJiangChecked; LoadValue reads this
    /// field for its slot choice but draws from its argument.
    /// </summary>
    protected FormationResp<T> formationInfo;

    protected Action<object[]> onFight;

    protected override void InitOther()
    {
        base.InitOther();
        ShowWindowAni = true;
        BackWindowAni = true;
        ShowShadow = true;

        // The prefab's container lists must keep this order: label 0 is the fight total, button 0
        // is the fight button, and effects 0 and 1 are the left and right glows.
        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<UI3DFX> fxs = GetComponent<UI3DFxContainer>().ui3dFx;
        List<UIButton> buttons =  GetComponent<UIButtonContainer>().buttons;
        fight = labels[0];
        fightBtn = buttons[0];
        leftFX = fxs[0];
        rightFX = fxs[1];

        // wuJiangList is used on the next line, so LoadTemplateValues must have assigned it by the
        // time it returns.
        LoadTemplateValues();
        wuJiangList.OnDetailClick = OnWuJiangChecked;
    }

    protected virtual string groupName
    {
        get
        {
            return string.Empty;
        }
    }

    protected virtual void LoadTemplateValues()
    {

    }

    /// <summary>
    /// By default, locked entries cannot be picked, which covers both a wrong position type and
    /// padding entries. IsExistUnlockedWuJiang applies the same test, so auto-advance follows any
    /// override.
    /// </summary>
    protected virtual bool isSkipSelect(FormationWuJiangExt<T> wuJiang)
    {
        return wuJiang.isLock;
    }

    /// <summary>
    /// Fills the current slot with the picked unit and replaces any earlier occupant, which then
    /// drops out of isBattled and reappears in the list. Example: checkIndex 3 and unit X gives
    /// wuJiang2 = X. If slot 1 is empty and an unplaced posType 0 unit remains, focus jumps to slot
    /// 1; otherwise slot 3 stays highlighted and the list is rebuilt without X.
    /// </summary>
    private void OnWuJiangChecked(FormationWuJiangExt<T> wuJiang)
    {
        if (isSkipSelect(wuJiang))
            return;

        // A checkIndex outside 1 to 4 writes nothing, but the views below still reload.
        if (checkIndex == 1)
        {
            formationInfo.wuJiang0 = wuJiang.wuJiangEx.wuJiang.name;
        }
        else if (checkIndex == 2)
        {
            formationInfo.wuJiang1 = wuJiang.wuJiangEx.wuJiang.name;
        }
        else if (checkIndex == 3)
        {
            formationInfo.wuJiang2 = wuJiang.wuJiangEx.wuJiang.name;
        }
        else if (checkIndex == 4)
        {
            formationInfo.wuJiang3 = wuJiang.wuJiangEx.wuJiang.name;
        }
        LoadFormation(formationInfo);

        int autoIndex = GetAutoIndex();
        if (autoIndex != -1)
        {
            OnFormationWuJiangChecked(null, autoIndex);
        }
        else
        {
            CheckFormationPos(checkIndex);
            LoadWuJiangList(formationInfo);
            wuJiangList.Reposition();
        }            
    }

    /// <summary>
    /// Scans slots 1 to 4 in order and returns the first empty slot that some unplaced, selectable
    /// unit can fill; returns -1 when there is none. Example: slot 1 filled, slot 2 empty but no
    /// posType 0 units left, slot 3 empty with a posType 1 unit free, so it returns 3.
    /// </summary>
    private int GetAutoIndex()
    {
        int index = -1;
        for (int i = 1; i <= 4; i++)
        {
            string wuJiang = string.Empty;
            if (i == 1)
            {
                wuJiang = formationInfo.wuJiang0;
            }
            else if (i == 2)
            {
                wuJiang = formationInfo.wuJiang1;
            }
            else if (i == 3)
            {
                wuJiang = formationInfo.wuJiang2;
            }
            else if (i == 4)
            {
                wuJiang = formationInfo.wuJiang3;
            }
            if (string.IsNullOrEmpty(wuJiang))
            {
                if (IsExistUnlockedWuJiang(i))
                {
                    index = i;
                    break;
                }
            }
        }
        return index;
    }

    private bool IsExistUnlockedWuJiang(int pos)
    {
        for (int i = 0; i < formationInfo.wuJiangs.Count; i++)
        {
            T wuJiang = formationInfo.wuJiangs[i];
            WuJiangBase wuJiangData = wuJiang.wuJiang;
            if (isBattled(formationInfo, wuJiang))
                continue;
            // && binds tighter than ||, so this reads (slot 1 or 2 and posType 0) or (slot 3 or 4
            // and posType 1); any other posType never fits.
            bool canCheck = (pos == 1 || pos == 2) && wuJiangData.posType == 0 || (pos == 3 || pos == 4) && wuJiangData.posType == 1;
            // Builds a throwaway entry exactly as LoadWuJiangList does, so isSkipSelect judges it
            // the same way as a listed entry.
            FormationWuJiangExt<T> wuJiangExt = new FormationWuJiangExt<T>()
            {
                wuJiangEx = wuJiang,
                isLock = !canCheck,
            };
            if (!isSkipSelect(wuJiangExt))
            {
                return true;
            }
        }
        return false;
    }

    private void OnFormationWuJiangChecked(T wuJiang ,int pos)
    {
        // Clicking the slot already being edited does nothing; otherwise the lock flags are
        // recomputed for the new slot.
        if (pos == checkIndex)
            return;

        checkIndex = pos;

        CheckFormationPos(checkIndex);
        LoadWuJiangList(formationInfo);
        wuJiangList.Reposition();
    }

    /// <summary>
    /// Matches by each view's formationPos, not by list index; an index that matches no view clears
    /// every highlight.
    /// </summary>
    private void CheckFormationPos(int index)
    {
        for (int i = 0; i < formationWuJiangs.Count; i++)
        {
            if (formationWuJiangs[i].formationPos != index)
            {
                formationWuJiangs[i].isChecked = false;
            }
            else
            {
                formationWuJiangs[i].isChecked = true;
            }
        }
    }

    /// <summary>
    /// Exact, case-sensitive name match; an empty, null or unknown name yields null, which
    /// BindValue draws as an empty slot.
    /// </summary>
    private T FindFormationWuJiang(FormationResp<T> formationInfo, string wuJiangName)
    {
        for (int i = 0; i < formationInfo.wuJiangs.Count; i++)
        {
            if (formationInfo.wuJiangs[i].wuJiang.name.Equals(wuJiangName))
            {
                return formationInfo.wuJiangs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Binds all four slot views and sums their fight. Example: units with 1200 and 800 in slots 1
    /// and 3 show "2000". The fight button is disabled only while all four slots are empty.
    /// </summary>
    private void LoadFormation(FormationResp<T> formationInfo)
    {
        int formationFight = 0;
        T wuJiang0 = FindFormationWuJiang(formationInfo, formationInfo.wuJiang0);
        T wuJiang1 = FindFormationWuJiang(formationInfo, formationInfo.wuJiang1);
        T wuJiang2 = FindFormationWuJiang(formationInfo, formationInfo.wuJiang2);
        T wuJiang3 = FindFormationWuJiang(formationInfo, formationInfo.wuJiang3);

        formationWuJiangs[0].BindValue(wuJiang0, OnFormationWuJiangChecked);
        formationWuJiangs[1].BindValue(wuJiang1, OnFormationWuJiangChecked);
        formationWuJiangs[2].BindValue(wuJiang2, OnFormationWuJiangChecked);
        formationWuJiangs[3].BindValue(wuJiang3, OnFormationWuJiangChecked);

        if (wuJiang0 != null) 
        {
            formationFight += wuJiang0.wuJiang.fight;
        }
        if (wuJiang1 != null)
        {
            formationFight += wuJiang1.wuJiang.fight;
        }
        if (wuJiang2 != null)
        {
            formationFight += wuJiang2.wuJiang.fight;
        }
        if (wuJiang3 != null)
        {
            formationFight += wuJiang3.wuJiang.fight;
        }
        fight.text = formationFight.ToString();
        if (wuJiang0 == null && wuJiang1 == null && wuJiang2 == null && wuJiang3 == null)
        {
            ButtonHelper.SetButtonActive(fightBtn, false, true);
        }
        else
        {
            ButtonHelper.SetButtonActive(fightBtn, true, false);
        }        
    }

    /// <summary>
    /// Names act as identity here: any unit whose name matches one of the four slots counts as
    /// placed, including two units that share a name.
    /// </summary>
    private bool isBattled(FormationResp<T> formationInfo, T wuJiang)
    {
        if (wuJiang.wuJiang.name.Equals(formationInfo.wuJiang0) ||
            wuJiang.wuJiang.name.Equals(formationInfo.wuJiang1) ||
            wuJiang.wuJiang.name.Equals(formationInfo.wuJiang2) ||
            wuJiang.wuJiang.name.Equals(formationInfo.wuJiang3)) 
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Placed units are left out. Every other unit is listed, with those that do not fit checkIndex
    /// marked isLock so they stay visible but isSkipSelect rejects them. SortWuJiangList runs
    /// before the list is handed over.
    /// </summary>
    private void LoadWuJiangList(FormationResp<T> formationInfo)
    {
        List<FormationWuJiangExt<T>> wuJiangs = new List<FormationWuJiangExt<T>>();

        for (int i = 0; i < formationInfo.wuJiangs.Count; i++)
        {
            T wuJiang = formationInfo.wuJiangs[i];
            WuJiangBase wuJiangData = wuJiang.wuJiang;
            if (isBattled(formationInfo, wuJiang))
                continue;
            bool canCheck = (checkIndex == 1 || checkIndex == 2) && wuJiangData.posType == 0 || (checkIndex == 3 || checkIndex == 4) && wuJiangData.posType == 1;
            FormationWuJiangExt<T> wuJiangExt = new FormationWuJiangExt<T>()
            {
                wuJiangEx = wuJiang,
                isLock = !canCheck,
            };
            wuJiangs.Add(wuJiangExt);
        }

        SortWuJiangList(wuJiangs);

        wuJiangList.UpdateList(wuJiangs, 0);
        PlayFX();
    }

    private void PlayFX()
    {
        // The side glows run only with more than eight entries: nine starts them, eight stops
        // them. A glow that is already playing is not restarted.
        if (wuJiangList.Data.Length > 8)
        {
            if (!leftFX.IsPlaying)
                leftFX.Play(null);
            if (!rightFX.IsPlaying)
                rightFX.Play(null);
        }
        else
        {
            leftFX.Stop();
            rightFX.Stop();
        }
    }

    protected virtual void SortWuJiangList(List<FormationWuJiangExt<T>> wuJiangs)
    {
    }

    /// <summary>
    /// Entry point for subclasses. It starts on the first fillable empty slot, or on slot 1 when
    /// none qualifies. checkIndex is set before LoadWuJiangList because the lock flags depend on
    /// it.
    /// </summary>
    protected void LoadValue(FormationResp<T> formationInfo)
    {
        int autoIndex = GetAutoIndex();
        checkIndex = autoIndex != -1 ? autoIndex : 1;

        LoadFormation(formationInfo);
        CheckFormationPos(checkIndex);
        LoadWuJiangList(formationInfo);
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // Nothing loads asynchronously, so completion is reported at once.
        onFinished();
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();

        wuJiangList.Reposition();
        PlayFX();
    }

    /// <summary>
    /// Passes the four slot names in view order, with an empty string for each empty slot.
    /// </summary>
    protected bool CheckHasFormationWujiang()
    {
        return CheckStatusHelper.CheckFormationWuJiang(formationWuJiangs.ConvertAll(wuj=>wuj.wuJiangName));
    }

    protected virtual void DoFightClick()
    {

    }

    protected void OnFightBtnClick(GameObject sender)
    {
        DoFightClick();
    }

    protected void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(gameObject, null);
    }

    protected override void DoAfterEnable()
    {
        // A click on the shadow background closes the window the same way the close button does.
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
    }
}

/// <summary>
/// Draws one formation slot: an empty placeholder or a unit's level, stars, title, icon, frame and
/// talent. It forwards clicks to the manager with its unit and formationPos.
/// </summary>
public class FormationBaseWuJiang<T> : MonoBehaviour where T : FormationWuJiangEx
{
    public UILabel level;
    public UILabel title;
    public UISprite icon;
    public UISprite spItemFrame;
    public GameObject star;
    public UI3DFX checkFx;
    public UISprite talent;

    public OnClickWrapper clickEvent;

    /// <summary>
    /// 1-based slot number, compared with checkIndex by CheckFormationPos and passed back on click.
    /// </summary>
    public int formationPos;

    private T wuJiang;

    private Action<T, int> onClickAction;
    private bool check;

    /// <summary>
    /// Fixed container order: labels are level then title, sprites are icon, frame, talent, and
    /// object 0 holds the stars.
    /// </summary>
    protected virtual void Awake()
    {
        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
        List<GameObject> gameObjects = GetComponent<GameObjectContainer>().pars;
        List<UI3DFX> fxs = GetComponent<UI3DFxContainer>().ui3dFx;
        List<OnClickWrapper> clickWrappers = GetComponent<OnClickContainer>().onClickWrappers;

        level = labels[0];
        title = labels[1];

        icon = sprites[0];
        spItemFrame = sprites[1];

        star = gameObjects[0];
        checkFx = fxs[0];

        talent = sprites[2];

        clickEvent = clickWrappers[0];
    }

    public string wuJiangName
    {
        get
        {
            // An empty slot reports an empty string, which CheckHasFormationWujiang receives for
            // that slot.
            if (wuJiang == null)
                return string.Empty;
            return wuJiang.wuJiang.name;
        }
    }

    public bool isChecked
    {
        get { return check; }
        // Setting true starts the highlight effect without restarting one that is already playing;
        // false stops it.
        set 
        {
            check = value;
            if(check)
            {
                if(!checkFx.IsPlaying)
                    checkFx.Play(null);
            }
            else
            {
                checkFx.Stop();
            }
        }
    }

    private void DoOnClick(GameObject sender)
    {
        // Clicks on the highlighted slot are dropped. Empty slots still report, with a null unit,
        // so an empty slot can be selected.
        if(onClickAction != null)
        {
            if(!isChecked)
                onClickAction(wuJiang, formationPos);
        }
    }

    /// <summary>
    /// Rebinds the click handler on every call. A null unit clears the visuals and the highlight; a
    /// real unit leaves the highlight for CheckFormationPos to set.
    /// </summary>
    public virtual void BindValue(T data, Action<T, int> onClickEvent)
    {
        wuJiang = data;
        clickEvent.onClick = DoOnClick;
        onClickAction = onClickEvent;

        if (data == null)
        {
            isChecked = false;
            level.gameObject.SetActive(false);
            star.SetActive(false);
            title.text = Localization.instance.Get("waitForBattle");
            icon.spriteName = string.Empty;
            spItemFrame.spriteName = "ui_com_wupinbai2";
            talent.spriteName = string.Empty;
        }
        else
        {
            level.gameObject.SetActive(true);
            star.SetActive(true);
            level.text = data.wuJiang.level.ToString();
            StarHelper.ShowStar(star, data.wuJiang.star, title.depth, Vector3.zero, new Vector3(16, 0, 0), 20, true);
            title.text = ResTableFullNameWrapper.GetItem("actor", data.wuJiang.name, "title");
            AtlasHelper.BindDropSprite(icon, data.wuJiang.name);
            spItemFrame.spriteName = StarHelper.StarFrame(data.wuJiang.star);
            talent.spriteName = AssetHelper.TalentIcon(data.wuJiang.name);
        }
    }
}
