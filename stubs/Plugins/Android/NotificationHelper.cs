// Plain stand-in for the local-notification Java plugin (com.DrasaVan.Notification.NotificationHelper), reached through
// AndroidJavaClass (the game calls it on Android only). It keeps the reminder it was given and whether it is armed;
// nothing is shown.
namespace com.DrasaVan.Notification
{
    public static class NotificationHelper
    {
        public static string title, message;
        public static long intervalHours;
        public static bool repeat, armed;

        public static void InitIntervalAlarm(string alarmTitle, string alarmMessage, long hours, bool isRepeat)
        {
            title = alarmTitle; message = alarmMessage; intervalHours = hours; repeat = isRepeat;
        }

        public static void HandleNotification() { armed = true; }
        public static void CancelNotification() { armed = false; }
    }
}
