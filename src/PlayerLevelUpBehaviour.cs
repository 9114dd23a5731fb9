/*
 * Subscribes OnLevelUp for as long as the component lives and, each time the message arrives,
 * opens the level-up window on the UI manager's object; the message payload is not read.
 */
using UnityEngine;

/// <summary>
/// 指挥官升级通知（消息 122，MsgDef.T）：在当前窗口上打开升级窗口
/// </summary>
public class PlayerLevelUpBehaviour : MonoBehaviour
{
	private const int LevelUpMsg = 122;

	void Start()
	{
		MsgCenterT<int>.instance.Subscribe(LevelUpMsg, OnLevelUp);
	}

	void OnDestroy()
	{
		// The null check lets teardown go on when the message centre instance is already gone.
		if (MsgCenterT<int>.instance != null)
			MsgCenterT<int>.instance.Unsubscribe(LevelUpMsg, OnLevelUp);
	}

	private void OnLevelUp(object info)
	{
		UIController controller = SingletonBehaviour<UIController>.instance;
		controller.ShowWindow(controller.uiManager.gameObject, "ui_win_playerlevelup", null, true);
	}
}
