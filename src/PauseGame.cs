/*
 * Keeps a pause flag and adds up the game and real time spent paused, so GameTime and RealTime
 * give clocks that stand still during pauses. The Wait methods start coroutines on this component
 * that yield once per frame until the pause ends, a signal holds, or enough unpaused time has
 * passed. Time01 drives a handler with progress from 0 to 1, measured on one of these clocks.
 */
using System.Collections;

using Delegate = System.Delegate;
using Coroutine = UnityEngine.Coroutine;
using UnityEngine;

public class PauseGame : SingletonBehaviour<PauseGame>
{
    const float MIN_TIME_EPS = 0.001f;

    bool paused = false;
    float pauseTime;
    float pauseRealTime;
    float startPauseTime;
    float startPauseRealTime;

    public bool Paused
    {
        get { return paused; }
        // Only real transitions count: setting true again keeps the first start time, and clearing
        // an unpaused flag adds nothing. Example: pausing at time 10 and resuming at 14 adds 4 to
        // pauseTime.
        set
        {
            if (!paused && value) 
            {
                startPauseTime = Time.time;
                startPauseRealTime = Time.realtimeSinceStartup;
            }

            if (paused && !value)
            {
                pauseTime += Time.time - startPauseTime;
                pauseRealTime += Time.realtimeSinceStartup - startPauseRealTime;
            }
            paused = value;
        }
    }

    public float GameTime
    {
        get { return Time.time - pauseTime; }
    }

    public float RealTime
    {
        get { return Time.realtimeSinceStartup - pauseRealTime; }
    }

    IEnumerator _WaitForPause()
    {
        while (paused)
        {
            yield return null;
        }
    }

    IEnumerator _WaitFor(PauseGame.Signal signal)
    {
        while (!signal() || paused)
            yield return null;
    }

    IEnumerator _WaitForRealTime(float seconds)
    {
        float rest = seconds;
        float prevTime = Time.realtimeSinceStartup;

        // Frames spent paused still move prevTime forward, so their span is never subtracted. The
        // wait ends once less than MIN_TIME_EPS remains.
        while (rest > PauseGame.MIN_TIME_EPS)
        {
            if (!paused)
                rest -= Time.realtimeSinceStartup - prevTime;

            prevTime = Time.realtimeSinceStartup;

            yield return null;
        }
    }

    IEnumerator _WaitForTime(float seconds)
    {
        float rest = seconds;
        float prevTime = Time.time;

        while (rest > PauseGame.MIN_TIME_EPS)
        {
            if (!paused)
                rest -= Time.time - prevTime;

            prevTime = Time.time;
            yield return null;
        }
    }

    public Coroutine Wait()
    {
        return StartCoroutine(_WaitForPause());
    }

    public Coroutine WaitForRealTime(float seconds)
    {
        return StartCoroutine(_WaitForRealTime(seconds));
    }

    public Coroutine WaitFor(Signal signal)
    {
        return StartCoroutine(_WaitFor(signal));
    }

    public Coroutine WaitForTime(float seconds)
    {
        return StartCoroutine(_WaitForTime(seconds));
    }

    /// <summary>
    /// Each frame the handler gets the elapsed fraction, and it always ends with handler(1).
    /// Example: with duringTime 2 and 0.5 seconds gone, it gets 0.25. A duringTime of zero or less
    /// leaves the loop at once.
    /// </summary>
    public IEnumerator Time01(float duringTime, bool useRealTime, System.Action<float> handler)
    {
        var startTime = useRealTime ? RealTime : GameTime;

        while (true)
        {
            var currTime = useRealTime ? RealTime : GameTime;
            if (currTime >= startTime + duringTime)
                break;

            var t = (currTime - startTime) / duringTime;
            handler(Mathf.Clamp01(t));
            yield return Wait();
        }
        handler(1);
    }

    public delegate bool Signal();
}
