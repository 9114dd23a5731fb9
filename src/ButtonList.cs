/*
 * Shows or hides each candidate button from a predicate on its object name, and records each
 * result in candiStatus by index. It then repositions the grid and calls onFinished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一排候选按钮（按对象名区分）：条件成立的显示，不成立的隐藏。
/// 本次登录里第一次出现的按钮播放它的 UI3DFX（解锁效果），除非 quiet；Clear 在登录时清空这份记录。
/// </summary>
public class ButtonList : MonoBehaviour
{
	public Transform[] candiButtons = new Transform[0];

	public bool[] candiStatus = new bool[0];

	// 本次登录里已经出现过的按钮
	private static HashSet<string> unlocked = new HashSet<string>();

	public static void Clear()
	{
		unlocked.Clear();
	}

	public void ForeachEnable(Func<string, bool> isEnabled, Action onFinished, bool quiet = false)
	{
		candiStatus = new bool[candiButtons.Length];
		for (int i = 0; i < candiButtons.Length; i++)
		{
			Transform btn = candiButtons[i];
			bool enable = isEnabled(btn.name);
			candiStatus[i] = enable;
			NGUITools.SetActive(btn.gameObject, enable);
			// Add runs before the quiet check, so a button first shown quietly is recorded anyway
			// and will not play its effect later, until Clear runs.
			if (enable && unlocked.Add(btn.name) && !quiet)
			{
				UI3DFX fx = btn.GetComponent<UI3DFX>();
				if (fx != null)
					fx.Play();
			}
		}
		// 隐藏的按钮不占位置
		UIGrid grid = GetComponent<UIGrid>();
		if (grid != null)
			grid.Reposition();
		if (onFinished != null)
			onFinished();
	}
}
