/*
 * Sets the orthographic size to half the screen height, so a 720-pixel screen gets 360.
 */
using UnityEngine;

/// <summary>
/// 正交相机一个单位一个像素
/// </summary>
public class InitCamera : MonoBehaviour
{
	void Awake()
	{
		Camera cam = GetComponent<Camera>();
		if (cam != null)
			cam.orthographicSize = Screen.height / 2f;
	}
}
