/*
 * Zone list entry that takes its labels, sprite and click wrapper by index from containers in
 * Awake. It reports each click to a caller-supplied action, passing itself as the argument.
 */
using UnityEngine;

public class LeftZoneProp : MonoBehaviour
{
    public UILabel zoneFrom;
    public UILabel zoneTo;
    public UISprite choose;
    public OnClickWrapper onItemClick;

    public int zonePartIndex;
    private System.Action<LeftZoneProp> doClick;

    void Awake()
    {
		var allLabel = GetComponent<UILabelContainer> ().labels;
		var allSprite = GetComponent<UISpriteContainer> ().sprites;
		var allOnClick = GetComponent<OnClickContainer> ().onClickWrappers;
		zoneFrom = allLabel [0];
		zoneTo = allLabel [1];
		choose = allSprite [0];
		onItemClick = allOnClick [0];
    }

    /// <summary>
    /// Must be called after Awake has set onItemClick. Calling it again replaces the action; with
    /// no action bound, a click does nothing.
    /// </summary>
    public void BindItemClick(System.Action<LeftZoneProp> doClickAction)
    {
        doClick = doClickAction;
        onItemClick.onClick = DoActionClick;
    }

    void DoActionClick(GameObject obj)
    {
        if (doClick != null)
        {
            doClick(this);
        }
    }
}
