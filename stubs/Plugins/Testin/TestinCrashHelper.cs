// Plain stand-in for the Testin crash-reporting SDK (TestinCrashHelper): there is no crash service here, so it only
// keeps what the game tells it.
public static class TestinCrashHelper
{
    public static string appKey { get; private set; }
    public static bool localDebug { get; private set; }
    public static string userInfo { get; private set; }

    public static void Init(string key) { appKey = key; }
    public static void setLocalDebug(bool debug) { localDebug = debug; }
    public static void SetUserInfo(string info) { userInfo = info; }
}
