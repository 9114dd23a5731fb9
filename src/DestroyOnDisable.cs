/*
 * On disable, runs the stored callback and then frees its GameObject; Decorate reuses an existing
 * component and replaces its callback.
 */
using UnityEngine;
using System;

public class DestroyOnDisable : MonoBehaviour 
{
	Action onFinish;

	void OnDisable()
	{
		if (onFinish != null)
		{
			onFinish();
		}
		LocalUtils.Utils.Free(gameObject);
	}

	public static DestroyOnDisable Decorate(GameObject gb, Action onFinish)
	{
		var dod = LocalUtils.Utils.GetOrAddComponent<DestroyOnDisable>(gb);
		dod.onFinish = onFinish;
		return dod;
	}
}
