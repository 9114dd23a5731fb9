/*
 * Shows a VIP level-up popup. The old level, given as the first show parameter, and the player's
 * current level are drawn as level sprites, and up to four reward slots show the gift items for
 * the current level. At the max VIP level a max marker replaces the next-level block; otherwise
 * the remaining payment and the next level are shown. A click on the shadow background returns
 * back with a callback that calls OnVipBtnClick on the current UI manager as a payUIManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class viplevelupUIManager : UIManager
{   
    public UISprite spOldLevelIcon;
    public UISprite spOldLevel1;
    public UISprite spOldLevel2;
    public UISprite spCurrentLevel1;
    public UISprite spCurrentLevel2;
    public UISprite spNextLevel1;
    public UISprite spNextLevel2;
    public UILabel lbNeedPay;
    public List<PayGiftItemRewardProp> items;
    public GameObject needPayObj;
    public GameObject maxLevel;
    public UI3DFX uiFx;

    protected override void InitOther()
    {
        this.ShowWindowAni = true;
        this.BackWindowAni = true;
        this.ShowShadow = true;
        
        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;
        List<UI3DFX> fxs = GetComponent<UI3DFxContainer>().ui3dFx;
        
        this.spOldLevelIcon = sprites[0];
        this.spOldLevel1 = sprites[1];
        this.spOldLevel2 = sprites[2];
        this.spCurrentLevel1 = sprites[3];
        this.spCurrentLevel2 = sprites[4];
        this.spNextLevel1 = sprites[5];
        this.spNextLevel2 = sprites[6];
        
        this.lbNeedPay = labels[0];
        
        this.uiFx = fxs[0];

        // Four reward slots from objects 0 to 3; gift items beyond the fourth are not shown.
        this.items = new List<PayGiftItemRewardProp>() {
            pars[0].AddComponent<PayGiftItemRewardProp>(),
            pars[1].AddComponent<PayGiftItemRewardProp>(),
            pars[2].AddComponent<PayGiftItemRewardProp>(),
            pars[3].AddComponent<PayGiftItemRewardProp>()
        };
        this.needPayObj = pars[4];
        this.maxLevel = pars[5];
    }

    protected override void DoInitShow(object[] objs, Action onFinished)
    {
        // objs[0] must be a boxed int, otherwise the cast throws InvalidCastException.
        this.BindValue((int)objs[0]);
        onFinished();
    }

    private void BindValue(int oldLevel)
    {
        PlayerInfo info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
        SysInfo sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;

        VIPLevelGiftItem vipLevelGiftItem = SingletonBehaviour<HttpWrapper>.instance.GetVIPLevelGiftItem(info.VipLevel);

        for (int i = 0; i < this.items.Count; i++)
        {
            // For example, three gift items show slots 0 to 2 and hide slot 3.
            if (i < vipLevelGiftItem.rewardItems.Count)
            {
                items[i].gameObject.SetActive(true);
                items[i].BindValue(vipLevelGiftItem.rewardItems[i]);
            }
            else {
                items[i].gameObject.SetActive(false);
            }
        }

        // Only the old level fills the icon sprite; the current and next levels pass null for it.
        payUIManager.BindVipLevel(oldLevel, 
            this.spOldLevel1, 
            this.spOldLevel2,
            this.spOldLevelIcon);
        
        payUIManager.BindVipLevel(info.VipLevel, 
            this.spCurrentLevel1, 
            this.spCurrentLevel2,
            null);

        if (info.VipLevel == sysInfo.maxVipLevel)
        {
            needPayObj.SetActive(false);
            maxLevel.gameObject.SetActive(true);
            // At max level the label shows nextVipNeedMoney as both numbers, for example
            // 5000/5000.
            lbNeedPay.text = string.Format("{0}/{1}", info.nextVipNeedMoney, info.nextVipNeedMoney);
        }
        else
        {
            needPayObj.SetActive(true);
            maxLevel.gameObject.SetActive(false);
            // Shows the amount still needed; for example, a need of 1000 with 600 paid shows 400.
            lbNeedPay.text = (info.nextVipNeedMoney - info.currentMoney).ToString();

            payUIManager.BindVipLevel(info.VipLevel + 1, 
                this.spNextLevel1, 
                this.spNextLevel2,
                null);
        }
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();
        this.uiFx.Play(null);
    }

    private static Action toDo;
    private void ongotoBtnClick(GameObject sender)
    {
        GameObject go = sender;
        toDo = toDo ?? delegate()
        {
            (SingletonBehaviour<UIController>.instance.uiManager as payUIManager).OnVipBtnClick(SingletonBehaviour<UIController>.instance.uiManager.gameObject);
        };
        ReturnBack(go, toDo);
    }
    
    protected override void DoAfterEnable()
    {
        // Routes the shared shadow's background click to ongotoBtnClick each time the window is
        // enabled.
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(ongotoBtnClick);
    }
}
