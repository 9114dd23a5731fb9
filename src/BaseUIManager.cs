/*
 * Shared base for windows with the bottom button bar: on enable it enables each bar button only if
 * the player's level reaches the matching unlock level in SysInfo, then reloads the hint objects
 * and starts mainFx. Hint visibility comes from four HttpWrapper queries applied by LoadHint. A
 * Refresh coroutine polls once a second until the PVP or look-for query turns true, then reloads
 * the hints, and DoDisable stops it. Each click handler returns at once when this window is
 * already the target; otherwise it checks the unlock level or guide state and calls ChangeWindow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BaseUIManager : UIManager
{
    public UI3DFX mainFx;
    public ButtonList bottomList;

	//hints
	public GameObject zhaoXiangHint;   //招降
	public GameObject pvpHint;         //竞技场
	public GameObject freeLookForHint; //点将
	public GameObject huoDongHint;     //横扫

	/// <summary>
	/// Shows or hides one hint object by its predicate; when the object is not assigned, the
	/// predicate is not called at all.
	/// </summary>
	protected void LoadHintItem(GameObject hintObj, Func<bool> hintable) {
		if(hintObj!=null)
		{
			hintObj.SetActive (hintable());
		}
	}
	bool PVPHint(){
		return SingletonBehaviour<HttpWrapper>.instance.HasPVP ();
	}
	bool ZhaoXiangHint(){
		return SingletonBehaviour<HttpWrapper>.instance.HasZhaoXiang ();
	}
	bool LookForHint(){
		return SingletonBehaviour<HttpWrapper>.instance.HasLookFor ();
	}
	bool HuoDongHint(){
		return SingletonBehaviour<HttpWrapper>.instance.HasHuoDong ();
	}
	/// <summary>
	/// Each of the four hints is refreshed independently, and an unassigned one is left as it is;
	/// subclasses may override to change the set.
	/// </summary>
	protected virtual void LoadHint(){
		LoadHintItem (zhaoXiangHint, ZhaoXiangHint);
		LoadHintItem (pvpHint, PVPHint);
		LoadHintItem (freeLookForHint, LookForHint);
		LoadHintItem (huoDongHint, HuoDongHint);
	}

    protected override void DoEnable()
    {
        if(bottomList!= null)
        {
			var info = SingletonBehaviour<HttpWrapper>.instance.PlayerInfo;
			var sysInfo = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
			// Maps a button name to whether the player's level reaches its unlock level; e.g. with
			// pveLevel 5, Chuzheng is enabled at level 5 and disabled at 4. Names not listed here
			// are always enabled.
			bottomList.ForeachEnable(delegate(string btnName) {
				switch(btnName){
					case "Chuzheng":
					return info.Level >= sysInfo.pveLevel;
					case "pvpLadder":
					return info.Level >= sysInfo.unlockPvpLadderLevel;
					case "Liezhuan":
					return info.Level >= sysInfo.unlockLiezhuanLevel;
					case "DianJiang":
					return info.Level >= sysInfo.lookForLevel;
					case "WuJiang":
					return info.Level >= sysInfo.wujiangDetailLevel;
					case "HuoDong":
					return info.Level >= sysInfo.huodongLevel;
					case "ZhaoXiang":
					return info.Level >= sysInfo.zhaoxiangLevel;
				}
				return true;
			}, delegate {
				LoadHint();
				if(mainFx!=null){
					if(!mainFx.IsPlaying){mainFx.Play();}
				}
			}, true);
        }
		// Started by string name so that DoDisable can stop it with StopCoroutine("Refresh").
		Coroutine vRefresh = StartCoroutine ("Refresh");
    }
	protected override void DoDisable()
    {
        StopCoroutine("Refresh");
    }

    IEnumerator Refresh()
    {
        // Polls once a second while neither the PVP nor the look-for hint is due; the other two
        // hints are not polled.
        while (!PVPHint() && !LookForHint())
        {
            yield return new WaitForSeconds(1f);
        }

        // On exit, LoadHint refreshes all four hints once, and the coroutine then ends.
        if (PVPHint() || LookForHint())
        {
            LoadHint();
        }
    }

    protected override void DoShowUI()
    {
        base.DoShowUI();
        if(mainFx!=null)
        {
            if (!mainFx.IsPlaying)
            {
                mainFx.Play();
            }
        }

    }

    protected virtual void onCloseBtnClick(GameObject sender)
    {
        ReturnBack(sender);
    }

    protected virtual void OnHomeClick(GameObject sender)
    {
        ReturnHome(gameObject);
    }
    protected virtual void OnChuZhengClick(GameObject sender)
    {
        // Clicking the bar button of the window that is already open does nothing.
        if (gameObject.name.Equals("ui_win_pve") == true)
            return;

        ChangeWindow(gameObject, "ui_win_pve", null, false, null);
    }

    protected virtual void OnLieZhuanClick(GameObject sender)
    {
        if (gameObject.name.Equals("ui_win_liezhuan") == true)
            return;

        var info = SingletonBehaviour<HttpWrapper>.instance.SysInfo;
        // Below the unlock level, only a three-second floating message is shown, with the required
        // level filled into the localized text; the window stays as it is.
        if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < info.unlockLiezhuanLevel)
        {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("liezhuanUnlock"), info.unlockLiezhuanLevel), true, 3f);
        }
        else
        {
			// While the new-player guide is hinting, the window opens with a fixed wujiang id as
			// its argument instead of null.
			if (SingletonBehaviour<NewGuideController>.instance != null) {
				if(SingletonBehaviour<NewGuideController>.instance.IsHinting){
					ChangeWindow(gameObject, "ui_win_liezhuan", new object[]{"wujiang_sunjian"}, true, null);
					return;
				}
			}
            ChangeWindow(gameObject, "ui_win_liezhuan", null, true, null);
        }
    }

    protected virtual void OnpvpLadderClick(GameObject sender)
    {
        if (gameObject.name.Equals("ui_win_pvp") == true)
            return;
        if (SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level < SingletonBehaviour<HttpWrapper>.instance.SysInfo.unlockPvpLadderLevel)
        {
            SingletonBehaviour<FloatView>.instance.Show(string.Format(Localization.instance.Get("leitaiUnlock"), SingletonBehaviour<HttpWrapper>.instance.SysInfo.unlockPvpLadderLevel), true, 3f);
        }
        else
        {
            ChangeWindow(gameObject, "ui_win_pvp", null, false, null);
        }
    }
	protected virtual void OnDianJiangClick(GameObject sender){
		if(gameObject.name.Equals("ui_win_lookfor")==true)
			return;

		ChangeWindow(gameObject, "ui_win_lookfor", new object[0], true, null);
	}
    protected virtual void OnWuJiangClick(GameObject sender)
    {
        if (gameObject.name.Equals("ui_win_wujiangdetail") == true)
            return;
		if (SingletonBehaviour<NewGuideController>.instance != null) {
			if (SingletonBehaviour<NewGuideController>.instance.IsHinting) {
				// Guide id 7 passes wujiang_zhangfei, and any other hinting id passes
				// wujiang_sunjian; outside the guide no argument is passed.
				if(SingletonBehaviour<NewGuideController>.instance.CurrentGuideID==7){
					ChangeWindow(gameObject, "ui_win_wujiangdetail", new object[]{"wujiang_zhangfei"}, true, null);
				}
				else{
					ChangeWindow(gameObject, "ui_win_wujiangdetail", new object[]{"wujiang_sunjian"}, true, null);
				}
				return;
			}
		}
        ChangeWindow(gameObject, "ui_win_wujiangdetail", null, true, null);
    }

    protected virtual void OnhuodongClick(GameObject sender)
    {
        if (gameObject.name.Equals("ui_win_hengsao") == true)
            return;
		// Same level gate as the other locked buttons, using huodongLevel and the huodongClick
		// text.
		if(SingletonBehaviour<HttpWrapper>.instance.PlayerInfo.Level<SingletonBehaviour<HttpWrapper>.instance.SysInfo.huodongLevel)
		{
			SingletonBehaviour<FloatView>.instance.Show (string.Format(Localization.instance.Get("huodongClick"), SingletonBehaviour<HttpWrapper>.instance.SysInfo.huodongLevel), true, 3f);
			return;
		}
        ChangeWindow(gameObject, "ui_win_hengsao", null, true, null);
    }

    protected virtual void OnZhaoXiangClick(GameObject sender)
    {
        if (gameObject.name.Equals("ui_win_summon") == true)
            return;
        ChangeWindow(gameObject, "ui_win_summon", null, true, null);
    }
}
