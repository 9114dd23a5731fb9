// Plain stand-in for the reachability Java plugin (com.DrasaVan.Reachability.ReachHelper), reached through
// AndroidJavaClass. This machine counts as connected through Wi-Fi (the game server runs on it); a test may switch
// WiFi / Mobile. Answers are ints, 1 for true.
namespace com.DrasaVan.Reachability
{
    public static class ReachHelper
    {
        public static bool WiFi = true;
        public static bool Mobile = false;
        public static string host;

        public static void Init(string hostName) { host = hostName; }
        public static void Broadcast() { }

        public static int IsInternetReachable() { return WiFi || Mobile ? 1 : 0; }
        public static int IsWiFi() { return WiFi ? 1 : 0; }
        public static int IsMobile() { return Mobile ? 1 : 0; }
    }
}
