// Plain stand-in for Android's com.unity3d.player.UnityPlayer.UnitySendMessage, the way the Java plugins below call
// back into the game: the message reaches the named GameObject on the next frame, on the frame loop's thread.
using UnityEngine;

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static void UnitySendMessage(string goName, string method, string arg)
        {
            Engine.Post(() =>
            {
                GameObject go = GameObject.Find(goName);
                if (go == null) Debug.LogError("UnitySendMessage: no GameObject " + goName + " for " + method);
                else go.SendMessage(method, arg);
            });
        }
    }
}
