/*
 * Plays the effect named by fxName through SysDelegate.playLocalFx and tracks each run with a
 * token object. IsPlaying is true while a token is held.
 */
using System;
using UnityEngine;

/// <summary>
/// 界面特效：在自己下面播放 fxName（经 SysDelegate.playLocalFx）。
/// 没有特效可播时立即结束，回调照样执行；Stop 之后不再回调。
/// </summary>
public class UI3DFX : MonoBehaviour
{
	public string fxName;

	// 当前这次播放的标记，停止后为 null
	private object current;

	public bool IsPlaying
	{
		get { return current != null; }
	}

	public void Play()
	{
		Play(null);
	}

	public void Play(Action onFinished)
	{
		Stop();
		if (string.IsNullOrEmpty(fxName) || SysDelegate.playLocalFx == null)
		{
			if (onFinished != null)
				onFinished();
			return;
		}
		// A new token on each Play lets the cancel predicate and the completion callback see that
		// a later Play or Stop has replaced this run.
		object token = new object();
		current = token;
		SysDelegate.playLocalFx(fxName, transform, null, () => current != token, () =>
		{
			if (current != token)
				return;
			current = null;
			if (onFinished != null)
				onFinished();
		});
	}

	public void Stop()
	{
		current = null;
	}
}
