/*
 * This NGUI panel shows the player's name, level, experience and VIP progress, and it holds a
 * settings sub-panel for music and sound and a nickname sub-panel. InitOther takes its widgets by
 * index from container components. DoInitShow stores a nickname-change callback, hides both
 * sub-panels and binds data from HttpWrapper. The music and sound handlers write MusicSetting and
 * AudioManager and then refresh their labels. A new nickname is checked on the client, sent as a
 * changeNickName request, and shown and passed to the stored callback only when the reply is "1".
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class mainplayerinfoUIManager:UIManager
{
    public UILabel nickName;
    public UILabel playerName;
    public UILabel level;
    public UILabel exp;
    public UISprite spCurrentLevelIcon;
    public UISprite spCurrentLevel1;
    public UISprite spCurrentLevel2;
    public UISprite spNextLevel1;
    public UISprite spNextLevel2;
    public UILabel lbNeedPay;
    public UISprite spMax;
    public GameObject goNextVipInfo;

    public UIToggle musicToggle;
    public UIToggle soundToggle;
    public UILabel musicStatus;
    public UILabel soundStatus;
    public UIPanel settingPanel;
    public UIPanel nickNamePanel;

    string[] lineArray1;
    string[] lineArray2;

    private Action<string> changeNickName;

    bool music_off;
    bool sound_off;

    protected override void InitOther()
    {
        // The order within each container decides which field gets which widget, and the code
        // expects seven labels, six sprites, three objects and two panels; shorter lists throw
        // when indexed.
        List<UILabel> labels=GetComponent<UILabelContainer>().labels;
        List<UISprite> sprites=GetComponent<UISpriteContainer>().sprites;
        List<GameObject> pars=GetComponent<GameObjectContainer>().pars;
        List<UIPanel> panels=GetComponent<UIPanelContainer>().panels;

        nickName=labels[0];
        playerName=labels[1];
        level=labels[2];
        exp=labels[3];
        spCurrentLevelIcon=sprites[0];
        spCurrentLevel1=sprites[1];
        spCurrentLevel2=sprites[2];
        spNextLevel1=sprites[3];
        spNextLevel2=sprites[4];
        lbNeedPay=labels[4];
        spMax=sprites[5];
        goNextVipInfo=pars[0];
        musicToggle=pars[1].GetComponent<UIToggle>();
        soundToggle=pars[2].GetComponent<UIToggle>();
        musicStatus=labels[5];
        soundStatus=labels[6];
        settingPanel=panels[0];
        nickNamePanel=panels[1];
    }

    protected override void DoInitShow(object[] pars, Action onFinished)
    {
        // pars[0] must be an Action<string> or null: any other type makes the cast throw, while
        // null passes here and is skipped later in ProcessChangeNickNameResp.
        changeNickName=(Action<string>)pars[0];
        settingPanel.gameObject.SetActive(false);
        nickNamePanel.gameObject.SetActive(false);
        BindPlayerInfo();
        BindVip();
        // onFinished is called synchronously, once both bindings are done.
        onFinished();
    }

    void BindPlayerInfo()
    {
        PlayerInfo playerInfo=HttpWrapper.instance.PlayerInfo;
        playerName.text=playerInfo.nickName;
        level.text="Lv."+playerInfo.Level;
        exp.text=string.Format("{0}/{1}",playerInfo.Exp,playerInfo.NextExp);
    }

    void BindVip()
    {
        PlayerInfo playerInfo=HttpWrapper.instance.PlayerInfo;
        //主vip
        payUIManager.BindVipLevel(playerInfo.VipLevel,spCurrentLevel1,spCurrentLevel2,spCurrentLevelIcon);

        //下一个vip
        SysInfo sysInfo=HttpWrapper.instance.SysInfo;
        // The next level is capped at maxVipLevel; for example, with a max of 10, VIP 5 shows 6 as
        // the next level, while VIP 10 shows 10 again.
        int nextVipLevel=playerInfo.VipLevel>=sysInfo.maxVipLevel?playerInfo.VipLevel:playerInfo.VipLevel+1;
        payUIManager.BindVipLevel(nextVipLevel,spNextLevel1,spNextLevel2,null);
        if(playerInfo.VipLevel==sysInfo.maxVipLevel)
        {
            // At the maximum, currentMoney is set to nextVipNeedMoney so that the remaining amount
            // below works out to 0.
            playerInfo.currentMoney=playerInfo.nextVipNeedMoney;
            NGUITools.SetActive(goNextVipInfo,false);
            spMax.gameObject.SetActive(true);
        }
        else
        {
            NGUITools.SetActive(goNextVipInfo,true);
            spMax.gameObject.SetActive(false);
        }
        // This shows the amount still to pay; for example, a nextVipNeedMoney of 500 and a
        // currentMoney of 320 display 180.
        lbNeedPay.text=(playerInfo.nextVipNeedMoney-playerInfo.currentMoney).ToString();  
    }
    void OncloseBtnClick(GameObject sender)
    {
        ReturnBack(sender,null);
    }

    void OnStretchClick(GameObject sender)
    {
        OncloseBtnClick(sender);
    }

    void OnsettingBtnClick(GameObject sender)
    {
        NGUITools.SetActive(settingPanel.gameObject,true);
        // The stored settings are read again each time the panel opens, so the toggles start from
        // MusicSetting's current values.
        music_off=MusicSetting.Music_OFF;
        sound_off=MusicSetting.Sound_OFF;
        BindSetting();
    }

    #region 设置
    void BindSetting()
    {
        Localization localization=Localization.instance;
        if(music_off)
        {
            musicToggle.value=false;
            musicStatus.text=localization.Get("music_off");
        }
        else
        {
            musicToggle.value=true;
            musicStatus.text=localization.Get("music_on");     
        }

        if(sound_off)
        {
            soundToggle.value=false;
            // The sound status reuses the music_off and music_on localization keys.
            soundStatus.text=localization.Get("music_off");
        }
        else
        {
            soundToggle.value=true;            
            soundStatus.text=localization.Get("music_on");     
        }
    }

    void OnsettingCloseBtnClick(GameObject sender)
    {
        NGUITools.SetActive(settingPanel.gameObject,false);
    }

    void OnsettingStretchClick(GameObject sender)
    {
        OnsettingCloseBtnClick(sender);
    }
    #endregion

    #region 修改昵称
    void OnchangeNameBtnClick(GameObject sender)
    {
        NGUITools.SetActive(nickNamePanel.gameObject,true);
        BindNickName();
    }

    void OnnickNameCloseBtnClick(GameObject sender)
    {
        NGUITools.SetActive(nickNamePanel.gameObject,false);
    }

    void OnnickNameStretchClick(GameObject sender)
    {
        OnnickNameCloseBtnClick(sender);
    }

    void onUserBtnClick(GameObject sender)
    {
        U9SDKHelper.instance.userCenter();
    }


    void OncancelBtnClick(GameObject sender)
    {
        OnnickNameCloseBtnClick(sender);
    }

    void BindNickName()
    {
        TextAsset asset;    
        asset = Resources.Load("Others/Names/name1", typeof(TextAsset)) as TextAsset;
        // Both resources must exist, since a missing one leaves asset null and the next line
        // throws. A trailing newline in a file adds an empty last entry, which can then be picked
        // at random.
        lineArray1 = asset.text.Split('\n');
        asset = Resources.Load("Others/Names/name2", typeof(TextAsset)) as TextAsset;
        lineArray2 = asset.text.Split('\n');

        nickName.text=HttpWrapper.instance.PlayerInfo.nickName;;
    }
    void OnRandomNickNameClick(GameObject sender)
    {
        // This handler relies on BindNickName having filled both arrays first. An int Random.Range
        // excludes its upper bound, so every index stays in range.
        int current1=UnityEngine.Random.Range(0,lineArray1.Length);
        int current2=UnityEngine.Random.Range(0,lineArray2.Length);
        nickName.text=lineArray1[current1]+lineArray2[current2];
    }
    void OnconfirmBtnClick(GameObject sender)
    {
        // An unchanged name closes the panel without sending a request.
        if(nickName.text.Equals(playerName.text))
        {
            NGUITools.SetActive(nickNamePanel.gameObject,false);
            return;
        }

        string c=nickName.text;
        char[] ch=c.ToCharArray();
        // Each character above code 255 counts as two and every other character as one, so six
        // such characters total 12 and pass, seven total 14 and are rejected, and twelve ASCII
        // letters also pass.
        int len=0;
        foreach(char c1 in ch)
        {
            if(System.Convert.ToInt32(c1)>255)
            {
               len++;
            }
            len++;
        }
        if(len>12)
        {
            ShowWarning(Localization.instance.Get("tip"),Localization.instance.Get("warning_nickNameTooLong"),Localization.instance.Get("sure"),null,false);
            return;
        }

        ServerAccept pb=new ServerAccept();
         // The space check runs only after the length check, and it tests only the plain space
         // character.
         if(nickName.text.Contains(" "))
        {
            ShowWarning(Localization.instance.Get("tip"),Localization.instance.Get("warning_name_no_blank"),Localization.instance.Get("sure"),null,false);
            return;
        }
        pb.accStr=nickName.text;
        HttpBehaviour.instance.Request<ServerAccept,ServerAccept>("changeNickName",pb,ProcessChangeNickNameResp,true,true,true,true,false,false);
    }
    #endregion

    #region 设置
    void OnMusicBtnClick(GameObject sender)
    {
        // The cached flag is flipped and written to both MusicSetting and AudioManager, and
        // background music restarts with music_main when music is switched back on.
        music_off=!music_off;
        MusicSetting.Music_OFF=music_off;
        AudioManager.instance.MusicEnabled=!music_off;
        if(!music_off)
        {
            AudioManager.instance.PlayBg("music_main",true,2f);
        }
        BindSetting();
    }

    void OnSoundBtnClick(GameObject sender)
    {
        sound_off=!sound_off;
        MusicSetting.Sound_OFF=sound_off;
        AudioManager.instance.SoundEnabled=!sound_off;
        BindSetting();
    }
    #endregion

    void ProcessChangeNickNameResp(string error,ServerAccept pb)
    {
        if(error==null)
        {
            // The server signals success with accStr "1", and any other value is reported as a
            // name already in use.
            if(pb.accStr.Equals("1"))
            {
                NGUITools.SetActive(nickNamePanel.gameObject,false);
                // playerName is updated here so that a later confirm with the same text counts as
                // unchanged.
                playerName.text=nickName.text;

                if(changeNickName!=null)
                    changeNickName(nickName.text);
            }
            else
            {
                ShowWarning(Localization.instance.Get("tip"),Localization.instance.Get("warning_nick_name_is_used"),Localization.instance.Get("sure"),null,false);
            }
        }
        else
            Debug.LogError(error);
    }
    
}
