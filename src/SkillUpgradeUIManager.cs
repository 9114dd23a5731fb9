/*
 * Drives the skill upgrade window for one WuJiang. The field type selects which of three skills is
 * shown, and CheckSkill, NextAttr, SkillMat and the level-up checks all read it. Show sets type
 * and the click handlers. LoadValue rebinds the current-to-next comparison, the material count and
 * the skill tabs, and a tab click changes type and reloads. Level-up checks locally, sends the
 * request, and on success reloads and plays a timed success animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillUpgradeUIManager:WuJiangDetailUIBase<SkillUpgradeUIManager>
{
    public UISprite fromIcon;

    public UILabel fromTitle;

    public UISprite fromStar;

    public UILabel fromDesp;

    public UISprite toIcon;

    public UILabel toTitle;

    public UISprite toStar;

    public UILabel toDesp;

    public UISprite matIcon;
    public UISprite matFrame;
    public UISprite jinengshu;

    public UILabel matTitle;

    public UILabel matNum;

    public UIButton levelupBtn;

    public GameObject success;
	public GameObject successShadow;

	public UI3DFX successFx;

    public GameObject mainWindow;
    public GameObject matWindow;
    public GameObject fromObj;
    public GameObject toObj;
    public UISprite background;
    public GameObject huawen;

    public SkillItemProp activeSkillItem;
    public SkillItemProp autoSkill1Item;
    public SkillItemProp autoSkill2Item;

    public GameObject activeSkillLevelupHint;
    public GameObject autoSkill1LevelupHint;
    public GameObject autoSkill2LevelupHint;

    public OnClickWrapper	onAddClick;
    public OnClickWrapper	onBreakUpClick;
    public OnClickWrapper	onActiveSkillClick;
    public OnClickWrapper	onAutoSkill1Click;
    public OnClickWrapper	onAutoSkill2Click;

    public GameObject stretch;

    protected override void Awake()
    {
        base.Awake();

        // Fields are taken by position from the container lists, so each index must match the
        // order the prefab fills them in; onClicks[0] is not used here.
        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
        List<OnClickWrapper> onClicks = GetComponent<OnClickContainer>().onClickWrappers;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;

        List<UI3DFX> ui3dFx = GetComponent<UI3DFxContainer>().ui3dFx;

        List<UIButton> buttons = GetComponent<UIButtonContainer>().buttons;

        fromIcon = sprites[0];
        fromTitle = labels[0];
        fromStar = sprites[1];
        fromDesp = labels[1];

        toIcon = sprites[2];
        toTitle = labels[2];
        toStar = sprites[3];
        toDesp = labels[3];

        matIcon = sprites[4];
        matFrame = sprites[5];
        jinengshu = sprites[6];
        matTitle = labels[4];
        matNum = labels[5];

        levelupBtn = buttons[0];

        success = pars[0];
        successShadow = pars[1];
        successFx = ui3dFx[0];
        mainWindow = pars[2];
        matWindow = pars[3];
        fromObj = pars[4];
        toObj = pars[5];
        background = sprites[7];
        huawen = pars[6];

        // Each skill tab gets its own SkillItemProp, which reads its own parts from containers on
        // that object.
        activeSkillItem = pars[7].AddComponent<SkillItemProp>();
        autoSkill1Item = pars[8].AddComponent<SkillItemProp>();
        autoSkill2Item = pars[9].AddComponent<SkillItemProp>();

        activeSkillLevelupHint = pars[10];
        autoSkill1LevelupHint = pars[11];
        autoSkill2LevelupHint = pars[12];

        onAddClick = onClicks[1];
        onBreakUpClick = onClicks[2];
        onActiveSkillClick = onClicks[3];
        onAutoSkill1Click = onClicks[4];
        onAutoSkill2Click = onClicks[5];

        stretch = pars[13];
    }

    void OnAddClick(UnityEngine.GameObject sender)
    {
        // With no material configured there is nothing to guide towards.
        UseMaterial mat = SkillMat;
        if(string.IsNullOrEmpty(mat.name)){
            return;
        }

        // Passed to the drop guide window so it can reload this view, notify the owner and refresh
        // the top window.
        System.Action onUpdate = () => {
            DoUpdateValue();
        };

		SingletonBehaviour<UIController>.instance.ShowWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject,"ui_win_dropguide",new object[] {mat.name,mat.needCount,onUpdate,wuJiang.name} ,true);
    }

    

    /// <summary>
    /// Selected skill: 1 is the active skill, 2 the first auto skill, and any other value,
    /// including the default -1 from Show, the second auto skill.
    /// </summary>
    int type;

    Skill CheckSkill
    {
        get
        {
            if (type == 1)
            {
                return wuJiang.activeSkill;
            }
            else if (type == 2)
            {
                return wuJiang.autoSkill1;
            }
            else
            {
                return wuJiang.autoSkill2;
            }
        }
    }

    SkillAttr NextAttr
    {
        get
        {
            if (type == 1)
            {
                return wuJiang.activeSkillNextAttr;
            }
            else if(type == 2)
            {
                return wuJiang.autoSkill1NextAttr;
            }
            else
            {
                return wuJiang.autoSkill2NextAttr;
            }
        }
    }

    UseMaterial SkillMat
    {
        get
        {
            if (type == 1)
            {
                return wuJiang.activeSkillMat;
            }
            else if (type == 2)
            {
                return wuJiang.autoSkill1Mat;
            }
            else
            {
                return wuJiang.autoSkill2Mat;
            }
        }
    }

    /// <summary>
    /// True only when the player level gate, the level cap and the material count all pass; it
    /// drives the level-up button state.
    /// </summary>
    bool CanLevelupSkill
    {
        get
        {
            return unlock && notMaxLevel && matEnough;
        }
    }

    bool unlock
    {
        get
        {
            // Equal levels pass, e.g. level 20 against a gate of 20.
            return SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level >= SingletonBehaviour<HttpWrapper>.instance.SysInfo.skillupLevel;
        }
    }

    bool notMaxLevel
    {
        get
        {
            // The cap itself is excluded, so a skill whose breakLevel equals maxSkillLevel cannot
            // go further.
            if (type == 1)
			{
				return wuJiang.activeSkill.detail.breakLevel < SingletonBehaviour<HttpWrapper>.instance.SysInfo.maxSkillLevel;
			}
            else if (type == 2)
			{
				return wuJiang.autoSkill1.detail.breakLevel < SingletonBehaviour<HttpWrapper>.instance.SysInfo.maxSkillLevel;
			}
			else
			{
				return wuJiang.autoSkill2.detail.breakLevel < SingletonBehaviour<HttpWrapper>.instance.SysInfo.maxSkillLevel;
            }
        }
    }

    bool matEnough
    {
        get
        {
            if (type == 1)
            {
                // A missing package entry counts as not enough; otherwise need must not exceed
                // owned, e.g. need 3 with 3 owned passes, and with 2 owned fails.
                PackageItemInfo info = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(wuJiang.activeSkillMat.name);
                return !(null == info || wuJiang.activeSkillMat.needCount > info.count);
            }
            else if (type == 2)
            {
                PackageItemInfo info = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(wuJiang.autoSkill1Mat.name);

                return !(null == info || wuJiang.autoSkill1Mat.needCount > info.count);
            }
            else
            {
                PackageItemInfo info = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(wuJiang.autoSkill2Mat.name);

                return !(null == info || wuJiang.autoSkill2Mat.needCount > info.count);
            }
        }
    }

    bool CheckSkillUp()
    {
        // Checks run in a fixed order and only the first failure is shown as a floating message,
        // so a locked player never sees the max-level or material messages.
        string msg;
        Localization lang = Localization.instance;

        if (!unlock)
        {
            msg = string.Format(lang.Get("skillupUnlock"), SingletonBehaviour<HttpWrapper>.instance.SysInfo.skillupLevel);
            SingletonBehaviour<FloatView>.instance.Show(msg);
            return false;
        }

        if (!notMaxLevel)
        {
            msg = lang.Get("skillupmaxlevel");
            SingletonBehaviour<FloatView>.instance.Show(msg);
            return false;
        }

        if (!matEnough)
        {
            msg = lang.Get("skillupmatnotenough");
            SingletonBehaviour<FloatView>.instance.Show(msg);
            return false;
        }

        return true;
    }

    void BindValue()
    {
        // The title text comes from the current skill's resource and is reused on both sides; only
        // its colour follows each side's break level.
        string skillName = ResTableFullNameWrapper.GetItem("skill", CheckSkill.detail.resName,"title");
        AtlasHelper.BindSkillSprite(fromIcon,CheckSkill.detail.resName);
        fromTitle.text = string.Format("[{0}]{1}[-]", StarHelper.LabelColor(CheckSkill.detail.breakLevel), skillName);

        fromStar.spriteName = StarHelper.ItemFrame(CheckSkill.detail.breakLevel);
        // Description keys append the break level, e.g. desp2 for level 2; the next-level side
        // uses NextAttr's level.
        fromDesp.text = ResTableFullNameWrapper.GetItem("skill", CheckSkill.detail.resName,"desp" + CheckSkill.detail.breakLevel);

        AtlasHelper.BindSkillSprite(toIcon,NextAttr.resName);
        string color = StarHelper.LabelColor(NextAttr.breakLevel);
        toTitle.text = string.Format("[{0}]{1}[-]", color, skillName);

        toStar.spriteName = StarHelper.ItemFrame(NextAttr.breakLevel);
        toDesp.text = ResTableFullNameWrapper.GetItem("skill",NextAttr.resName,"desp" + NextAttr.breakLevel);

        // Below the cap the wide layout with material and next level is shown; at the cap only the
        // current skill remains.
        if (CheckSkill.detail.breakLevel < SingletonBehaviour<HttpWrapper>.instance.SysInfo.maxSkillLevel)
        {
            CalcPosition(false);
            UseMaterial mat = this.SkillMat;
            // With no material name every material widget is blanked and a fixed empty frame is
            // used.
            if(string.IsNullOrEmpty(this.SkillMat.name)){
                matIcon.spriteName = string.Empty;
                matFrame.spriteName = "ui_com_wupinbai2";
                jinengshu.spriteName = string.Empty;
                matTitle.text = string.Empty;
                matNum.text = string.Empty;
            }else{
                matFrame.spriteName = StarHelper.ItemFrame( DropHelper.DropColor (mat.name));
                matTitle.text = DropHelper.DropTitle (mat.name);
                AtlasHelper.BindDropSprite(matIcon,mat.name);
                jinengshu.spriteName = DropHelper.jinengshuIcon(mat.name);

                PackageItemInfo pkgItem = SingletonBehaviour<HttpWrapper>.instance.GetPackageItem(mat.name);
                string colorMatNum;

                // None owned colours the whole count one way, too few colours only the owned part
                // differently, and enough uses a third colour. The label always reads
                // owned/needed, with 0 for a missing entry.
                if (null == pkgItem || 0 == pkgItem.count)
                {
                    colorMatNum = "[ff0000]{0}/{1}[-]";

                }
                else if (pkgItem.count < mat.needCount)
                {
                    colorMatNum = "[ff0000]{0}[-][ffcd00]/{1}[-]";
                }
                else
                {
                    colorMatNum = "[00ff00]{0}/{1}[-]";
                }

                matNum.text = string.Format(colorMatNum, null == pkgItem ? 0 : pkgItem.count, mat.needCount);
            }

            // The button is only set in this branch; the max-level layout does not touch it.
            ButtonHelper.SetButtonActive(levelupBtn, CanLevelupSkill);
        }
        else
        {
            CalcPosition(true);
        }
        
        
    }

    private void CalcPosition(bool isMaxLevel)
    {
        // Fixed offsets and background widths for the two layouts; the max-level one also hides
        // the material window and the next-level panel.
        if (isMaxLevel)
        {
            SetPositionX(fromObj, 0);
            SetPositionX(mainWindow, -377);
            SetPositionX(huawen, 120);
            background.width = 292;
            matWindow.SetActive(false);
            toObj.SetActive(false);
        }
        else
        {
            SetPositionX(fromObj, -80);
            SetPositionX(mainWindow, -590);
            SetPositionX(huawen, 333);
            background.width = 505;
            matWindow.SetActive(true);
            toObj.SetActive(true);
        }
    }

    void LoadHint()
    {
        // Each tab's hint comes from the detail manager's check for that skill and its material,
        // independent of type.
        this.activeSkillLevelupHint.SetActive(wujiangdetailUIManager.CanSkillup(wuJiang.activeSkill,wuJiang.activeSkillMat));
        this.autoSkill1LevelupHint.SetActive(wujiangdetailUIManager.CanSkillup(wuJiang.autoSkill1,wuJiang.autoSkill1Mat));
        this.autoSkill2LevelupHint.SetActive(wujiangdetailUIManager.CanSkillup(wuJiang.autoSkill2,wuJiang.autoSkill2Mat));
    }

    void LoadSkill()
    {
        // Each tab gets type so that only the matching skill shows as selected.
        this.activeSkillItem.BindValue(this.wuJiang.activeSkill,type);
        this.autoSkill1Item.BindValue(this.wuJiang.autoSkill1,type);
        this.autoSkill2Item.BindValue(this.wuJiang.autoSkill2,type);
        LoadHint();
    }

    protected override void LoadValue()
    {
        // Base loading runs first, then this window's comparison panel and tabs.
        base.LoadValue();
        BindValue();
        LoadSkill();
    }



    protected override void Show(WuJiang wuJ, System.Action update, int subType = -1)
    {
        // type is stored first because the skill getters and level-up checks read it.
        this.type = subType;
        // Success visuals left over from an earlier showing are hidden.
        this.success.SetActive(false);
        this.successShadow.SetActive(false);
        this.stretch.SetActive(false);

        this.onAddClick.onClick = OnAddClick;

        this.onBreakUpClick.onClick = OnBreakupClick;

        this.onActiveSkillClick.onClick = OnactiveSkillClick;
        this.onAutoSkill1Click.onClick = OnautoSkill1Click;
        this.onAutoSkill2Click.onClick = OnautoSkill2Click;

        base.Show(wuJ, update);
    }

    public static GameObject Show(GameObject parent, GameObject obj, WuJiang wuJ, int skillType, System.Action update)
    {

        // Obtains the manager for the ui_win_skillupgrade window from the base class's static
        // Show, then runs the instance Show with the requested skill type.
        SkillUpgradeUIManager mgr = Show(parent, obj, "ui_win_skillupgrade");

        mgr.Show(wuJ, update, skillType);
        return mgr.gameObject;

    }

    public static void ChangeWuJiang(GameObject obj, WuJiang wuJ)
    {
        // Forwards to the manager attached to obj, so obj must carry this component.
        SkillUpgradeUIManager mgr = obj.GetComponent<SkillUpgradeUIManager>();
        mgr.ChangeWuJiang(wuJ);
    }

	void OnactiveSkillClick(GameObject sender)
    {
        // Clicking the tab that is already selected does nothing; otherwise any running success
        // animation is stopped before reloading.
        if (this.type != 1)
        {
            StopFX();
            this.type = 1;
            LoadValue();
        }

    }

    void OnautoSkill1Click(GameObject sender)
    {
        if (this.type != 2)
        {
            StopFX();
            this.type = 2;
            LoadValue();
        }
    }

    void OnautoSkill2Click(GameObject sender)
    {
        if (this.type != 3)
        {
            StopFX();
            this.type = 3;
            LoadValue();
        }
    }
	
	void StopFX(){
		// StopCoroutine by name only stops runs started by name, which is how OnBreakupClick
		// starts ShowSuccess.
		successFx.Stop ();
		this.StopCoroutine ("ShowSuccess");
		success.SetActive (false);
        this.stretch.SetActive(false);
	}
	
	/// <summary>
	/// Timed with realtimeSinceStartup so it runs even when Time.timeScale is zero. For 0.5 s the
	/// scale comes from MyTween.EaseOutBack with 0.1, 1.2 and progress from 0 to 1. It then snaps
	/// to 1.2, holds for 0.5 s and hides everything again.
	/// </summary>
	IEnumerator ShowSuccess(){
        this.stretch.SetActive(true);
        SingletonBehaviour<AudioManager>.instance.PlayUI("music_succeed");
        this.success.SetActive(true);
		this.successFx.Play(null);
		
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < 0.5f)
		{
           float value = LocalUtils.Animations.MyTween.EaseOutBack(0.1f,1.2f,(Time.realtimeSinceStartup - startTime)/0.5f);
           success.transform.localScale = new Vector3(value,value,value);
			yield return null;
		}
		
        success.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
		startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < 0.5f)
		{
			yield return null;
		}
		success.SetActive(false);
		successFx.Stop();

        this.stretch.SetActive(false);
	}

    void OnBreakupClick(GameObject sender)
    {
        // The local checks show their own message and stop the request.
        if (!CheckSkillUp()) return;

        StopFX();

        // The skill is captured now so the request uses its break level from before any reload.
        Skill skill = CheckSkill;


        System.Action<int> onSkillLevelup = delegate(int status)
        {
            // Status 0 is success; any other status is shown through a localized key built from
            // it, e.g. SkillLevelupStatus_2.
            if (status == 0)
            {
                LoadValue();
                onPropUpdate();
				StartCoroutine ("ShowSuccess");
            }
            else
            {
                string message = Localization.instance.Get("SkillLevelupStatus_" + status);
                SingletonBehaviour<FloatView>.instance.Show(message, true, 3);
            }
        };
        // Called with the material name and count before the request is sent, whatever its result.
        TDGAItem.OnUse (SkillMat.name, SkillMat.needCount);
        // Sends the WuJiang name, the skill's current break level and the selected type.
        SingletonBehaviour<HttpWrapper>.instance.SkillLevelup(wuJiang.name, skill.detail.breakLevel, type, onSkillLevelup);

    }


    void DoUpdateValue()
    {
        // Same reload as a successful level-up, plus a top window refresh, without the success
        // animation.
        LoadValue();
        onPropUpdate();
        SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
    }


}
