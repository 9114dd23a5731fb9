/*
 * Selectable opponent entry. BindValue stores the PlayerBaseInfo, fills the labels and wires the
 * click wrapper to OnDetail. A click marks this entry among its siblings and reports the player
 * through onOpponentSelect; setting Checked to true also reports it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PVPOponentItem : MonoBehaviour
{
    public UILabel playerName;
    public UILabel level;
    public UILabel rank;
    public UILabel fight;
    public GameObject checkedObj;
    public OnClickWrapper onClickWrapper;
    public Action<PlayerBaseInfo> onOpponentSelect;
    public Action<PlayerBaseInfo> OnOpponentSelect
    {
        get { return onOpponentSelect; }
        set { onOpponentSelect = value; }
    }

    private PlayerBaseInfo data;
    public PlayerBaseInfo Info
    {
        get { return data; }
    }
    /// <summary>
    /// Reading returns whether the check marker is active. Setting true also invokes
    /// onOpponentSelect with the bound data, while setting false only hides the marker.
    /// </summary>
    public bool Checked
    {
        get { return checkedObj.activeSelf; }
        set
        {
            checkedObj.SetActive(value);
            if (value)
            {
                if (onOpponentSelect != null)
                {
                    onOpponentSelect(data);
                }
            }
        }
    }

    private void Awake()
    {
        List<UILabel> lbs = GetComponent<UILabelContainer>().labels;
        List<GameObject> gos = GetComponent<GameObjectContainer>().pars;
        List<OnClickWrapper> onclickwraps = GetComponent<OnClickContainer>().onClickWrappers;

        playerName = lbs[0];
        level = lbs[1];
        rank = lbs[2];
        fight = lbs[3];
        checkedObj = gos[0];
        onClickWrapper = onclickwraps[0];
    }

    /// <summary>
    /// Does nothing when no listener is set or when the entry is already checked, so repeated
    /// clicks fire the callback only once. It walks every sibling under the same parent, checking
    /// this one and unchecking the rest, so each sibling must carry a PVPOponentItem.
    /// </summary>
    private void OnDetail(GameObject sender)
    {
        if (onOpponentSelect != null)
        {
            if (!Checked)
            {
                Transform parent = transform.parent;
                for (int i = 0; i < parent.childCount; i++)
                {
                    Transform child = parent.GetChild(i);
                    if (child.gameObject == gameObject)
                    {
                        checkedObj.SetActive(true);
                    }
                    else
                    {
                        PVPOponentItem item = child.GetComponent<PVPOponentItem>();
                        item.checkedObj.SetActive(false);
                    }
                }
                onOpponentSelect(data);
            }
        }
    }

    /// <summary>
    /// Must run after Awake has assigned the labels and the click wrapper. data is set before the
    /// handler is wired, so OnDetail reports this info.
    /// </summary>
    public void BindValue(PlayerBaseInfo info)
    {
        data = info;
        onClickWrapper.onClick = OnDetail;
        playerName.text = info.playerName;
        level.text = info.level.ToString();
        rank.text = info.rank.ToString();
        fight.text = info.fight.ToString();
    }
}
