/*
 * Shows a popup of received reward items. Awake takes its panel, scroll list, three buttons and
 * two effects from container components by fixed index. Show sets panel depths and binds the
 * items. BindValue decides from item name prefixes whether a store button appears. When no store
 * prefix matches and isPause is false, a coroutine hides the view after two seconds, and the
 * confirm or close button stops that coroutine and hides it at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LocalUtils;

public class ReceivedItemView : MonoBehaviour
{
    public UIPanel panel;
    public ReceivedItemScrollList itemList;
    public OnClickWrapper onSureBtnClick;
    public OnClickWrapper onStoreBtnClick;
    public OnClickWrapper onCloseBtnClick;
    public UI3DFX leftFX;
    public UI3DFX rightFX;
	private string storeType = string.Empty;

    private void Awake()
    {
        // The container indexes must match the prefab's order, and pars[0] hosts the scroll list
        // that is added at runtime.
        var pars = GetComponent<GameObjectContainer>().pars;
        var _3DFx = GetComponent<UI3DFxContainer>().ui3dFx;
        var onClicks = GetComponent<OnClickContainer>().onClickWrappers;
        var panels = GetComponent<UIPanelContainer>().panels;
        panel = panels[0];
        itemList = pars[0].AddComponent<ReceivedItemScrollList>();
        onSureBtnClick = onClicks[0];
        onStoreBtnClick = onClicks[1];
        onCloseBtnClick = onClicks[2];
        leftFX = _3DFx[0];
        rightFX = _3DFx[1];
    }

	public void Show(List<RewardItem> items, bool isPause = false)
    {
        // The outer panel goes one below the offset so that the item scroll panel, set to
        // depthOffset, draws above it.
        int depthOffset = SingletonBehaviour<UIController>.instance.CalcDepthOffset();
        MarkChangedHelper.ResetAnchor(gameObject);
        panel.depth = depthOffset - 1;
        BindValue(items);
        itemList.grid.ScrollView.panel.depth = depthOffset;
        // The side effects play only when more than four items are shown, and Hide stops them
        // again.
        if (items.Count > 4)
        {
            leftFX.Play(null);
            rightFX.Play(null);
        }

        if (!isPause)
        {
			// BindValue has just set storeType, so auto-close is skipped whenever the store button
			// is visible.
			if(string.IsNullOrEmpty(storeType))
			{
				StartCoroutine("DelayClose");
			}
        }
    }

	public void Hide()
	{
        leftFX.Stop();
        rightFX.Stop();
		gameObject.SetActive(false);
	}

    public void BindValue(List<RewardItem> items)
    {
        itemList.UpdateList(items, 0);
        itemList.Reposition();
        // The confirm and close buttons share one handler, so both cancel the pending auto-close.
        onSureBtnClick.onClick = OnCloseBtnClick;
        onStoreBtnClick.onClick = OnStoreBtnClick;
        onCloseBtnClick.onClick = OnCloseBtnClick;

		// Reset so a store type from an earlier binding does not carry over. The first matching
		// item wins: for items "gold" then "money_wz_1", storeType becomes "wz".
		storeType = string.Empty;
		foreach (var item in items)
		{
			if (item.itemName.StartsWith("money_jjc"))
			{
				storeType = "jjc";
				break;
			}
			else if (item.itemName.StartsWith("money_gcbz"))
			{
				storeType = "gcbz";
				break;
			}
			else if (item.itemName.StartsWith("money_wz"))
			{
				storeType = "wz";
				break;
			}
		}

        // With a store button, confirm sits at x -80 and store at x 80; without one, confirm is
        // centred at x 0.
        if (!string.IsNullOrEmpty(storeType))
        {
			onStoreBtnClick.gameObject.SetActive(true);
            onSureBtnClick.transform.localPosition = new Vector3(-80, -85, 0);
            onStoreBtnClick.transform.localPosition = new Vector3(80, -85, 0);
        }
        else
        {
			onStoreBtnClick.gameObject.SetActive(false);
			onSureBtnClick.transform.localPosition = new Vector3(0, -85, 0);
        }
	}

	private IEnumerator DelayClose()
	{
		yield return new WaitForSeconds(2f);
		Hide();
	}

	private void OnCloseBtnClick(GameObject sender)
	{
		// The string overload of StopCoroutine matches the string overload of StartCoroutine used
		// in Show.
		StopCoroutine("DelayClose");
		Hide();
	}

	private void OnStoreBtnClick(GameObject sender)
	{
		if (!string.IsNullOrEmpty(storeType))
		{
			// Returns to home first, then in the callback opens the store window with storeType as
			// its argument.
			SingletonBehaviour<UIController>.instance.uiManager.ReturnHome(SingletonBehaviour<UIController>.instance.uiManager.gameObject,
				() =>
				{
					SingletonBehaviour<UIController>.instance.uiManager.TransTo(SingletonBehaviour<UIController>.instance.uiManager.gameObject,
						"ui_win_store",
						new object[] { storeType }, false, null);
				});
		}
	}

	public static GameObject ShowReceivedItemView(GameObject parent, GameObject viewObj, List<RewardItem> items, bool isPause = false)
	{
		if (viewObj != null)
		{
			viewObj.SetActive(true);
			var receivedItemView = viewObj.GetComponent<ReceivedItemView>();
			receivedItemView.Show(items, isPause);
		}
		else
		{
			// viewObj is assigned inside the load callback, so the returned value holds the new
			// object only if that callback has run before the return.
			SingletonBehaviour<ObjectCache>.instance.CacheAssets(false, "receiveditemview", null, 
				() =>
				{
					var itemGo = SingletonBehaviour<ObjectCache>.instance.CreateObject("ui_win_receiveditemview", false) as GameObject;
					itemGo.MakeRelation(parent, true);
					itemGo.SetActive(true);
					// The object is already active, so AddComponent runs Awake and fills the
					// fields before Show uses them.
					var receivedItemView = itemGo.AddComponent<ReceivedItemView>();
                    receivedItemView.Show(items, isPause);
					viewObj = itemGo;
				},
				"ui_win_receiveditemview", 
				"ui_item_receiveditem"
			);
		}
		return viewObj;
	}
}
