/*
 * Bridges to an Android Java helper class whose handle Awake creates, passing this GameObject's
 * name and the callback method names below. onInitFinished stores channel, sub_channel, plat and
 * uuid from JSON, and onLoginSuccess bundles them with the login token. Pay callbacks run settable
 * actions, logout resets the UI, and Escape asks the Java side to quit.
 */
using UnityEngine;
using System;
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;

public class U9SDKHelper : SingletonBehaviour<U9SDKHelper>
{
  public string channel;
  public string sub_channel;
  public string plat;
  public string uuid;
  /// <summary>
  /// Replaced on each login call; only the latest pair receives results.
  /// </summary>
  private Action<string[]> onLoginSuccessAction;
  private Action<string> onLoginFailAction;
  public Action onPaySuccessAction { get; set; }
  public Action onPayFailAction { get; set; }
  public Action onPayBackAction { get; set; }
  private AndroidJavaClass u9Helper;
  public string url = string.Empty;

  protected override void Awake()
  {
    base.Awake();
    // Every public method calls through this handle, so Awake must run first.
    u9Helper = new AndroidJavaClass("com.DrasaVan.u9.U9SDKHelper");
    // After the object name come method names of this class used as callbacks; renaming one means
    // changing its string here.
    u9Helper.CallStatic("init", new object[] { gameObject.name, "onInitFinished", "onUserCenterLogout", "onLoginSuccess", "onLoginFail", "onPaySuccees", "onPayFail", "OnPayBack", "DoGameQuit" });
  }

  void OnPayBack()
  {
    if (onPayBackAction != null)
    {
      onPayBackAction();
    }
  }

  void onPaySuccees()
  {
    if (onPaySuccessAction != null)
    {
      onPaySuccessAction();
    }
  }

  void onPayFail()
  {
    if (onPayFailAction != null)
    {
      onPayFailAction();
    }
  }

  private void onInitFinished(string json)
  {
    // Each of the four keys must exist and hold a string, or the lookup or cast throws.
    var info = (Dictionary<string, object>)JsonReader.Deserialize(json);
    channel = (string)info["channel"];
    sub_channel = (string)info["sub_channel"];
    plat = (string)info["plat"];
    uuid = (string)info["uuid"];
  }

  void DoGameQuit(string type)
  {
    // Type "1" quits at once; any other value shows a localized dialog whose confirm action quits.
    if (type == "1")
    {
      u9Helper.CallStatic("doGameQuit");
    }
    else
    {
      Localization loc = Localization.instance;
      SysDelegate.showAlertView(
        loc.Get("quit"),
        loc.Get("quitInfo"),
        loc.Get("cancel"),
        null,
        loc.Get("sure"),
        () =>
        {
          u9Helper.CallStatic("doGameQuit");
        },
        false);
    }
  }

  void Update()
  {
    if (Input.GetKeyUp(KeyCode.Escape))
    {
      GameQuit();
    }
  }

  public void GameQuit()
  {
    u9Helper.CallStatic("gameQuit");
  }

  void onUserCenterLogout(string msg)
  {
    SysDelegate.showMainScene(false);
    SingletonBehaviour<UIController>.instance.ResetMain("ui_win_start", true);
  }

  void onLoginSuccess(string json)
  {
    var info = (Dictionary<string, object>)JsonReader.Deserialize(json);
    // Order is token, uuid, channel, sub_channel, plat; the last four are null if onInitFinished
    // has not run.
    var loginInfo = new string[] { (string)info["token"], uuid, channel, sub_channel, plat };

    if (onLoginSuccessAction != null)
    {
      onLoginSuccessAction(loginInfo);
    }
  }

  void onLoginFail(string msg)
  {
    if (onLoginFailAction != null)
    {
      onLoginFailAction(msg);
    }
  }

  public void login(Action<string[]> onSuccess, Action<string> onFail)
  {
    onLoginSuccessAction = onSuccess;
    onLoginFailAction = onFail;

    u9Helper.CallStatic("login");
  }

  public void createRole(string server, string roleId, string roleName)
  {
    u9Helper.CallStatic("createRole", server, roleId, roleName);
  }

  public void userCenter()
  {
    u9Helper.CallStatic("userCenter");
  }

  public void pay(float amount, string productId, string productName, string desp, string serverId, string extra, float realQuantity)
  {
    // Amount gets two decimals in invariant culture, so 6 becomes "6.00"; url is sent even when
    // empty.
    u9Helper.CallStatic("pay", amount.ToString("f2", System.Globalization.CultureInfo.InvariantCulture), productId, productName, desp, serverId, extra, "rmb", realQuantity.ToString(System.Globalization.CultureInfo.InvariantCulture), "10", url);
  }

  public void levelUp(string serverId, string serverName, string roleId, string roleName, int level)
  {
    u9Helper.CallStatic("levelUp", serverId, serverName, roleId, roleName, level.ToString(), string.Empty);
  }

  public void enterGame(string serverId, string serverName, string roleId, string roleName, int roleLevel)
  {
    // roleLevel goes as an int here, while levelUp sends the level as a string.
    u9Helper.CallStatic("enterGame", serverId, serverName, roleId, roleName, roleLevel);
  }

  public void gameUpdate()
  {
    u9Helper.CallStatic("gameUpdate");
  }
}
