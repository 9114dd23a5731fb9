/*
 * Holds a clickable head sprite. Awake takes the sprite and click wrapper by index, and
 * BindItemClick sends each click to a callback with wujiangId.
 */
using UnityEngine;
using System;

public class ChatHeadProp : MonoBehaviour
{
	public UISprite head;
	public OnClickWrapper onItemClick;
	Action<string> doClick;
	public string wujiangId;

	void Awake() {
		var sprites = GetComponent<UISpriteContainer>().sprites;
		var onClickWrappers = GetComponent<OnClickContainer> ().onClickWrappers;
		
		head = sprites[0];
		onItemClick = onClickWrappers[0];
	}

	public void BindItemClick (Action<string> doClickAction)
	{
		doClick = doClickAction;
		onItemClick.onClick = DoActionClick;
	}

	void DoActionClick (GameObject obj)
	{
		// wujiangId is read at click time, so it can be set before or after binding.
		if(doClick != null)
		{
			doClick(wujiangId);
		}
	}
}
