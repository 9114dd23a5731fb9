/*
 * Opponent picker with three cards: it asks HttpWrapper for opponents using the player's
 * formations and a changed flag, fills the cards, and opens the fight window for the clicked one.
 */
using UnityEngine;
using System.Collections.Generic;

public class wangzheoppUIManager : UIManager {
	public List<WangZheOneOppScript> opps;
	private SelectWangZheOppResp selectResp;
	private WangZhePB info;
	private bool isChanged;
	
	
	protected override void InitOther() {
		ShowWindowAni = true;
		BackWindowAni = true;
		ShowShadow = true;
		List<GameObject> gos = GetComponent<GameObjectContainer>().pars;
		opps = new List<WangZheOneOppScript>() {
			gos[0].AddComponent<WangZheOneOppScript>(), 
			gos[1].AddComponent<WangZheOneOppScript>(), 
			gos[2].AddComponent<WangZheOneOppScript>() 
		};
	}
	
	protected override void DoInitShow(object[] pars, System.Action onFinished) {
		// pars holds the WangZhePB and the formations-changed flag, in that order.
		info = (WangZhePB)pars[0];
		isChanged = (bool)pars[1];
		DoLoadValue(onFinished);
	}
	
	private void DoLoadValue(System.Action onFinished = null) {
		SingletonBehaviour<HttpWrapper>.instance.LoadOpp(info.formations, isChanged, delegate(SelectWangZheOppResp resp) {
			// Clears the flag once answered, so a later re-search reports the formations as
			// unchanged; each card takes resp.opps[i], so the reply needs three entries.
			isChanged = false;
			System.Action<WangZheOpp> delOnFightClick = OnFightClick;
			for(int i = 0; i < opps.Count; i ++) {
				opps[i].BindValue(resp.opps[i], delOnFightClick);
			}
			if(onFinished != null) {
				onFinished();
			}
		});
	}

	private void OnResearchClick(GameObject sender) {
		DoLoadValue();
	}
	
	private void OnCloseBtnClick(GameObject sender) {
	    ReturnBack(gameObject);
	}
	
	protected override void DoAfterEnable() {
	    SingletonBehaviour<Shadow>.instance.BindBackgroundClickAction(OnCloseBtnClick);
	}
	
	private void OnFightClick(WangZheOpp opp) {
		// Hands over a copy of info, so the fight window works on its own formations.
		ShowWindow (gameObject, "ui_win_wangzhevs", new object[] {info.Copied(), opp});
	}
}
