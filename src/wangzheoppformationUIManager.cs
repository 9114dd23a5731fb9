/*
 * Popup showing another player's formations. The show parameters supply, in order, the nickname,
 * the formation list and the hero list. The title fills a localized format with the nickname, and
 * both lists go to a WangZheBaseWindow component added at runtime. The close button or a shadow
 * background click returns back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class wangzheoppformationUIManager : UIManager
{
    public UILabel title;
    public WangZheBaseWindow baseWindow;
    
    private List<Formation> formations;
    private List<WuJiangBase> wuJiangs;
    private string nickName;

    protected override void InitOther()
    {
        this.ShowWindowAni = true;
        this.BackWindowAni = true;
        this.ShowShadow = true;

        List<UILabel> labels = GetComponent<UILabelContainer>().labels;
        List<GameObject> pars = GetComponent<GameObjectContainer>().pars;

        this.title = labels[0];
        this.baseWindow = pars[0].AddComponent<WangZheBaseWindow>();
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // The casts throw InvalidCastException if the parameters are not in this order and of
        // these types.
        this.nickName = (string)pars[0];
        this.formations = (List<Formation>)pars[1];
        this.wuJiangs = (List<WuJiangBase>)pars[2];

        this.title.text = string.Format(Localization.instance.Get("TongTianOppFormationTitle"), this.nickName);
        baseWindow.BindValue(this.formations, this.wuJiangs, null);
        
        onFinished();
    }

    private void OnCloseBtnClick(GameObject sender)
    {
        this.ReturnBack(this.gameObject, null);
    }

    protected override void DoAfterEnable()
    {
        SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
    }
}
