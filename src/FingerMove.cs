/*
 * Adds up horizontal drag deltas during a press and, on release, calls the left or right callback
 * when the total reaches minDistance. The total resets on every press change.
 */
using System;
using UnityEngine;

/// <summary>
/// 滑动检测：按下后横向拖过 minDistance 再松开，向左调 onSlideLeft，向右调 onSlideRight
/// </summary>
public class FingerMove : MonoBehaviour
{
	public Action onSlideLeft;
	public Action onSlideRight;

	public float minDistance = 50f;

	private float dragX;

	void OnPress(bool isPressed)
	{
		if (!isPressed)
		{
			if (dragX <= -minDistance)
			{
				if (onSlideLeft != null)
					onSlideLeft();
			}
			else if (dragX >= minDistance)
			{
				if (onSlideRight != null)
					onSlideRight();
			}
		}
		dragX = 0;
	}

	void OnDrag(Vector2 delta)
	{
		dragX += delta.x;
	}
}
