/*
 * Runs the main screen of this mode: rank, remaining or buyable count, the action button and the
 * three-formation WangZheBaseWindow. DoInitShow fetches a WangZhePB from HttpWrapper, keeps it in
 * info and renders it with loadValue; the base window calls Refresh after edits, which re-renders
 * the same info. The action button follows the same three cases as loadValue: choose an opponent,
 * buy more, or submit formations. The rank label is set first from info, then by SetRank, the
 * callback given to LoadWangZheRank.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

public class wangzheUIManager : UIManager {
	public UILabel rank;
	public UILabel unRank;
	
	public GameObject leaveCountRoot;
	public GameObject moneyRoot;
	public GameObject selectBtn;
	
	public UILabel selectBtnLabel;
	public UILabel leaveCount;
	public UILabel money;
	public UI3DFX fx;
	
	public WangZheBaseWindow baseWindow;
	
	private GameObject ruleObj;
	WangZhePB info;

	
	/// <summary>
	/// Expects five labels, four child objects and one effect; the base window is added to the
	/// fourth child.
	/// </summary>
	protected override void InitOther() {
		resetTopWindow = true;
        UILabelContainer labels = GetComponent<UILabelContainer>();
        var gos = GetComponent<GameObjectContainer>().pars;
        var fxs = GetComponent<UI3DFxContainer>().ui3dFx;
        rank = labels.labels[0];
        unRank = labels.labels[1];
        
        leaveCountRoot = gos[0];
        moneyRoot = gos[1];
        selectBtn = gos[2];
        selectBtnLabel = labels.labels[2];
        leaveCount = labels.labels[3];
        money = labels.labels[4];	
        
        fx = fxs[0];
        baseWindow = gos[3].AddComponent<WangZheBaseWindow>();
        
	}
	
	private void Refresh() {
		loadValue(info);
	}
	
	private void loadValue(WangZhePB info) {
		Localization localization = Localization.instance;
		// A rank of 0 or below shows the unranked label instead of the number.
		if(info.info.rank <= 0) {
			unRank.gameObject.SetActive(true);
			rank.gameObject.SetActive(false);
		} else {
			unRank.gameObject.SetActive(false);
			rank.gameObject.SetActive(true);
			rank.text = info.info.rank.ToString();
		}
			
		// Picks one of three button states: remaining count, buy price when canBuy, otherwise the
		// change-formation label; e.g. leaveCount 3 of totalCount 5 shows 3/5 with the first
		// number in a colour tag.
		if(info.info.leaveCount > 0) {
			selectBtnLabel.text = localization.Get("xuanzheduishou");
			leaveCountRoot.SetActive(true);
			moneyRoot.SetActive(false);
			leaveCount.text = "[00ff00]" + info.info.leaveCount + "[-]" + "/" + info.info.totalCount;
		} else if(info.info.canBuy) {
			selectBtnLabel.text = localization.Get("reset");
			leaveCountRoot.SetActive(false);
			moneyRoot.SetActive(true);
			money.text = info.info.buyMoney.ToString();
		} else {
			selectBtnLabel.text = localization.Get("wangzheChangeFormation");
			leaveCountRoot.SetActive(false);
			moneyRoot.SetActive(false);
		}
		List<WuJiangBase> wujs = SingletonBehaviour<HttpWrapper>.instance.GetAllWuJiangs();
		System.Action onRefresh = Refresh;
		// BindValue sorts info.formations in place by name, so the list later checked or sent is
		// in that order.
		baseWindow.BindValue(info.formations, wujs, onRefresh);
	}
	
	protected override void DoInitShow(object[] pars, System.Action onFinished) {
		base.DoInitShow(pars, onFinished);
		WangZhePB info = SingletonBehaviour<HttpWrapper>.instance.GetWangZheInfo();
		this.info = info;
		loadValue(this.info);
		HuoDongBottomView.Show(gameObject.GetComponentInChildren<UIPanel>().gameObject, EHuoDongType.WangZhe);
		if(fx != null) {
			fx.Play();
		}
		SingletonBehaviour<HttpWrapper>.instance.LoadWangZheRank(SetRank);
	}
	
	protected override void DoEnable() {
		base.DoEnable();
		SingletonBehaviour<MainSceneLoader>.instance.ShowScene(true);
	}
	
	
	private void OnRankDetailClick(RankPlayerInfo info) {
		ShowWindow (SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_wangzheoppformation",
			new object[] {
				info.nickName,
				info.formations,
				info.wuJiangs
			});
	}
	
	private void OnRankBtnClick(GameObject sender) {
		System.Action<RankPlayerInfo> onClickEvent = OnRankDetailClick;
		ShowWindow (gameObject, "ui_win_rank", new object[] {(int)ERankType.WangZhe, onClickEvent});
	}
	
	private void OnEnemyBtnClick(GameObject sender) {
		RankRewardListResp resp = SingletonBehaviour<HttpWrapper>.instance.GetWangZheReward();
		ShowWindow (gameObject, "ui_win_rankreward", new object[] {resp});
	}
	
	private void OnRuleBtnClick(GameObject sender) {
		ruleObj = RuleView.ShowRuleView(gameObject, ruleObj, ERuleType.WangZhe);
	}
	
	private void OnOppBtnClick(GameObject sender) {
		// Mirrors loadValue's three states, so the button acts as its label says.
		if(info.info.leaveCount > 0) {
			if(!info.allFormationed()) {
				SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("unBatlleEnough"), true, 3);
			} else {
				// Passes the live info and whether any formation was edited or swapped, so the
				// opponent window can report the change.
				ShowWindow(gameObject, "ui_win_wangzheopp", new object[] {info, baseWindow.FormationChanged});
			}
		} else if(info.info.canBuy) {
			// The callback ignores the success flag and always re-reads info from HttpWrapper and
			// redraws.
			SingletonBehaviour<HttpWrapper>.instance.BuyWangZheCount(delegate(bool succcess) {
					var tmp = SingletonBehaviour<HttpWrapper>.instance.GetWangZheInfo();
					this.info = tmp;
					loadValue(this.info);
				});
			} else {
				if(!info.allFormationed()) {
				SingletonBehaviour<FloatView>.instance.Show(Localization.instance.Get("unBatlleEnough"), true, 3);
			} else {
				SingletonBehaviour<HttpWrapper>.instance.wangzheChangeFormation(info.formations, delegate(bool success) {}, null);
			}
		}
	}
	
	private void OnCloseBtnClick(GameObject sender) {
		ReturnBack(sender);
	}
	
	/// <summary>
	/// Same rule as loadValue: a rank of 0 or below shows the unranked label.
	/// </summary>
	private void SetRank(int rank) {
		if(rank <= 0) {
			unRank.gameObject.SetActive(true);
			this.rank.gameObject.SetActive(false);
		} else {
			unRank.gameObject.SetActive(false);
			this.rank.gameObject.SetActive(true);
			this.rank.text = rank.ToString();
		}
	}
}
