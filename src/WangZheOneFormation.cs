/*
 * Drives one formation slot: shows the total fight and four WuJiangItem entries from a
 * FormationEx, and toggles button and shadow objects for swap mode. BindValue resets the slot to
 * its idle look and wires the click; the owner then flips IsChanging and IsChecked. Clicks go back
 * to the owner with the bound Formation, except on a slot that is both changing and checked.
 */
using UnityEngine;
using System.Collections.Generic;

public class WangZheOneFormation : MonoBehaviour {
	public UILabel fight;
	public List<WuJiangItem> wuJiangs;
	public GameObject formationBtnLabel;
	public GameObject formationBtnArrow;
	public GameObject shadow;
	public OnClickWrapper onClick;
	
	private bool isChecked = false;
	private bool isChanging = false;
	private FormationEx formation;
	private System.Action<Formation, WangZheOneFormation> onClickEvent;

	
	void Awake() {
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		GameObjectContainer gameObjectContainer = GetComponent<GameObjectContainer>();
		OnClickContainer clickContainer = GetComponent<OnClickContainer>();
		fight = labels[0];
		if(gameObjectContainer != null) {
			List<GameObject> gos = gameObjectContainer.pars;
			// The child count picks the layout: 4 gives only the four items, 7 gives the items
			// plus button label, arrow and shadow at 4 to 6, and 3 gives those three objects
			// alone; any other count leaves them all unset.
			if(gameObjectContainer.pars.Count == 4 || gameObjectContainer.pars.Count == 7) {
				wuJiangs = new List<WuJiangItem>() {
					gos[0].AddComponent<WuJiangItem>(),
					gos[1].AddComponent<WuJiangItem>(),
					gos[2].AddComponent<WuJiangItem>(),
					gos[3].AddComponent<WuJiangItem>()
				};
			}
			if(gameObjectContainer.pars.Count == 3) {
				formationBtnLabel = gos[0];
				formationBtnArrow = gos[1];
				shadow = gos[2];
			} else if (gameObjectContainer.pars.Count == 7) {
				formationBtnLabel = gos[4];
				formationBtnArrow = gos[5];
				shadow = gos[6];
			}
		}
		
		if(clickContainer != null) {
			onClick = clickContainer.onClickWrappers[0];
		}
	}
	
	private void DoOnClick(GameObject sender) {
		if(onClickEvent != null) {
			// Suppresses a repeat click on the slot already picked in swap mode.
			if(!isChanging || !isChecked) {
				onClickEvent(formation.formation, this);
			}
		}
	}
	
	public Formation Formation {
		get {
			return formation.formation;
		}
	}
	
	public void BindValue(FormationEx formation, System.Action<Formation, WangZheOneFormation> onClickEvent) {
		this.formation = formation;
		this.onClickEvent = onClickEvent;
		if(onClick != null) {
			onClick.onClick = DoOnClick;
		}
		isChecked = false;
		isChanging = false;
		if(formationBtnLabel != null) {
			formationBtnLabel.SetActive(true);
		}
		if(formationBtnArrow != null) {
			formationBtnArrow.SetActive(false);
		}
		if(shadow != null) {
			shadow.SetActive(false);
		}
		fight.text = formation.formationFight().ToString();
		if(wuJiangs != null) {
			if(wuJiangs.Count > 0) {
				WuJiangBase wuj;
				for(int i = 0; i < wuJiangs.Count; i ++) {
					// Item i shows position i + 1; an empty or unmatched position is bound with an
					// empty name and zero star and level.
					wuj = formation.formationWuJiang(i + 1);
					if(wuj == null) {
						wuJiangs[i].BindValue(string.Empty, 0, 0);
					} else {
						wuJiangs[i].BindValue(wuj.name, wuj.star, wuj.level);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Swap mode hides the button label and shows the arrow; leaving it does the reverse.
	/// </summary>
	public bool IsChanging {
		set {
			isChanging = value;
			if(isChanging) {
				if(formationBtnLabel != null) {
					formationBtnLabel.SetActive(false);
				}
				if(formationBtnArrow != null) {
					formationBtnArrow.SetActive(true);
				}
			} else {
				if(formationBtnLabel != null) {
					formationBtnLabel.SetActive(true);
				}
				if(formationBtnArrow != null) {
					formationBtnArrow.SetActive(false);
				}
			}
		}
	}
	
	public bool IsChecked {
		get { 
			return isChecked;
		}
		set {
			isChecked = value;
			if(isChecked) {
				if(shadow != null) {
					shadow.SetActive(true);
				}
			} else {
				if(shadow != null) {
					shadow.SetActive(false);
				}
			}
		}
	}

}
