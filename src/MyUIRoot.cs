using UnityEngine;

/// <summary>
/// UI 根节点：按 ScaleManager.Scale 缩放，设计尺寸的界面铺满屏幕
/// </summary>
public class MyUIRoot : MonoBehaviour
{
	void Awake()
	{
		ScaleManager sm = SingletonBehaviour<ScaleManager>.instance;
		if (sm != null)
			transform.localScale = new Vector3(sm.Scale, sm.Scale, sm.Scale);
	}
}
