/*
 * List item that shows its detail panel while pressed and hides it on release. Its labels and
 * panel are taken by index from containers in Awake.
 */
using UnityEngine;

public class ItemBase : MonoBehaviour {
	public UILabel lbName;
	public UILabel lbDesc;
	public UIPanel detailPanel;

	protected bool isNull = false;
	private int depth = -1;

	protected virtual void Awake(){
		var allLabel = GetComponent<UILabelContainer> ().labels;
		var allPanel = GetComponent<UIPanelContainer> ().panels;
		lbName = allLabel [0];
		lbDesc = allLabel [1];
		detailPanel = allPanel [0];
	}

	void OnPress (bool isDown){
		if (isNull == true)
			return;
		// The depth is computed once, one above UIController's offset, and reused on every later
		// press. Setting isNull turns presses off.
		if (depth < 0) {
			depth = SingletonBehaviour<UIController>.instance.CalcDepthOffset() + 1;
		}
		detailPanel.depth = depth;
		NGUITools.SetActive (detailPanel.gameObject, isDown);
	}
}
