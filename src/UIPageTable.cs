using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 标签页：items 按顺序为第 1、2、3… 页的标签。选中一页时标签显示选中状态，并调用 doOnShow(页号, 标签)。
/// </summary>
public class UIPageTable : MonoBehaviour
{
	public List<UIPageItem> items = new List<UIPageItem>();

	public Action<int, GameObject> doOnShow;

	void Awake()
	{
		foreach (UIPageItem item in items)
			item.table = this;
	}

	/// <summary>
	/// 页号从 1 开始
	/// </summary>
	public void Check(int index)
	{
		items[index - 1].OnChecked(true);
	}

	/// <summary>
	/// 标签 item 被选中：其余标签取消选中，调用 doOnShow(页号, 标签)
	/// </summary>
	public void Show(UIPageItem item)
	{
		for (int i = 0; i < items.Count; i++)
			if (items[i] != item)
				items[i].OnChecked(false);
		if (doOnShow != null)
			doOnShow(items.IndexOf(item) + 1, item.gameObject);
	}
}
