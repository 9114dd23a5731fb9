/*
 * Passes OnClick on to the onClick delegate with this object; while it is unset, nothing happens.
 */
using System;
using UnityEngine;

/// <summary>
/// 点击时调用代码里绑定的 onClick(gameObject)，不经过窗口过滤
/// </summary>
public class OnClickWrapper : MonoBehaviour
{
	public Action<GameObject> onClick;

	public void OnClick()
	{
		if (onClick != null)
			onClick(gameObject);
	}
}
