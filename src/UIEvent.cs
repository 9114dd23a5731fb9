/*
 * Each NGUI callback on this object is passed to its SysDelegate hook, when that hook is set,
 * along with the sender and a resolved event name. Select, input and key also pass the flag, the
 * text or the key. An unset hook drops the event silently.
 */
using UnityEngine;

/// <summary>
/// NGUI 消息的接收者：按名字把事件交给 SysDelegate（再到 UIController、当前窗口的 UIManager）。
/// 事件名留空时为 "On" + 对象名 + 事件，例如按钮 "Close" 的点击为 "OnCloseClick"。
/// </summary>
public class UIEvent : MonoBehaviour
{
	public string clickEvent;
	public string doubleClickEvent;
	public string pressEvent;
	public string releaseEvent;
	public string hoverEvent;
	public string leaveEvent;
	public string selectEvent;
	public string submitEvent;
	public string inputEvent;
	public string keyEvent;

	/// <summary>
	/// 点击音效，留空不播
	/// </summary>
	public string clickSound;

	/// <summary>
	/// A non-empty configured name is returned unchanged. Only null or empty falls back to the
	/// composed name, which uses the object's name at the moment of the call.
	/// </summary>
	string EventName(string eventName, string kind)
	{
		return string.IsNullOrEmpty(eventName) ? "On" + gameObject.name + kind : eventName;
	}

	/// <summary>
	/// The click sound plays before the click is dispatched, and it still plays when no OnClick
	/// hook is set.
	/// </summary>
	public void OnClick()
	{
		if (!string.IsNullOrEmpty(clickSound) && SysDelegate.playUISound != null)
			SysDelegate.playUISound(clickSound);
		if (SysDelegate.OnClick != null)
			SysDelegate.OnClick(gameObject, EventName(clickEvent, "Click"));
	}

	void OnDoubleClick()
	{
		if (SysDelegate.OnDoubleClick != null)
			SysDelegate.OnDoubleClick(gameObject, EventName(doubleClickEvent, "DoubleClick"));
	}

	/// <summary>
	/// One NGUI callback feeds two hooks: false fires OnRelease with releaseEvent. OnHover splits
	/// into hover and leave the same way.
	/// </summary>
	void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			if (SysDelegate.OnPress != null)
				SysDelegate.OnPress(gameObject, EventName(pressEvent, "Press"));
		}
		else if (SysDelegate.OnRelease != null)
			SysDelegate.OnRelease(gameObject, EventName(releaseEvent, "Release"));
	}

	void OnHover(bool isOver)
	{
		if (isOver)
		{
			if (SysDelegate.OnHover != null)
				SysDelegate.OnHover(gameObject, EventName(hoverEvent, "Hover"));
		}
		else if (SysDelegate.OnLeave != null)
			SysDelegate.OnLeave(gameObject, EventName(leaveEvent, "Leave"));
	}

	void OnSelect(bool selected)
	{
		if (SysDelegate.OnSelect != null)
			SysDelegate.OnSelect(gameObject, EventName(selectEvent, "Select"), selected);
	}

	void OnSubmit()
	{
		if (SysDelegate.OnSubmit != null)
			SysDelegate.OnSubmit(gameObject, EventName(submitEvent, "Submit"));
	}

	void OnInput(string text)
	{
		if (SysDelegate.OnInput != null)
			SysDelegate.OnInput(gameObject, EventName(inputEvent, "Input"), text);
	}

	void OnKey(KeyCode key)
	{
		if (SysDelegate.OnKey != null)
			SysDelegate.OnKey(gameObject, EventName(keyEvent, "Key"), key);
	}
}
