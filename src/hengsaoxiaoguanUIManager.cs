/*
 * Shows one group of up to six sub-stages: a title looked up in the "hengsao" table, a power
 * value, a remaining/total count, and one slot per sub-stage. DoInitShow stores the group passed
 * as pars[0], and LoadValue fills the labels and binds each slot. Clicking a slot records it as
 * currentXiaoGuan and, if the player's level is high enough, opens a detail window. While enabled,
 * the window listens for two messages: StartFightClick sends a start request, and LevelLoaded
 * moves on to the battle window. Both handlers read currentXiaoGuan.
 */
using System.Collections.Generic;
using UnityEngine;

public class hengsaoxiaoguanUIManager : UIManager {

    public UILabel title;
    public UILabel power;
    public UILabel count;
    public List<HengSaoXiaoGuanProp> xiaoGuanProps;

    private HengSaoDaGuanAll daGuanInfo;

    private HengSaoXiaoGuanInfo currentXiaoGuan;

    protected override void InitOther()
    {
        ShowWindowAni = true;
        BackWindowAni = true;
        ShowShadow = true;

        var labels = GetComponent<UILabelContainer>().labels;
        var pars = GetComponent<GameObjectContainer>().pars;

        title = labels[0];
        power = labels[1];
        count = labels[2];
        // Exactly six slots are built from pars[0] to pars[5], so LoadValue can show at most six
        // sub-stages.
        xiaoGuanProps = new List<HengSaoXiaoGuanProp> {
            pars[0].AddComponent<HengSaoXiaoGuanProp>(),
            pars[1].AddComponent<HengSaoXiaoGuanProp>(),
            pars[2].AddComponent<HengSaoXiaoGuanProp>(),
            pars[3].AddComponent<HengSaoXiaoGuanProp>(),
            pars[4].AddComponent<HengSaoXiaoGuanProp>(),
            pars[5].AddComponent<HengSaoXiaoGuanProp>(),
        };

    }

    protected override void DoInitShow(object[] pars, System.Action onFinished)
    {
        // Reset on each show, so a slot must be clicked before either fight handler runs.
        currentXiaoGuan = null;
        daGuanInfo = (HengSaoDaGuanAll)pars[0];
        LoadValue();

        if( onFinished != null )
        {
            onFinished();
        }

    }

    private void LoadValue()
    {
        var conf = ResTableContainer.Get("hengsao");
        title.text = conf.Get(HengSaoTbl.GetDaGuanKey(daGuanInfo.info.id), "title");
        power.text = daGuanInfo.info.power.ToString();
        // For example, leaveCount 3 and totalCount 5 display as "3/5".
        count.text = string.Format("{0}/{1}", daGuanInfo.info.leaveCount, daGuanInfo.info.totalCount);
        for( int i = 0; i < xiaoGuanProps.Count; ++i )
        {
            // With four sub-stages, slots 0 to 3 are bound and shown, and slots 4 and 5 are
            // hidden.
            if( i < daGuanInfo.xiaoguans.Count )
            {
                xiaoGuanProps[i].gameObject.SetActive(true);
                xiaoGuanProps[i].BindValue(daGuanInfo.xiaoguans[i], OnXiaoGuanClick);
            }
            else
            {
                xiaoGuanProps[i].gameObject.SetActive(false);
            }
        }

    }

    private void OnXiaoGuanClick( HengSaoXiaoGuanInfo xiaoGuan)
    {
        currentXiaoGuan = xiaoGuan;
        var player = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        // Below unlockLevel the selection is still recorded, but no window opens.
        if (player.Level >= xiaoGuan.unlockLevel)
        {
            // LoadValue is passed to the detail window, so calling it rebuilds the labels and
            // slots from daGuanInfo.
            var onClose = new System.Action( LoadValue );
            ShowWindow(gameObject, "ui_win_hengsaoxiaoguandetail", new object[] { daGuanInfo.info, xiaoGuan ,onClose }, true, null);
        }

    }

    private void OnCloseBtnClick(GameObject sender )
    {
        ReturnBack(gameObject, null);
    }

    protected override void DoAfterEnable()
    {
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
    }

    protected override void DoEnable()
    {
        // These subscriptions are undone in DoDisable, so both handlers run only while this window
        // is enabled.
        MsgCenterT<int>.instance.Subscribe(116, LevelLoaded);
        MsgCenterT<int>.instance.Subscribe(125, StartFightClick);
        SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2f);
    }

    protected override void DoDisable()
    {
        MsgCenterT<int>.instance.Unsubscribe(116, LevelLoaded);
        MsgCenterT<int>.instance.Unsubscribe(125, StartFightClick);
    }

    private void LevelLoaded(object obj)
    {
        // obj must be an object[] holding a Soldier[] at 0 and an Action at 1. Once the transition
        // to the battle window finishes, that action runs and the loading screen is hidden.
        ReturnBack(gameObject, () =>
        {
            var soldiers = (Soldier[])((object[])obj)[0];
            var action = (System.Action)((object[])obj)[1];
            battleUIManager.star = 0;
            TransTo(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_battle", new object[] { soldiers, currentXiaoGuan.star >= 1 }, true, () =>
            {
                action();
                SingletonBehaviour<BattleLoading>.instance.Hide();
            });
        });

    }

    private void StartFightClick( object obj )
    {
        DoStartFightClick((object[])obj);
    }

    private void DoStartFightClick(object[] obj)
    {
        var req = new StartHengSaoReq();
        req.daGuanId = currentXiaoGuan.daguanId;
        req.xiaoGuanId = currentXiaoGuan.id;
        // obj must hold at least four strings, one for each field.
        req.wuJiang1 = (string)obj[0];
        req.wuJiang2 = (string)obj[1];
        req.wuJiang3 = (string)obj[2];
        req.wuJiang4 = (string)obj[3];
        // For example, group 2 with sub-stage 5 gives "PVE_HengSao_2_5".
        SingletonBehaviour<TalkingData>.instance.MissionId = string.Format("PVE_HengSao_{0}_{1}", req.daGuanId, req.xiaoGuanId);
        SingletonBehaviour<HttpWrapper>.instance.StartLevel("startHengSao", req);
    }
}
