/*
 * Stacks windows by panel depth. CalcDepthOffset returns the highest depth under a window,
 * inactive panels included, plus one, and ResetPanelDepth adds an offset to every panel. With
 * depths 0 and 3 the offset is 4, so a new window's panels 0 and 1 become 4 and 5. The other
 * methods are empty.
 */
using UnityEngine;

/// <summary>
/// UIDelegate 的实现，也可作扩展方法用。窗口叠放靠 panel 深度：新窗口的深度加上当前窗口的最高深度。
/// 其余函数在 NGUI 里是刷新网格、锚点，这里没有渲染，无事可做。
/// </summary>
public static class MarkChangedHelper
{
	/// <summary>
	/// 窗口内最高的 panel 深度 + 1
	/// </summary>
	public static int CalcDepthOffset(GameObject go)
	{
		// max starts at 0, so a window with no panels, or with only negative depths, yields 1.
		int max = 0;
		foreach (UIPanel panel in go.GetComponentsInChildren<UIPanel>(true))
		{
			if (panel.depth > max)
				max = panel.depth;
		}
		return max + 1;
	}

	/// <summary>
	/// 每个 panel 的深度加上 offset
	/// </summary>
	public static void ResetPanelDepth(GameObject go, int offset)
	{
		foreach (UIPanel panel in go.GetComponentsInChildren<UIPanel>(true))
			panel.depth += offset;
	}

	public static void CreatePanel(GameObject go)
	{
	}

	public static void Invalidate(GameObject go)
	{
	}

	public static void Update(GameObject go)
	{
	}

	public static void LateUpdate(GameObject go)
	{
	}

	public static void MarkChanged(this GameObject go)
	{
	}

	public static void MarkPanelChanged(this GameObject go)
	{
	}

	public static void RebuildMesh()
	{
	}

	public static void ResetAnchor(this GameObject go)
	{
	}

	public static void Reshow(this GameObject go)
	{
	}
}
