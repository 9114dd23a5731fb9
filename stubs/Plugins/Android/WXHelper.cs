// Plain stand-in for the WeChat Java plugin (com.DrasaVan.WeChat.WXHelper), reached through AndroidJavaClass (the game
// calls it on Android only). WeChat is not installed here: the app id and the messages handed over are kept, and no
// answer comes back.
using System.Collections.Generic;

namespace com.DrasaVan.WeChat
{
    public static class WXHelper
    {
        public static string appid;
        public static readonly List<string> sent = new List<string>();

        public static int Register(string id) { appid = id; return 1; }
        public static int IsWXInstalled() { return 0; }
        public static int GetWXAPIVer() { return 0; }

        public static void SendAppMsgToWX(int msg, int p2p, string title, string description, string url, string thumbImgDir, string extInfo, byte[] data, int dataLength)
        {
            sent.Add(string.Join(" ", "app", msg, title, url, extInfo, dataLength));
        }

        public static void SendWebMsgToWX(int msg, int p2p, string title, string description, string thumbImgDir, string url)
        {
            sent.Add(string.Join(" ", "web", msg, title, url));
        }

        public static void SendVideoMsgToWX(int msg, int p2p, string title, string description, string thumbImgDir, string videoUrl)
        {
            sent.Add(string.Join(" ", "video", msg, title, videoUrl));
        }
    }
}
