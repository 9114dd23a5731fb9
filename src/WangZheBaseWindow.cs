/*
 * Shows three formation slots and lets the player either edit one formation's members or swap two
 * formations. BindValue sorts the formations by name and gives each slot a FormationEx over one
 * shared WuJiangBase list; slot clicks come back to OnFormationClick. A swap trades the two
 * formations' names, so the next rebind re-sorts them into each other's places. Editing opens a
 * picker whose callback, onFormationChecked, writes four names into the formation named in
 * changingIndex. Both paths set changed, which is read through FormationChanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class WangZheBaseWindow : MonoBehaviour {
	public UILabel formationBtnLabel;
	public List<WangZheOneFormation> formations;
	public OnClickWrapper onChangeFormation;

	private List<Formation> oneFormations;
	private List<WuJiangBase> list;
	private bool isChanging = false;
	/// <summary>
	/// 0 before the first pick in swap mode and 1 after it; the second pick swaps and resets it.
	/// </summary>
	private int selectCount = 0;
	/// <summary>
	/// Recorded before the picker opens so onFormationChecked can find the formation again.
	/// </summary>
	private string changingIndex = string.Empty;
	private System.Action onRefresh;
	private bool changed = false;
	
	void Awake() {
		UILabelContainer labelContainer = GetComponent<UILabelContainer>();
		List<GameObject> gos = GetComponent<GameObjectContainer>().pars;
		OnClickContainer clickContainer = GetComponent<OnClickContainer>();
		if(labelContainer != null) {
			formationBtnLabel = labelContainer.labels[0];
		}
		formations = new List<WangZheOneFormation>() {
			gos[0].AddComponent<WangZheOneFormation>(),
			gos[1].AddComponent<WangZheOneFormation>(),
			gos[2].AddComponent<WangZheOneFormation>()
		};
		
		if(clickContainer != null) {
			onChangeFormation = clickContainer.onClickWrappers[0];
		}
	}
	
	public bool FormationChanged {
		get { 
			return changed;
		}
	}
	
	public void BindValue(List<Formation> oneFormations, List<WuJiangBase> list, System.Action onRefresh = null) {
		this.oneFormations = oneFormations;
		this.list = list;
		this.onRefresh = onRefresh;
		if(onChangeFormation != null) {
			onChangeFormation.onClick = DoOnChangeFormationClick;
		}
		System.Func<Formation, Formation, int> compare = delegate(Formation x, Formation y) {
			return x.name.CompareTo(y.name);
		};
		// List.Sort reorders the caller's list in place, so its owner sees name order too.
		this.oneFormations.Sort(Sort<Formation>.By(compare));
		
		Localization localization = Localization.instance;
		if(formationBtnLabel != null) {
			formationBtnLabel.text = localization.Get("qiehuanduiwu");
		}
		System.Action<Formation, WangZheOneFormation> onFormationClick = OnFormationClick;
		// Slot i shows oneFormations[i], so the list needs at least as many entries as there are
		// slots.
		for(int i = 0; i < formations.Count; i ++) {
			FormationEx formation = new FormationEx();
			formation.formation = oneFormations[i];
			formation.wuJiangs = this.list;
			formations[i].BindValue(formation, onFormationClick);
		}
	}
	
	private void DoOnChangeFormationClick(GameObject sender) {
		selectCount = 0;
		Localization localization = Localization.instance;
		if(isChanging) {
			for(int i = 0; i < formations.Count; i ++) {
				formations[i].IsChanging = false;
				formations[i].IsChecked = false;
			}
			isChanging = false;
			formationBtnLabel.text = localization.Get("qiehuanduiwu");
		} else {
			for(int i = 0; i < formations.Count; i ++) {
				formations[i].IsChanging = true;
			}
			isChanging = true;
			formationBtnLabel.text = localization.Get("quxiaoqiehuan");
		}
	}
	
	private int formationFight(Formation formation) {
		if(list != null) {
			FormationEx formationEx = new FormationEx();
			formationEx.formation = formation;
			formationEx.wuJiangs = list;
			return formationEx.formationFight();
		}
		return 0;
	}
	
	private void onFormationChecked(object[] obj) {
		changed = true;
		Formation formation = null;
		for(int i = 0; i < oneFormations.Count; i ++) {
			if(oneFormations[i].name.Equals(changingIndex)) {
				formation = oneFormations[i];
				break;
			}
		}
		// obj carries the four picked names for positions 1 to 4.
		formation.setWuJiangName(1, (string)obj[0]);
		formation.setWuJiangName(2, (string)obj[1]);
		formation.setWuJiangName(3, (string)obj[2]);
		formation.setWuJiangName(4, (string)obj[3]);
		if(onRefresh != null) {
			onRefresh();
		}
		SingletonBehaviour<UIController>.instance.ReturnBack(SingletonBehaviour<UIController>.instance.uiManager.gameObject);
	}
	
	private void OnFormationClick(Formation formation, WangZheOneFormation formationScript) {
		Localization localization = Localization.instance;
		if(isChanging) {
			// The first pick only marks a slot; WangZheOneFormation ignores clicks on a checked
			// slot in swap mode, so the second pick is always another formation.
			if(selectCount == 0) {
				formationScript.IsChecked = true;
				selectCount ++;
			} else {
				Formation clickedFormation = null;
				for(int i = 0; i < formations.Count; i ++) {
					if(formations[i].IsChecked) {
						clickedFormation = formations[i].Formation;
						break;
					}
				}
				// Only names move; members stay with their Formation objects. With the manager's
				// Refresh as onRefresh, the rebind re-sorts and resets the button label.
				string tmpName = clickedFormation.name;
				clickedFormation.name = formation.name;
				formation.name = tmpName;
				
				for(int i = 0; i < formations.Count; i ++) {
					formations[i].IsChanging = false;
					formations[i].IsChecked = false;
				}
				selectCount = 0;
				isChanging = false;
				changed = true;
				if(onRefresh != null) {
					onRefresh();
				}
			}
		} else {
			changingIndex = formation.name;
			// Offers a WuJiangBase only if its isWuJiang flag is set and no other formation's
			// IsBattled reports it; the edited formation is skipped so its own members stay
			// selectable.
			System.Func<WuJiangBase, bool> canChange = delegate(WuJiangBase wuj) {
				for(int i = 0; i < oneFormations.Count; i ++) {
					if(!formation.name.Equals(oneFormations[i].name)) {
						if(oneFormations[i].IsBattled(wuj.name)) {
							return false;
						}
					}
				}
				return wuj.isWuJiang;
			};
			System.Action<object[]> onClickEvent = onFormationChecked;
			// The picker gets the formation, the callback, a confirm label and the filter, in that
			// order.
			SingletonBehaviour<UIController>.instance.ShowWindow(SingletonBehaviour<UIController>.instance.uiManager.gameObject, "ui_win_pveformation",
				new object[]{formation, onClickEvent, localization.Get("sure"), canChange});
		}
	}
}
