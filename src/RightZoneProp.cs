/*
 * Holds one selectable zone row. Awake takes its three labels, the choose sprite and the click
 * wrapper by index. BindItemClick routes the row's click to an action from the caller, which
 * receives this row and can read zoneId, zoneIndex and zoneDbName; this class does not set those
 * fields.
 */
using UnityEngine;
using System;

public class RightZoneProp : MonoBehaviour
{
    public UILabel zoneNum;
    public UILabel zoneName;
    public UILabel zoneStatus;
	public UISprite choose;
	public OnClickWrapper onItemClick;

	public int zoneId;
	public int zoneIndex;
	public string zoneDbName;

	private Action<RightZoneProp> doClick;

    void Awake()
    {
		var labels = GetComponent<UILabelContainer>().labels;
		var sprites = GetComponent<UISpriteContainer>().sprites;
		var onClickWrappers = GetComponent<OnClickContainer>().onClickWrappers;
		zoneNum = labels[0];
		zoneName = labels[1];
		zoneStatus = labels[2];
		choose = sprites[0];
		onItemClick = onClickWrappers[0];
    }

	public void BindItemClick(Action<RightZoneProp> doClickAction)
	{
		doClick = doClickAction;
		onItemClick.onClick = DoActionClick;
	}

	private void DoActionClick(GameObject obj)
	{
		// Guards against a null action passed to BindItemClick.
		if (doClick != null)
		{
			doClick(this);
		}
	}
}
