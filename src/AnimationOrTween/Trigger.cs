using UnityEngine;

namespace AnimationOrTween
{
public enum Trigger
{
	/// <summary>
	/// 单击鼠标左键
	/// </summary>
	OnClick,
	/// <summary>
	/// 鼠标悬停
	/// </summary>
	OnHover,
	/// <summary>
	/// 鼠标按下
	/// </summary>
	OnPress,
	/// <summary>
	/// 悬停为真
	/// </summary>
	OnHoverTrue,
	/// <summary>
	/// 悬停为假
	/// </summary>
	OnHoverFalse,
	/// <summary>
	/// 按下为真
	/// </summary>
	OnPressTrue, 
	/// <summary>
	/// 按下为假
	/// </summary>
	OnPressFalse,
	/// <summary>
	/// These members have no summary; their meanings come from the names.
	/// </summary>
	OnActivate, 
	OnActivateTrue,
	OnActivateFalse,
	OnDoubleClick,
	OnSelect,
	OnSelectTrue,
	OnSelectFalse,
}

}
