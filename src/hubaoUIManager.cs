/*
 * Drives a screen of four item slots backed by a server response. DoInitShow fetches the state,
 * caches sub-window prefabs, then draws and requests a reload. LoadValue redraws power, search
 * cost, slots and a once-a-second timer from myResp. Enable and disable pair message subscriptions
 * and set up a 3D camera that DeActive destroys. A battle message followed by a level-loaded
 * message transfers to the PvP battle window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class hubaoUIManager : UIManager
{
    private const String groupName = "hubao";
    public const int Notify_HuBaoBattle = 29;
    public List<HuBaoItemProp> props;
    public UILabel robPower;
    public UILabel time;
    public GameObject timeObj;
    public UISprite timeBack;
    public UILabel searchMoney;
    public UIButton searchBtn;

    public GameObject vipObj;

    private HuBaoResp myResp;
    private GameObject cfwCam;
    private Camera main3DCamera;

    private GameObject viewObj;

    private GameObject ruleObj;

    private PlayerBaseInfo oppInfo;
    protected override void InitOther()
    {
        resetTopWindow = true;
        var labels = GetComponent<UILabelContainer>().labels;
        var sprites = GetComponent<UISpriteContainer>().sprites;
        var gameObjects = GetComponent<GameObjectContainer>().pars;
        var buttons = GetComponent<UIButtonContainer>().buttons;

        // LoadValue binds myResp.items by the same index as these four slots, so the response
        // needs at least four items.
        props = new List<HuBaoItemProp>()
        {
            gameObjects[0].AddComponent<HuBaoItemProp>(),
            gameObjects[1].AddComponent<HuBaoItemProp>(),
            gameObjects[2].AddComponent<HuBaoItemProp>(),
            gameObjects[3].AddComponent<HuBaoItemProp>()
        };


        robPower = labels[0];
        time = labels[1];
        timeObj = gameObjects[4];
        timeBack = sprites[0];
        searchMoney = labels[2];
        searchBtn = buttons[0];

        vipObj = gameObjects[5];

    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        SingletonBehaviour<HttpWrapper>.instance.InitHuBao(resp =>
        {
            myResp = resp;
            List<String> caches = new List<string>()
            {
                "ui_win_receiveditemview",
                "ui_item_receiveditem",
                "ui_win_rule"
            };

            // Drawing waits until the prefabs in caches are loaded into the hubao group, which
            // DeActive clears.
            SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName, null, () =>
            {
                vipObj.SetActive(false);
                HuoDongBottomView.Show(gameObject.GetComponentInChildren<UIPanel>().gameObject,EHuoDongType.HuBao);
                // The first draw uses the InitHuBao response; ReloadValue then requests again and
                // redraws from myResp.
                LoadValue();
                onFinished();
                ReloadValue();
            }, caches.ToArray());
        });
    }

    public override void AfterReloadValue()
    {
        ReloadValue();
    }

    void ReloadValue()
    {
        SingletonBehaviour<HttpWrapper>.instance.LoadHuBao(resp =>
        {
            this.LoadValue();
        });
    }

    protected override void DoShow3D()
    {
        SingletonBehaviour<MainSceneLoader>.instance.ShowScene(true);
    }

    protected override void DeActive()
    {
        SingletonBehaviour<ObjectCache>.instance.ClearGroup(groupName, false);
        GameObject.Destroy(cfwCam);
        cfwCam = null;
        SingletonBehaviour<UI3DHelper>.instance.RecycleAll();
        SingletonBehaviour<TopWindowContent>.instance.BindUpdateOther(null);
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        // The camera survives disable and enable and is rebuilt only after DeActive destroys it.
        if (cfwCam == null)
        {
            cfwCam = new GameObject("HuBaoCam");
            main3DCamera = cfwCam.AddComponent<Camera>();
            // Clearing only depth draws this camera's layers over what lower-depth cameras
            // rendered.
            main3DCamera.clearFlags = CameraClearFlags.Depth;
            main3DCamera.depth = 2;
            main3DCamera.cullingMask = 1 << LayerManager.Default | 1 << LayerManager.Body | 1 << LayerManager.Weapon;
            main3DCamera.fieldOfView = 30;
            main3DCamera.nearClipPlane = 0.01f;
            main3DCamera.farClipPlane = 300;
            main3DCamera.transform.localPosition = new Vector3(0.1f, 0.9f, 5.5f);
            main3DCamera.transform.localRotation = Quaternion.Euler(-2, 180, 0);
            main3DCamera.orthographic = false;
        }
        SingletonBehaviour<AudioManager>.instance.PlayBg("music_main", true, 2);
        // DoDisable undoes each Subscribe here, so each handler is registered once per enabled
        // period.
        MsgCenterT<int>.instance.Subscribe(Notify_HuBaoBattle, SetOppInfo);
        MsgCenterT<int>.instance.Subscribe((int)GameCommon.TipType.LevelLoaded, LevelLoaded);
        SingletonBehaviour<MainSceneLoader>.instance.ShowScene(true);
        SingletonBehaviour<TopWindowContent>.instance.BindUpdateOther(LoadValue);
    }

    protected override void DoDisable()
    {
        MsgCenterT<int>.instance.Unsubscribe(Notify_HuBaoBattle, SetOppInfo);
        MsgCenterT<int>.instance.Unsubscribe((int)GameCommon.TipType.LevelLoaded, LevelLoaded);
    }

    protected override void DoActive()
    {
        SingletonBehaviour<BattleCamera>.instance.LookAtHero();
    }

    private void SetOppInfo(object obj)
    {
        this.oppInfo = obj as PlayerBaseInfo;
    }

    private void LevelLoaded(object obj)
    {
        // Payload: [0] soldiers, [1] action run once the battle window is shown. A
        // Notify_HuBaoBattle message must already have set oppInfo, or reading its fields throws.
        Soldier[] soldiers = (Soldier[])((object[])obj)[0];
        System.Action action = (System.Action)((object[])obj)[1];
        TransTo(gameObject, "ui_win_pvpbattle", new object[] { soldiers, oppInfo.playerID, oppInfo.playerName, oppInfo.headTexture }, true, () =>
        {
            action();
            SingletonBehaviour<BattleLoading>.instance.Hide();
        });
    }

    void LoadValue()
    {
        // Shown as current over maximum, e.g. "3/5".
        robPower.text = myResp.robPower + "/" + myResp.maxRobPower;
        searchMoney.text = myResp.searchMoney.ToString();
        // Search is enabled only with at least one power and enough silver for its cost.
        ButtonHelper.SetButtonActive(searchBtn, myResp.robPower > 0 && SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.silver >= myResp.searchMoney);
        for(int i=0;i<props.Count;i++)
        {
            HuBaoItemProp prop = props[i];
            prop.BindValue(myResp.items[i], OnItemClick);
        }

        // A reload stops the earlier ShowPowerTime first, so only one ticks.
        StopCoroutine("ShowPowerTime");
        // The string form is needed because StopCoroutine by name stops only coroutines started by
        // that name.
        Coroutine apply = StartCoroutine("ShowPowerTime");
    }

    private IEnumerator ShowPowerTime()
    {

        // Reads myResp every second and stops only once power reaches the maximum, then hides the
        // timer and narrows its background.
        while (myResp.robPower < myResp.maxRobPower)
        {
            ShowTime();
            yield return new WaitForSeconds(1.0f);
        }

        if (myResp.robPower >= myResp.maxRobPower)
        {
            timeObj.SetActive(false);
            timeBack.width = 140;
        }
    }

    private void ShowTime()
    {
        if (myResp.robPower >= myResp.maxRobPower)
        {
            return;
        }

        timeObj.SetActive(true);
        timeBack.width = 340;
        // NextRobPowerTime is read as milliseconds; for example, 90000 gives "00:01:30".
        TimeSpan timeSpan = TimeSpan.FromMilliseconds(SingletonBehaviour<HttpWrapper>.instance.NextRobPowerTime);
        time.text = timeSpan.ToString();
    }

    private void OnItemClick(HuBaoItem item)
    {
        // Locked slots only open the VIP panel. Status 0 opens the detail window with LoadValue as
        // its success callback, status 1 opens the item detail window, status 2 claims the reward,
        // and other values do nothing.
        if (item.IsLocked)
        {
            vipObj.SetActive(true);
        }
        else
        {
            if (item.status == 0)
            {
                Action onSendSuccess = LoadValue;
                ShowWindow(gameObject, "ui_win_hubaodetail", 
                    new object[]
                    {   item,
                        onSendSuccess
                    });
            }
            else if (item.status == 1)
            {
                ShowWindow(gameObject, "ui_win_hubaoitemdetail", new object[] {
                    item
                });
            }
            else if (item.status == 2)
            {
                SingletonBehaviour<HttpWrapper>.instance.GetHuBaoReward(item.pos, resp =>
                {
                    // After the claim, the slots and top window are refreshed and the
                    // received-item view reuses viewObj.
                    LoadValue();
                    SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
                    viewObj = ReceivedItemView.ShowReceivedItemView(gameObject, viewObj, getRewardItems(item.type, resp), false);
                });
                
            }
        }
    }

    private List<RewardItem> getRewardItems(int itemType,HuBaoRewardResp resp)
    {
        // Gold always comes first. The second entry is silver for type 0 and the named item for
        // any other type, both counted by rewardVal.
        List<RewardItem> result = new List<RewardItem>();
        result.Add(new RewardItem
        {
            itemName = "money_gold",
            count = resp.rewardGold
        });

        result.Add(itemType == 0?new RewardItem
        {
            itemName = "money_silver",
            count = resp.rewardVal
        }:new RewardItem
        {
            itemName= "item_xiaohao_jingyan_3",
            count = resp.rewardVal
        });

        return result;
    }

    private void OnVipCloseClick(GameObject sender)
    {
        vipObj.SetActive(false);
    }

    private void OnVipStretchClick(GameObject sender)
    {
        OnVipCloseClick(sender);
    }

    private void OnVipBtnClick(GameObject sender)
    {
        vipObj.SetActive(false);
        SingletonBehaviour<TopWindowContent>.instance.AddGold(gameObject);
    }

    private void OnRuleClick(GameObject sender)
    {
        // The returned view is kept in ruleObj and passed back on later calls.
        ruleObj = RuleView.ShowRuleView(gameObject,ruleObj,ERuleType.HuBao);
    }

    private void OnRuleCloseClick(GameObject sender)
    {
        // OnRuleClick must have run first, since ruleObj starts null.
        ruleObj.SetActive(false);
    }

    private void OnSearchClick(GameObject sender)
    {
        // Both the silver check and the rob power check must pass before the use is recorded and
        // the search request is sent.
        if(SingletonBehaviour<TopWindowContent>.instance.CheckSilver(myResp.searchMoney))
        {
            if(CheckStatusHelper.CheckRobPower(myResp.robPower ))
            {              
                TDGAItem.OnUse("Silver", myResp.searchMoney);

                SingletonBehaviour<HttpWrapper>.instance.HuBaoSearch(resp =>
                {
                    if(resp.success)
                    {
                        // Only a successful search opens the result window, which gets both the
                        // search response and the current one.
                        ShowWindow(gameObject, "ui_win_hubaosearch", new object[] { resp,myResp});
                        SingletonBehaviour<TopWindowContent>.instance.UpdateValue();
                    }
                });
            }
        }
    }

    private void OnRobRecordClick(GameObject sender)
    {
        ShowWindow(gameObject, "ui_win_hubaorobrecord");
    }

    private void OnCloseBtnClick(GameObject sender)
    {
        ReturnBack(sender);
    }

}
