/*
 * Singleton modal backdrop. Awake takes the first panel and click wrapper from container
 * components and routes clicks to the action set by BindBackgroundClickAction, passing the UI
 * manager's GameObject. Show activates the panel on the chosen UI layer; Hide drops the action and
 * deactivates the panel.
 */
using UnityEngine;
using System;
using LocalUtils;


public class Shadow : SingletonBehaviour<Shadow> {

	public UIPanel window;
	public OnClickWrapper onClick;
	
	Action<GameObject> onClickEvent;

	protected override void Awake() {
		base.Awake();
		var panels = GetComponent<UIPanelContainer>().panels;
		var onClicks = GetComponent<OnClickContainer>().onClickWrappers;

		window = panels[0];
		onClick = onClicks[0];

		onClick.onClick = DoOnClick;

	}

	void DoOnClick(GameObject sender){
		if(onClickEvent != null){
			onClickEvent(SingletonBehaviour<UIController>.instance.uiManager.gameObject);
		}
	}

	public void BindBackgroundClickAction(Action<GameObject> action){
		onClickEvent = action;
	}

	public void Show(bool before3D,int depth){
		window.gameObject.SetActive(true);
		if(before3D){
			window.gameObject.SetLayer(LayerManager.Before3DUILayer);
		}else{
			window.gameObject.SetLayer(LayerManager.After3DUILayer);
		}
		gameObject.ResetAnchor();
		// Two below the given depth, so the backdrop sits under the window drawn at that depth.
		window.depth = depth - 2;
		
		window.gameObject.MarkPanelChanged();
	}

	public void Hide(){
		onClickEvent = null;
		window.gameObject.SetActive(false);
	}

}

public static class ShadowSettings{
	public enum Quality{
		Low	= 0,
		High	= 1,
	}
	
	public static Quality quality;
}
