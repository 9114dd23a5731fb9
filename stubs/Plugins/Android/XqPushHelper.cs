// Plain stand-in for the XqPush Java plugin (com.DrasaVan.xqPush.XqPushHelper), reached through AndroidJavaClass.
// There is no push service here, so no notification or message ever arrives; the account and tags are kept.
using System.Collections.Generic;

namespace com.DrasaVan.xqPush
{
    public static class XqPushHelper
    {
        public static string goName, onNotification, onRecvMsg, account;
        public static readonly List<string> tags = new List<string>();

        public static void initXqPush(string go, string notification, string recvMsg)
        {
            goName = go; onNotification = notification; onRecvMsg = recvMsg;
        }

        public static void registerAccount(string user) { account = user; }
        public static void registerTag(string tag) { tags.Add(tag); }
    }
}
