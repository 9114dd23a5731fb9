/*
 * A tab and its UIPageTable call each other. OnClick asks the table to check this tab's 1-based
 * page. OnChecked(true) then calls table.Show, which unchecks every other tab with
 * OnChecked(false), so Show is not entered again.
 */
using UnityEngine;

/// <summary>
/// 标签页里的一个标签：点击选中自己这一页；选中时显示 checkedObj 并让标签页显示这一页，否则显示 uncheckedObj
/// </summary>
public class UIPageItem : MonoBehaviour
{
	public GameObject checkedObj;

	public GameObject uncheckedObj;

	public bool isChecked;

	[HideInInspector]
	public UIPageTable table;

	public void OnChecked(bool check)
	{
		isChecked = check;
		if (checkedObj != null)
			checkedObj.SetActive(check);
		if (uncheckedObj != null)
			uncheckedObj.SetActive(!check);
		// 选中（点击或代码里 OnChecked(true)）即显示这一页
		if (check && table != null)
			table.Show(this);
	}

	void OnClick()
	{
		if (table != null)
			table.Check(table.items.IndexOf(this) + 1);
	}
}
