/*
 * Popup for choosing what to escort into one HuBaoItem slot. DoInitShow takes the slot and a
 * refresh callback, fetches the HuSongItem list and binds it to six fixed rows. Picking a row
 * stores it in currentItem and opens the formation window, whose result comes back to
 * OnFormationGuard. That method builds a StartHuSongReq from four chosen generals, the slot
 * position and the picked item's type and grade. On success it returns to the main UI manager,
 * handing over the refresh callback. A background click closes the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using s2;

public class hubaodetailUIManager : UIManager {

	public List<HuSongItemProp> props;


	private HuBaoItem huBaoItem;
	private HuSongItem currentItem;

	private List<HuSongItem> items;

    private Action updateValue;



	protected override void InitOther()
	{
		ShowWindowAni = true;
		BackWindowAni  = true;
		ShowShadow = true;
		resetTopWindow = true;


		List<GameObject> gos = GetComponent<GameObjectContainer> ().pars;

		props = new List<HuSongItemProp> ();
		// There are exactly six rows, one per container object from index 0 to 5.
		props.Add (gos [0].AddComponent<HuSongItemProp> ());
		props.Add (gos [1].AddComponent<HuSongItemProp> ());
		props.Add (gos [2].AddComponent<HuSongItemProp> ());
		props.Add(gos[3].AddComponent<HuSongItemProp>());
		props.Add(gos[4].AddComponent<HuSongItemProp>());
		props.Add(gos[5].AddComponent<HuSongItemProp>());
	}

	protected override void DoInitShow(object[] pars, Action onFinished) {
		huBaoItem = pars [0] as HuBaoItem;
        // The "as" cast leaves updateValue null if the second parameter is not an Action.
        updateValue = pars[1] as Action;

		items = HttpWrapper.instance.GetHuSongItems ();

		LoadValue ();
		if(onFinished != null)
			onFinished ();
	}

	private void LoadValue(){
		for (int i = 0; i < props.Count; i++) {
			// Rows past the item count are hidden; with four items, rows 4 and 5 are hidden, and
			// items past the sixth are never shown.
			if(i < items.Count){
				props[i].gameObject.SetActive(true);

				props[i].BindValue(items[i], OnItemClick);
			}else{
				props[i].gameObject.SetActive(false);
			}
		}
	}

	private void OnItemClick(HuSongItem item){
		currentItem = item;

		// The formation window lists only entries that are generals and are not already placed in
		// a HuBao formation.
		Func<WuJiangBase, bool> filter = (WuJiangBase wuJ) => !HttpWrapper.instance.HuBaoWuJiangExist(wuJ.name) && wuJ.isWuJiang;

		string mark = Localization.instance.Get ("hubaoshouwei");
		ShowWindow (gameObject, "ui_win_pveformation", new object[]{ 
			huBaoItem.formation,
			new Action<object[]>(OnFormationGuard),
			mark,
			filter
		}, true, null);
	}

	private void OnFormationGuard(object[] obj){
		// Every result element is cast to string, and indexes 0 to 3 are read below, so the result
		// must hold at least four names.
		string[] wujiangs = Array.ConvertAll (obj, (object o) => (string)o);
		
		if(CheckStatusHelper.CheckFormationWuJiang(new List<string>(wujiangs))){

			StartHuSongReq req = new StartHuSongReq();
			req.wuJiang1 = wujiangs[0];
			req.wuJiang2 = wujiangs[1];
			req.wuJiang3 = wujiangs[2];
			req.wuJiang4 = wujiangs[3];
			req.pos = huBaoItem.pos;
			req.type = currentItem.type;
			req.grade = currentItem.grade;

			HttpWrapper.instance.StartHuSong(req, (bool success) => {
				if(success){
                    ReturnBack(UIController.instance.uiManager.gameObject, 2, updateValue);
                }
			});
		}
	}
	
	private void OnCloseBtnClick(GameObject sender){
		ReturnBack (gameObject);
	}

	protected override void DoAfterEnable ()
	{
		Shadow.instance.BindBackgroundClickAction (OnCloseBtnClick);
	}

}
