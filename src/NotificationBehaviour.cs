/*
 * Schedules and clears local notifications on Android through static calls into a Java helper
 * class. Awake registers a repeating alarm with localized title and message text. Start and resume
 * cancel notifications, while pause or quit call the helper's HandleNotification. The object
 * persists across scenes, and the remaining methods open a localized support link or pack a
 * version string into an integer.
 */
using UnityEngine;
using System.Text;
using System;

public class NotificationBehaviour : SingletonBehaviour<NotificationBehaviour> 
{
	private const int Notify_LogIn_Interval = 24;
	private const int BUF_SIZE = 32;

	private StringBuilder strBuf = new StringBuilder(BUF_SIZE);

	private Action<string> onAlertResult;
	private Action<string> onTriAlertResult;
	private Action afterShow;

	#region Awake & Update
	/// <summary>
	/// Set only on Android in Awake; every use is under the same platform check.
	/// </summary>
	AndroidJavaClass notification;

	protected override void Awake()
	{ 		
		base.Awake();
		if (Application.platform == RuntimePlatform.Android) {
			notification = new AndroidJavaClass("com.DrasaVan.Notification.NotificationHelper");
			string titel = Localization.instance.Get("appName");
			string messageID = Localization.instance.Get("PlayNotification");
			long intervalHour = Notify_LogIn_Interval;
			bool isRepeat = true;
			notification.CallStatic("InitIntervalAlarm", titel, messageID, intervalHour, isRepeat);
		}
		// Keeps this object alive across scene loads so pause and quit callbacks keep reaching the
		// helper.
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		if (Application.platform == RuntimePlatform.Android) {
			// Start runs after Awake, so the alarm is registered before this cancel.
			notification.CallStatic("CancelNotification");
		}
	}

	private void OnApplicationPause(bool paused) {

		if (Application.platform == RuntimePlatform.Android) {
			if(paused) {
				notification.CallStatic("HandleNotification");
			} else {			
				notification.CallStatic("CancelNotification");
			}
		}
	}
	
	private void OnApplicationQuit()
	{
		if (Application.platform == RuntimePlatform.Android) {
			notification.CallStatic("HandleNotification");
		}
	}
	#endregion
	
	private void AfterRateApp(string msg)
	{
	}

	private void AfterNewVersion(string action) 
	{
	}

	public void RateApp()
	{		
	}	                                     
	
	private void OnDestroy() {
	}
	
	#region Alert
	private void AfterAlert(string msg)
	{
	}

	private void AfterTriAlert(string msg) 
	{
	}

	private void AfterShowMessage(string msg)
	{
	}

	public void ShowAlert(string title, string content, string yesLabel, string noLabel, Action<string> onResult)
	{
	}

	public void ShowTriAlert(string title, string content, string choose1, string choose2, string choose3, Action<string> onResult) 
	{
	}
	
	public void ShowMessage(string title, string content, string yesLabel, Action afterShowMessage)
	{
	}
	#endregion

	public void CheckUpdate()
	{		
	}
	
	public void FeedbackEmail()
	{
		Application.OpenURL(Localization.instance.Get("SupportEmail"));
	}

	/// <summary>
	/// Weights major by 10000 and minor by 100, so "1.2.3" gives 10203; a string with fewer than
	/// two dots makes Substring or int.Parse throw.
	/// </summary>
	private int DecodeVersion(string version)
	{
		version = version.Trim();
		int dot_1st = version.IndexOf(".");		
		int dot_2nd = version.LastIndexOf(".");
		
		string major = version.Substring(0, dot_1st);
		string minor = version.Substring(dot_1st + 1, dot_2nd - dot_1st - 1);
		string build = version.Substring(dot_2nd + 1, version.Length - dot_2nd - 1);
		
		int v = int.Parse(major) * 100 * 100 + int.Parse(minor) * 100 + int.Parse(build);
		
		return v;
	}

	#region Bundle Version
	public string BundleVersion
	{
		get 
		{			
			// Clears the shared builder; nothing is appended before ToString.
			strBuf.Length = 0;
			strBuf.EnsureCapacity(BUF_SIZE);				
			return strBuf.ToString();			
		}
	}
	#endregion
}
