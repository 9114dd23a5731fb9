/*
 * Shows one small stage's details within its big stage: title, description, stars, power cost,
 * attempts left, recommended and current fight power, drops, and the saved formation's wuJiang.
 * Opening expects parameters in the order big-stage info, small-stage info, update callback, and
 * the formation comes from HttpWrapper for that big stage. Three buttons gate on attempts left,
 * power and stars, then open the formation window, start a battle or open the sweep window.
 * ChangeValue refreshes both this view and the opener after a sweep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class qunxiongxiaoguandetailUIManager : UIManager
{
    private const string groupName = "QunXiongXiaoGuanDetail";

    public UILabel daguanName;
    public UILabel myFightCapacity;
    public UILabel recFightCapacity;
    public UILabel leaveCount;
    public UILabel desp;
    public UILabel power;
    public UILabel level;
    public List<DropItem> drops;
    public List<WuJiangItem> wuJiangs;
    public UIButton saodang;
    public UIButton tiaozhan;
    public UIButton zhenrong;
    public GameObject starRoot;

    
    private QunXiongDaGuanInfo daGuan;
    private QunXiongXiaoGuanInfo xiaoGuan;
    private Formation formation;
    private Action onUpdate; 
    private int country;


 
    #region private
    
    protected override void InitOther()
    {
        ShowWindowAni = true;
        BackWindowAni = true;

        ShowShadow = true;
        resetTopWindow = true;
        
        var labels = GetComponent<UILabelContainer>().labels;
        var pars = GetComponent<GameObjectContainer>().pars;
        var btns = GetComponent<UIButtonContainer>().buttons;

        daguanName = labels[0];
        myFightCapacity = labels[1];
        recFightCapacity = labels[2];
        leaveCount = labels[3];
        desp = labels[4];
        power = labels[5];
        level = labels[6];
        drops = new List<DropItem> { pars[0].AddComponent<DropItem>(), pars[1].AddComponent<DropItem>(), pars[2].AddComponent<DropItem>(), pars[3].AddComponent<DropItem>() };
        wuJiangs = new List<WuJiangItem> { pars[4].AddComponent<WuJiangItem>(), pars[5].AddComponent<WuJiangItem>(), pars[6].AddComponent<WuJiangItem>(), pars[7].AddComponent<WuJiangItem>() };
        saodang = btns[0];
        tiaozhan = btns[1];
        zhenrong = btns[2];
        starRoot = pars[8];
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        daGuan = (QunXiongDaGuanInfo)pars[0];
        xiaoGuan = (QunXiongXiaoGuanInfo)pars[1];
        onUpdate = (Action)pars[2];

        formation = SingletonBehaviour<HttpWrapper>.instance.QunXiongFormation(daGuan.id);

        // The country must be set before any formation window opens, since the wuJiang filter
        // reads it.
        LoadCountry();

        LoadValue();

        onFinished();
    }

    private void LoadValue()
    {
        var ResTbl = ResTableContainer.Get(QunXiongTbl.QunXiong_tbl);

        // Clearing the stars when this stage has none keeps stars from an earlier bind from
        // remaining under starRoot.
        if (xiaoGuan.star > 0)
        {
            StarHelper.ShowStar(starRoot, xiaoGuan.star, daguanName.depth, Vector3.zero, new Vector3(30, 0, 0), 30);
        }
        else
        {
            StarHelper.ClearStar(starRoot);
        }        

        var key = QunXiongTbl.GetXiaoGuanKey(xiaoGuan.daguanId, xiaoGuan.id);
        var vals = ResTbl.GetRow(key, new[] { "title", "desp"});
        daguanName.text = vals[0];
        desp.text = vals[1];

        power.text = daGuan.power.ToString();
        level.text = "Lv." + xiaoGuan.unlockLevel;
        // Shows attempts as remaining over total, for example 3/5.
        leaveCount.text = daGuan.leaveCount + "/" + daGuan.totalCount;

        myFightCapacity.text = SingletonBehaviour<HttpWrapper>.instance.GetFormationFight(formation).ToString();
        recFightCapacity.text = xiaoGuan.fight.ToString();

        //掉落物品最多显示4个,并且不重复。
        var dropItemNames = new List<string>();
        // This is the same merge as on the big-stage screen, but for this stage only: wep[ entries
        // collapse into one material name, duplicates are dropped, and at most four are shown.
        foreach (var dropItem in xiaoGuan.dropItems)
        {
            var item = dropItem.StartsWith("wep[") ? "item_tongyongcailiao1" : dropItem;
            if (!dropItemNames.Contains(item))
            {
                dropItemNames.Add(item);
            }
        }

        for (var i = 0; i < drops.Count; ++i)
        {
            if (i < dropItemNames.Count)
            {
                drops[i].BindValue(dropItemNames[i]);
            }
            else
            {
                drops[i].BindValue(string.Empty);
            }
        }

        // Formation entries map to slots by position. Each entry is resolved by name to a full
        // wuJiang for its name, star and level, and unused slots are blanked with empty values.
        var wuJiangNames = formation.wuJiangs;
        for (var i = 0; i < wuJiangs.Count; ++i)
        {
            if (i < wuJiangNames.Count)
            {
                var wuJ = SingletonBehaviour<HttpWrapper>.instance.GetWuJiang(wuJiangNames[i].wuJiang);
                wuJiangs[i].BindValue(wuJ.name, wuJ.star, wuJ.level);
            }
            else
            {
                wuJiangs[i].BindValue(string.Empty, 0, 0);
            }
        }

        // Example: 2 attempts left, 2 stars and 3 wuJiang in the formation turn sweep off,
        // challenge on and formation on. With 0 attempts all three are off.
        ButtonHelper.SetButtonActive(saodang, daGuan.leaveCount > 0 && xiaoGuan.star >= 3, true);
        ButtonHelper.SetButtonActive(tiaozhan, daGuan.leaveCount > 0 && formation.wuJiangs.Count > 0, true);
        ButtonHelper.SetButtonActiveExt(zhenrong, daGuan.leaveCount > 0, true);
    }

    /// <summary>
    /// This is the callback from the formation window, and it expects every element of obj to be a
    /// string name.
    /// </summary>
    private void OnFormationFight(object[] obj)
    {
        // 阵容信息发生了变化
        var objStrings = Array.ConvertAll(obj, o => (string)o);
        if (CheckStatusHelper.CheckFormationWuJiang(new List<string>(objStrings)))
        {
            TDGAItem.OnUse("Power", daGuan.power);
            // Power is recorded as used before the battle loader starts. Once the window has
            // returned, message 125 is broadcast with the chosen names.
            SingletonBehaviour<BattleLoading>.instance.ResetShow(delegate()
            {
                ReturnBack(SingletonBehaviour<UIController>.instance.uiManager.gameObject, 2, () =>
                {
                    MsgCenterT<int>.instance.Broadcast(125, obj);
                });
            });
        }
    }

    private void LoadCountry()
    {
        // Maps the big-stage id to the country used to filter wuJiang (1→1, 2→2, 3→0, 4→3). Any
        // other id leaves the previous country value in place.
        switch (daGuan.id)
        {
            case 1:
                country = 1;
                break;
            case 2:
                country = 2;
                break;
            case 3:
                country = 0;
                break;
            case 4:
                country = 3;
                break;

            default:
                break;
        }
    }

    #endregion

    #region click event
    private void OnZhenRongClick(GameObject sender)
    {
        if (CheckLeaveCount())
        {
            if (SingletonBehaviour<TopWindowContent>.instance.CheckPower(daGuan.power))
            {
                Action<object[]> act = OnFormationFight;
                var closeStr = Localization.instance.Get("fight");
                // Only entries flagged as wuJiang whose county equals the mapped country are
                // selectable.
                Func<WuJiangBase, bool> isSelected = wuJ => wuJ.isWuJiang && wuJ.county == country;
                // Parameters go in the order formation, result callback, close label, filter, and
                // the callback receives the chosen names.
                ShowWindow(gameObject, "ui_win_pveformation", new object[] { formation, act, closeStr, isSelected }, true);
            }
        }
    }

    private void OnTiaoZhanClick(GameObject sender)
    {
        // The checks run in the order attempts, formation, power, so an earlier failure skips the
        // later checks.
        if (CheckLeaveCount())
        {
            if (CheckStatusHelper.CheckFormationWuJiang(formation))
            {
                if (SingletonBehaviour<TopWindowContent>.instance.CheckPower(daGuan.power))
                {
                    TDGAItem.OnUse("Power", daGuan.power);
                    SingletonBehaviour<BattleLoading>.instance.ResetShow(delegate
                    {
                        ReturnBack(gameObject, () =>
                        {
                            // Names for formation positions 1 to 4 are read at broadcast time,
                            // after the window has returned.
                            MsgCenterT<int>.instance.Broadcast(125,
                                new object[] { formation.checkWuJiangName(1),formation.checkWuJiangName(2),formation.checkWuJiangName(3),formation.checkWuJiangName(4) });
                        });
                    });
                }
            }
        }        
    }

    /// <summary>
    /// Passed to the sweep window so that after a sweep the attempts and stars are redrawn and
    /// onUpdate lets the opener refresh. onUpdate is invoked directly, so it must be non-null.
    /// </summary>
    private void ChangeValue()
    {
        LoadValue();

        onUpdate();
    }

    private bool CheckLeaveCount()
    {
        return CheckStatusHelper.CheckLeaveCount(daGuan.leaveCount);
    }

    private void OnSaoDangClick(GameObject sender)
    {
        // A sweep requires attempts, enough power, three stars and the sweep check, in that order,
        // and ChangeValue is handed to that check as well.
        if (CheckLeaveCount())
        {
            if (SingletonBehaviour<TopWindowContent>.instance.CheckPower(daGuan.power))
            {
                if (CheckStatusHelper.CheckThreeStar(xiaoGuan.star))
                {
                    if (CheckStatusHelper.CheckSaodangling(ChangeValue))
                    {
                        Action act = ChangeValue;
                        ShowWindow(sender, "ui_win_saodang", new object[] { ESaodangType.qunxiong, xiaoGuan, act, daGuan }, true);
                    }
                }
            }
        }
    }

    private void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(gameObject, null);
    }
    #endregion
    
    protected override void DoAfterEnable()
    {
        // Clicking the shadow behind the window closes it the same way as the close button.
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
    }
}
