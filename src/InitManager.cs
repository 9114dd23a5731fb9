using UnityEngine;

/// <summary>
/// The first scene's object. It adds what nothing else creates and runs InitScene's two passes:
/// Init at once, afterUpdate once the content update check is through.
/// </summary>
public class InitManager : SingletonBehaviour<InitManager>
{
	// The first window, as set in the scene.
	public string mainWindow = "ui_win_start";

	InitScene initScene;
	bool afterUpdateDone;

	protected override void Awake()
	{
		base.Awake();
		// CodeHelper creates the ResourceManager that InitScene reads.
		gameObject.AddComponent<CodeHelper>();
		gameObject.AddComponent<Localization>();
		gameObject.AddComponent<AtlasManager>();
		gameObject.AddComponent<ReachWrapper>();
		// Android only: the daily reminder and the WeChat share.
		gameObject.AddComponent<NotificationBehaviour>();
		gameObject.AddComponent<WXBehaviour>();

		initScene = new InitScene();
		initScene.Init(gameObject);
	}

	/// <summary>
	/// Called again each time the start window comes back; without a new update only the first call
	/// builds the second pass. An update rescans the download folder and lets the tables load anew.
	/// </summary>
	public void afterUpdate(bool updated, bool updateCode)
	{
		if (afterUpdateDone && !updated && !updateCode)
			return;

		if (updated)
		{
			SingletonBehaviour<ResourceManager>.instance.Refresh();
			ResTableContainer.Reset();
		}
		if (updateCode)
		{
			SingletonBehaviour<CodeHelper>.instance.Refresh();
		}

		afterUpdateDone = true;
		initScene.afterUpdate(gameObject, updated, updateCode);
	}
}
