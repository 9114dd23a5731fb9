/*
 * Fills one opponent card (head sprite, level, nickname, rank) from a WangZheOpp and reports that
 * opponent back when the card is clicked.
 */
using UnityEngine;
using System.Collections.Generic;

public class WangZheOneOppScript : MonoBehaviour {
	public UISprite head;
	public UILabel level;
	public UILabel title;
	public UILabel rank;
	public OnClickWrapper onClick;
	
	private System.Action<WangZheOpp> onClickEvent;
	private WangZheOpp opp;
	
	/// <summary>
	/// Needs at least one sprite, three labels and one click wrapper on this object.
	/// </summary>
	void Awake() {
		List<UILabel> labels = GetComponent<UILabelContainer>().labels;
		List<UISprite> sprites = GetComponent<UISpriteContainer>().sprites;
		List<OnClickWrapper> clickWrappers = GetComponent<OnClickContainer>().onClickWrappers;
		head = sprites[0];
		level = labels[0];
		title = labels[1];
		rank = labels[2];
		onClick = clickWrappers[0];
	}
	
	/// <summary>
	/// Relies on BindValue having stored the callback and the opponent.
	/// </summary>
	private void DoOnClick(GameObject sender) {
		onClickEvent(opp);
	}
	
	public void BindValue(WangZheOpp opp, System.Action<WangZheOpp> onClickEvent) {
		this.opp = opp;
		this.onClickEvent = onClickEvent;
		onClick.onClick = DoOnClick;
		AtlasHelper.BindDropSprite(head, opp.headTexture);
		level.text = opp.level.ToString();
		title.text = opp.nickName;
		rank.text = opp.rank.ToString();
	}
}
