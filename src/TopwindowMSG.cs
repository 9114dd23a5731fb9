/// <summary>
/// 顶部栏相关的消息 id：指挥官升级时播放升级效果，同 MsgDef.T (122) 的升级通知
/// </summary>
public enum TopwindowMSG : int
{
	PlayLevelEffect = 122,
}
