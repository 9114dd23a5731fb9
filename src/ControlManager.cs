using UnityEngine;

/// <summary>
/// Reports network and resource problems that the game gets past on its own.
/// </summary>
public class ControlManager
{
	public static readonly ControlManager Instance = new ControlManager();

	/// <summary>
	/// A bundle is not in the download folder, so the resource shipped with the app is used.
	/// </summary>
	public void netWrongFunc(string msg)
	{
		Debug.LogWarning(msg);
	}
}
