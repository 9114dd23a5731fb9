using UnityEngine;

/// <summary>
/// 界面 3D 模型的根节点
/// </summary>
public class UI3DManager : SingletonBehaviour<UI3DManager>
{
}
