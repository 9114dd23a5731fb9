/*
 * Starts an Android Java push helper in Start, naming this object and two callback methods, and
 * forwards account and tag registration; both callbacks ignore their messages.
 */
using UnityEngine;

public class XqPushWrapper : SingletonBehaviour<XqPushWrapper> {
  AndroidJavaClass pushHelper;

  protected override void Awake()
  {
    base.Awake();
  }

  void Start() {
    // registerAccount and registerTag need this handle, so Start must run first.
    pushHelper = new AndroidJavaClass("com.DrasaVan.xqPush.XqPushHelper");
    pushHelper.CallStatic("initXqPush", new object[] { gameObject.name, "OnNotification", "OnRecvMsg" });
	}
	
	public void registerAccount(string user)
	{
		pushHelper.CallStatic("registerAccount", new object[] { user });
	}
	
	public void registerTag(string tag)
	{
		pushHelper.CallStatic("registerTag", new object[] { tag });
	}

  void OnNotification(string msg)
  {
  }

  void OnRecvMsg(string msg)
  {
  }
}
