/*
 * Checks MsgCenterT<int> timing and order. A coroutine broadcasts half a second in, subscribers
 * run newest first, and the same delegate subscribed twice is called once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MsgCenterTests : GameTest
{
    class Sender : MonoBehaviour
    {
        public IEnumerator Send()
        {
            yield return new WaitForSeconds(0.5f);
            MsgCenterT<int>.instance.Broadcast(7, "late");
        }
    }

    [Fact]
    public void BroadcastReachesSubscribersNewestFirstAndStopsAfterUnsubscribe()
    {
        // The MsgCenter component is created first, before MsgCenterT<int>.instance is used.
        new GameObject("MsgCenter").AddComponent<MsgCenter>();
        List<string> got = new List<string>();
        System.Action<object> first = o => got.Add("first " + o);
        System.Action<object> second = o => got.Add("second " + o);
        MsgCenterT<int>.instance.Subscribe(7, first);
        MsgCenterT<int>.instance.Subscribe(7, second);
        MsgCenterT<int>.instance.Subscribe(7, second);
        Sender sender = new GameObject("sender").AddComponent<Sender>();
        sender.StartCoroutine(sender.Send());
        // 0.4 seconds stays short of the 0.5 wait and 0.6 passes it, bracketing the broadcast.
        Engine.Run(0.4f);
        Assert.Empty(got);
        Engine.Run(0.2f);
        Assert.Equal(new[] { "second late", "first late" }, got);
        MsgCenterT<int>.instance.Unsubscribe(7, second);
        MsgCenterT<int>.instance.Broadcast(7, "again");
        // Key 8 has no subscribers, so nothing is added and the count stays at three.
        MsgCenterT<int>.instance.Broadcast(8, "nobody");
        Assert.Equal("first again", got[2]);
        Assert.Equal(3, got.Count);
    }
}
