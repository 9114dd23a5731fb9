/*
 * Shows the current TongTian floor before a fight: the guard's name, fight and four heroes with
 * dead markers, then the player's fight and four living formation heroes. DoInitShow needs the
 * fight callback in pars[0]. The challenge button calls it with the formation's four names and 1,
 * while the formation button hands it on to the formation window with 2.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class tongtiandetailUIManager : UIManager {
	
	public UILabel floor;
	public UILabel guarder;
	public UILabel guarderTitle;
	public UILabel guarderFight;
	public List<WuJiangItem> 	oppWuJiangs;
	public List<GameObject>  	oppWuJiangDeads;
	public UILabel myFight;
	public List<WuJiangItem> 	wuJiangs;
	public GameObject formationBtn;
	public GameObject fightBtn;
	
	Action<object[]> onFight;
	
		/// <summary>
		/// Label and object indexes must match the prefab: labels 0 to 4 and objects 0 to 13 are
		/// read.
		/// </summary>
		protected override void InitOther ()
	{
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;
		
		var pars = GetComponent<GameObjectContainer>().pars;
		
		var labels = GetComponent<UILabelContainer>().labels;
		
		floor = labels[0];
		
		guarder = labels[1];
		
		guarderTitle = labels[2];
		
		guarderFight = labels[3];
		
		oppWuJiangs = new List<WuJiangItem>()
		{
			pars[0].AddComponent<WuJiangItem>(),
			pars[1].AddComponent<WuJiangItem>(),
			pars[2].AddComponent<WuJiangItem>(),
			pars[3].AddComponent<WuJiangItem>(),
		};
		
		oppWuJiangDeads = new List<GameObject>()
		{
			pars[4],
			pars[5],
			pars[6],
			pars[7],
		};
		
		myFight = labels[4];
		
		wuJiangs = new List<WuJiangItem>()
		{
			pars[8].AddComponent<WuJiangItem>(),
			pars[9].AddComponent<WuJiangItem>(),
			pars[10].AddComponent<WuJiangItem>(),
			pars[11].AddComponent<WuJiangItem>(),
		};
		
		formationBtn = pars[12];
		
		fightBtn = pars[13];
	}
	
	protected override void DoInitShow(object[] pars, Action onFinished)	
	{
		onFight = (Action<object[]>)pars[0];
		Localization language = Localization.instance;
		
		TongTianInfo info = SingletonBehaviour<HttpWrapper>.instance.GetTongTianInfo();
		
		TongTianFloorItem item = SingletonBehaviour<HttpWrapper>.instance.GetTongTianFloorItem(info.currentFloor);
		
		floor.text = language.Get("TongTianFloor_" + info.currentFloor);
		guarder.text = item.guarderNickName;
		guarderTitle.text = string.Format(language.Get("TongTianOppFormationTitle"), item.guarderNickName);
		guarderFight.text = item.fight.ToString();
		
		// Guard slots past the floor's hero count are cleared, so a floor with three guards blanks
		// the fourth slot.
		for(int i = 0; i < oppWuJiangs.Count; i++)
		{
			if(i < item.wuJiangs.Count)
			{
				TongTianGuardWuJiang w = item.wuJiangs[i];
				oppWuJiangs[i].BindValue(w.wuJiangName, w.star, w.level);
			} 
			else
			{
				oppWuJiangs[i].BindValue(string.Empty, 0, 0);
			}
		}
		
		for(int i = 0; i < oppWuJiangDeads.Count; i++)
		{
			if(i < item.wuJiangs.Count)
			{
				TongTianGuardWuJiang wuJiang = item.wuJiangs[i];
				// A dead marker needs both a named guard and isDead, so an empty slot never shows
				// one.
				oppWuJiangDeads[i].SetActive(!string.IsNullOrEmpty(wuJiang.wuJiangName) && wuJiang.isDead);
			}
			else
			{
				oppWuJiangDeads[i].SetActive(false);
			}
		}
		myFight.text = SingletonBehaviour<HttpWrapper>.instance.GetFormationFight(info.formation).ToString();
		
		BindWuJiang(info, wuJiangs[0], 1);
		BindWuJiang(info, wuJiangs[1], 2);
		BindWuJiang(info, wuJiangs[2], 3);
		BindWuJiang(info, wuJiangs[3], 4);
		
		// onFinished runs at once, because nothing here waits on a request.
		onFinished();
	}
	
	/// <summary>
	/// pos runs from 1 to 4. An empty position or a dead hero is drawn as an empty slot; otherwise
	/// the hero's name, star and level come from the player's roster.
	/// </summary>
	void BindWuJiang(TongTianInfo info, WuJiangItem item, int pos)
	{
		var wuJiangName = info.formation.checkWuJiangName(pos);
		if(string.IsNullOrEmpty(wuJiangName) || info.isDead(wuJiangName))
		{
			item.BindValue(string.Empty, 0, 0);
			return;
		}
		var wuJiang = SingletonBehaviour<HttpWrapper>.instance.GetWuJiang(wuJiangName);
		
		item.BindValue(wuJiang.name, wuJiang.star, wuJiang.level);
	}
	
	void OnFormationClick(GameObject sender)
	{
		ShowWindow(this.gameObject, "ui_win_tongtianformation", new object[]{onFight, 2}, true, null);
	}
	
	void OnTiaoZhanClick(GameObject sender)
	{
		TongTianInfo info = SingletonBehaviour<HttpWrapper>.instance.GetTongTianInfo();
		onFight(new object[]{info.formation.checkWuJiangName(1), info.formation.checkWuJiangName(2), info.formation.checkWuJiangName(3), info.formation.checkWuJiangName(4), 1});
	}
	
	void OnCloseBtnClick(GameObject sender)
	{
		this.ReturnBack(this.gameObject, null);
	}
	
	/// <summary>
	/// A click on the shadow behind the window closes it, just like the close button.
	/// </summary>
	protected override void DoAfterEnable ()
	{
		SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
	}
}
