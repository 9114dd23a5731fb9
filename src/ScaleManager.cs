using UnityEngine;

/// <summary>
/// 设计分辨率与屏幕的比例：Scale 为每个 UI 单位的像素数
/// </summary>
public class ScaleManager : SingletonBehaviour<ScaleManager>
{
	public int DesignWidth = 960;
	public int DesignHeight = 640;

	public float Scale = 1f;

	/// <summary>
	/// 取宽高两个比例中较小的，设计尺寸的界面整个放得下
	/// </summary>
	public void Init()
	{
		Scale = Mathf.Min((float)Screen.width / DesignWidth, (float)Screen.height / DesignHeight);
	}
}
