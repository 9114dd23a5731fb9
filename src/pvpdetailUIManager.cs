/*
 * Shows the PVP opponent choices. On open it requests an opponent set, caches assets, loads the 3D
 * scene and binds each of three slots to one returned player. Selecting a slot clears the shown
 * heroes and loads that player's wuJiangs as the current opponent. The change handler requests
 * again and rebinds the same slots. The last reply is kept in pvpResp, and pvpInfo, taken from the
 * first show parameter, decides whether the formation and challenge buttons are active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class pvpdetailUIManager : PVPPlayerDetailBaseUIManager
{
    private const string groupName = "PVPOpponent";

    public List<PVPOponentItem> opponents;
    public UIButton formationBtn;
    public UIButton tiaozhanBtn;

    private PVPOppResp pvpResp;

    protected override void InitOther()
    {
        base.InitOther();

        List<UIButton> buttons = GetComponent<UIButtonContainer>().buttons;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;

        // Opponent slots are components added at runtime to container objects 4 to 6; LoadValue,
        // DoShow3D and the change handler all assume exactly these three slots.
        opponents = new List<PVPOponentItem>(){
            pars[4].AddComponent<PVPOponentItem>(),
            pars[5].AddComponent<PVPOponentItem>(),
            pars[6].AddComponent<PVPOponentItem>()
        };

        this.formationBtn = buttons[0];
        this.tiaozhanBtn = buttons[1];
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        this.pvpInfo = (PVPInfo)pars[0];

        // Asset caching and the scene load start only after the opponent reply arrives, so
        // onFinished runs only once both steps are done.
        SingletonBehaviour<HttpWrapper>.instance.CheckOpponent(3,resp => {
            pvpResp = resp;

            List<string> assetBundleNames = new List<string>();
            this.CheckAssets(assetBundleNames);

            SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, groupName,null, () =>{
                SingletonBehaviour<UI3DHelper>.instance.Load3DSence(this.SceneName, LightMapTime);
                this.LoadValue(pvpResp);
                if(onFinished != null)
                    onFinished();
            }, assetBundleNames.ToArray());
        },null);
    }

    public override void AfterReloadValue()
    {
        this.OnCloseBtnClick(this.gameObject);
    }

    protected override void DoShow3D()
    {
        base.DoShow3D();

        // Checks the third slot once the 3D view is shown.
        this.opponents[2].Checked = true;
    }

    private void LoadValue(PVPOppResp pvpResp)
    {
        this.fight.text = SingletonBehaviour<HttpWrapper>.instance.GetFormationFight(SingletonBehaviour<HttpWrapper>.instance.PVPBattleFormation).ToString();

        ButtonHelper.SetButtonActive(this.formationBtn, pvpInfo.leaveCount > 0, false);
        ButtonHelper.SetButtonActive(this.tiaozhanBtn, pvpInfo.leaveCount > 0, false);

        // The loop indexes the reply list by slot, so a reply with fewer than three opponents
        // throws ArgumentOutOfRangeException.
        for (int i = 0; i < this.opponents.Count; i++)
        {
            this.opponents[i].BindValue(pvpResp.opponents[i]);
            this.opponents[i].Checked = false;

            this.opponents[i].OnOpponentSelect = this.OnPlayerDetail;
        }
    }

    private void OnPlayerDetail(PlayerBaseInfo info)
    {
        // The old heroes are cleared before oppInfo is replaced and the new player's heroes are
        // loaded.
        this.ClearWuJiangs();

        this.oppInfo = info;
        this.LoadWuJiangs(info.wuJiangs);
    }

    private void OnChangeClick(GameObject sender)
    {
        SingletonBehaviour<HttpWrapper>.instance.CheckOpponent(3,resp => {
            this.pvpResp = resp;

            this.LoadValue(this.pvpResp);

            // Rebinding unchecks every slot, so the third slot is checked again here, as in
            // DoShow3D.
            this.opponents[2].Checked = true;
        }, null);
    }
}
