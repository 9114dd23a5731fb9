/*
 * Wraps an Android Java reachability helper as a singleton that survives scene loads. Start
 * initializes it with a host and broadcasts, and each property treats a positive result as true.
 */
using UnityEngine;

public class ReachWrapper : SingletonBehaviour<ReachWrapper> {
	AndroidJavaClass reachHelper;

	protected override void Awake ()
	{
		base.Awake ();
		
		DontDestroyOnLoad(gameObject);

	}

	void Start() {	
		reachHelper = new AndroidJavaClass("com.DrasaVan.Reachability.ReachHelper");	
		reachHelper.CallStatic("Init", "www.baidu.com");   
		reachHelper.CallStatic("Broadcast"); 
	}
	
	void OnDestroy() {
		
	}

	/// <summary>
	/// Reading these before Start runs finds reachHelper null.
	/// </summary>
	public bool IsInternetReachable { get { return reachHelper.CallStatic<int>("IsInternetReachable") > 0; } }
	public bool IsWiFi { get { return reachHelper.CallStatic<int>("IsWiFi") > 0; } } 
	public bool IsMobile { get { return reachHelper.CallStatic<int>("IsMobile") > 0; } } 
}
