// Plain stand-in for the U9 SDK's Java plugin (com.DrasaVan.u9.U9SDKHelper), reached through AndroidJavaClass.
// init answers with this device's channel data; login answers at once with a token for the uuid init reported (kept in
// Application.persistentDataPath/u9_uuid.txt), made by U9Token, which the game server checks. There is no payment here: pay always
// reports a failure and never a payment. The role reports (createRole, levelUp, enterGame) are only kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using com.unity3d.player;
using UnityEngine;

namespace com.DrasaVan.u9
{
    public static class U9SDKHelper
    {
        public static string channel = "u9";
        public static string subChannel = "0";
        public static string plat = "android";

        /// <summary>Every call besides init and login, as "name arg1 arg2 …".</summary>
        public static readonly List<string> calls = new List<string>();

        static string goName, onInitFinished, onUserCenterLogout, onLoginSuccess, onLoginFail, onPaySuccess, onPayFail, onPayBack, onGameQuit;

        /// <summary>This device's id, made once and kept.</summary>
        public static string Uuid
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "u9_uuid.txt");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }

        public static void init(string go, string initFinished, string userCenterLogout, string loginSuccess, string loginFail,
            string paySuccess, string payFail, string payBack, string gameQuit)
        {
            goName = go; onInitFinished = initFinished; onUserCenterLogout = userCenterLogout;
            onLoginSuccess = loginSuccess; onLoginFail = loginFail;
            onPaySuccess = paySuccess; onPayFail = payFail; onPayBack = payBack; onGameQuit = gameQuit;
            var info = new Dictionary<string, string> { { "channel", channel }, { "sub_channel", subChannel }, { "plat", plat }, { "uuid", Uuid } };
            UnityPlayer.UnitySendMessage(goName, onInitFinished, JsonSerializer.Serialize(info));
        }

        public static void login()
        {
            var info = new Dictionary<string, string> { { "token", U9Token.Issue(Uuid) } };
            UnityPlayer.UnitySendMessage(goName, onLoginSuccess, JsonSerializer.Serialize(info));
        }

        public static void pay(string amount, string productId, string productName, string desp, string serverId, string extra,
            string currency, string realQuantity, string rate, string url)
        {
            calls.Add(string.Join(" ", "pay", amount, productId, serverId, extra, url));
            UnityPlayer.UnitySendMessage(goName, onPayFail, "");
        }

        /// <summary>The SDK has no quit dialog of its own, so the game is asked to confirm ("0").</summary>
        public static void gameQuit() { UnityPlayer.UnitySendMessage(goName, onGameQuit, "0"); }

        public static void doGameQuit() { calls.Add("doGameQuit"); Application.Quit(); }

        public static void createRole(string serverId, string roleId, string roleName) { calls.Add(string.Join(" ", "createRole", serverId, roleId, roleName)); }

        public static void levelUp(string serverId, string serverName, string roleId, string roleName, string level, string extra)
        {
            calls.Add(string.Join(" ", "levelUp", serverId, serverName, roleId, roleName, level));
        }

        public static void enterGame(string serverId, string serverName, string roleId, string roleName, int level)
        {
            calls.Add(string.Join(" ", "enterGame", serverId, serverName, roleId, roleName, level));
        }

        /// <summary>The user centre is the SDK's own screen; the player never logs out there.</summary>
        public static void userCenter() { calls.Add("userCenter"); }

        public static void gameUpdate() { calls.Add("gameUpdate"); }
    }
}
