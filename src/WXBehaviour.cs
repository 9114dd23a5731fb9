#define ANDROID_DEVICE
using System;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

using Pathfinding.Serialization.JsonFx;

public class WXBehaviour : SingletonBehaviour<WXBehaviour>
{
  private const int min_friends_api_ver = 0x21020001;
  private string thumbImgDir;

  private Dictionary<WXMessage, OnResponseToSentToWXEvent> response;

  private Dictionary<WXMessage, OnGetAppMsgFromWXEvent> wxRequest;

  private bool hasWX;
  private int wxApiVer;
  AndroidJavaClass wxHelper;
  public string ThumbImgDir
  {
    get
    {
      return thumbImgDir;
    }
  }

  protected override void Awake()
  {
    base.Awake();
    response = new Dictionary<WXMessage, OnResponseToSentToWXEvent>();
    wxRequest = new Dictionary<WXMessage, OnGetAppMsgFromWXEvent>();
    thumbImgDir = "asset.bundle/thumb/thumb.jpg";
    hasWX = false;
    wxApiVer = 0;
    DontDestroyOnLoad(gameObject);
  }

  void Start()
  {
#if ANDROID_DEVICE
    if (Application.platform == RuntimePlatform.Android)
    {
      wxHelper = new AndroidJavaClass("com.DrasaVan.WeChat.WXHelper");
      bool result = Register(AppURL.appid);
      hasWX = wxHelper.CallStatic<int>("IsWXInstalled") > 0;
      if (hasWX)
      {
        wxApiVer = wxHelper.CallStatic<int>("GetWXAPIVer");
      }
    }
#endif
  }

  private int ParseVersion(string msg)
  {
    return 110;
  }

  private void OnAppMsgFromWX(string msg)
  {
    Dictionary<string, object> dict = JsonReader.Deserialize<Dictionary<string, object>>(msg);

    string tit = dict["title"] as string;
    string desp = dict["description"] as string;
    string ext = dict["extInfo"] as string;
    string data = dict["data"] as string;
    WXMessage msgId = (WXMessage)int.Parse(dict["msgId"] as string);

    byte[] bData = Encoding.UTF8.GetBytes(data);

    OnGetAppMsgFromWXEvent getMsg;
    if (wxRequest.TryGetValue(msgId, out getMsg))
    {
      if (getMsg != null)
      {
        getMsg(tit, desp, ext, bData);
      }
    }
  }

  public void SendAppMessage(WXMessage msg, bool p2p, string title, string description, string thumbImgDir, string extInfo, byte[] data, OnResponseToSentToWXEvent onResponse)
  {
    if (Application.platform == RuntimePlatform.Android)
    {
      bool hasWX = CheckCapableWX(ref p2p, onResponse);

      if (hasWX == true)
      {
        response[msg] = onResponse;

        wxHelper.CallStatic("SendAppMsgToWX", (int)msg, p2p?1:0, title, description, AppURL.URL, thumbImgDir, extInfo, data, data == null ? 0 : data.Length);
      }
    }
  }

  public void SendWebMessage(WXMessage msg, bool p2p, string title, string description, string thumbImgDir, string URL, OnResponseToSentToWXEvent onResponse)
  {
    if (Application.platform == RuntimePlatform.Android)
    {
      bool hasWX = CheckCapableWX(ref p2p, onResponse);

      if (hasWX == true)
      {
        response[msg] = onResponse;
        wxHelper.CallStatic("SendWebMsgToWX", (int)msg, p2p ? 1 : 0, title, description, thumbImgDir, URL);
      }
    }
  }

  public void SendVideoMessage(WXMessage msg, bool p2p, string title, string description, string thumbImgDir, string videoURL, OnResponseToSentToWXEvent onResponse)
  {
    if (Application.platform == RuntimePlatform.Android)
    {
      bool hasWX = CheckCapableWX(ref p2p, onResponse);

      if (hasWX == true)
      {
        response[msg] = onResponse;

        wxHelper.CallStatic("SendVideoMsgToWX", (int)msg, p2p ? 1 : 0, title, description, thumbImgDir, videoURL);
      }
    }
  }

  private bool CheckCapableWX(ref bool p2p, OnResponseToSentToWXEvent onResponse)
  {
    p2p = true;
    return true;
  }

  private WXErrCode GetErrCode(string code)
  {
    int err_code = -1;
    int.TryParse(code, out err_code);
    return (WXErrCode)err_code;
  }

  void OnResponseToSendToWX(string msg)
  {
    int idx = msg.IndexOf(',');
    WXMessage wxMsg = (WXMessage)int.Parse(msg.Substring(0, idx));
    WXErrCode err = GetErrCode(msg.Substring(idx+1, msg.Length-idx-1));

    OnResponseToSentToWXEvent d;
    if (response.TryGetValue(wxMsg, out d))
    {
      if (d != null)
      {
        d(err);
        response.Remove(wxMsg);
      }
    }
  }

  void OnResponseToAuthWX(string code)
  {
    WXErrCode err = GetErrCode(code);
    if (err != WXErrCode.WXSuccess)
    {
      return;
    }

    Debug.Log("Connect to wx success!");
  }

  public void RegisterOnGetWXRequest(WXMessage msg, OnGetAppMsgFromWXEvent handler)
  {
    if (wxRequest.ContainsKey(msg))
    {
      wxRequest[msg] += handler;
    }
    else
    {
      wxRequest.Add(msg, handler);
    }
  }

  public void UnregisterOnGetWXRequest(WXMessage msg, OnGetAppMsgFromWXEvent handler)
  {
    if (wxRequest.ContainsKey(msg))
    {
      wxRequest[msg] -= handler;
    }
  }

  public bool Register(string appid)
  {
    if (Application.platform == RuntimePlatform.Android)
    {
      return wxHelper.CallStatic<int>("Register", appid) > 0;
    }
    return false;
  }
}
