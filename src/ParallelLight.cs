/*
 * Sets the attached Light's shadow mode once at Start from the global shadow quality, and lets
 * callers switch the light on or off through Open and Close.
 */
using D;
using UnityEngine;

/// <summary>
/// 并行光
/// </summary>
[RequireComponent(typeof(Light))]
public class ParallelLight : SingletonBehaviour<ParallelLight>
{
    void Start()
    {
        // Low quality turns shadows off; every other quality level gets hard shadows.
        if (ShadowSettings.quality == ShadowSettings.Quality.Low)
            light.shadows = LightShadows.None;
        else 
        {
            light.shadows = LightShadows.Hard;
        }
    }
    public void Open() 
    {
        light.enabled = true;
    }

    public void Close() 
    {
        light.enabled = false;
    }
}
