/*
 * Popup listing rob records. DoInitShow requests records from the server and, in the response
 * callback, caches the row prefab under the "RobRecord" group. Only then does it fill the list and
 * signal onFinished. DoShowUI repositions the rows once the window shows, and a background click
 * closes it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using s2;

public class hubaorobrecordUIManager : UIManager {


	public HuBaoRobRecordList recordList;

	private RobRecordResp robRecordResp;

	protected override void InitOther()
	{
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;

		List<GameObject> gos = GetComponent<GameObjectContainer> ().pars;

		recordList = gos [0].AddComponent<HuBaoRobRecordList> ();
	}

	void LoadValue(RobRecordResp resp){
		recordList.UpdateList (resp.robRecords, 0);
	}

	private const string groupName = "RobRecord";

	protected override void DoInitShow(object[] pars, Action onFinished) {
		HttpWrapper.instance.GetRobRecords (10, (RobRecordResp resp) => {
			robRecordResp = resp;
			
			List<string> onlies = new List<string> ();
			
			AddAsset (onlies, "ui_item_hubaorobrecord");
			
			// The list is filled only after the prefab is cached, because HuBaoRobRecordList
			// builds its rows from that prefab name.
			ObjectCache.instance.CacheAssets(false, groupName, null, () => {
				LoadValue(robRecordResp);
				if(onFinished != null)
					onFinished();
			}, onlies.ToArray());
		});
	}

	protected override void DoShowUI(){
		base.DoShowUI ();

		// Rows are laid out again after the base show step, so positions are computed with the
		// window on screen.
		recordList.Reposition ();
	}

	void OnCloseBtnClick(GameObject sender){
		ReturnBack (sender);
	}
	
	protected override void DoAfterEnable ()
	{
		Shadow.instance.BindBackgroundClickAction (OnCloseBtnClick);
	}

}
