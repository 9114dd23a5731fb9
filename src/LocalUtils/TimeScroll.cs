/*
 * On each stamp call, every particle system in the list gets the same playback speed, and its
 * material's _UVTime is set from the time delegate applied to Time.time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LocalUtils
{
    /// <summary>
    /// 按时间滚动特效材质的 UV：stamp 时给每个粒子写入当前的滚动时间和速度。
    /// </summary>
    public class TimeScroll
    {
        private List<ParticleSystem> list;
        private Func<float, float> time;
        private Func<float> speed;

        public TimeScroll(List<ParticleSystem> list, Func<float, float> time, Func<float> speed)
        {
            this.list = list;
            this.time = time;
            this.speed = speed;
        }

        public void stamp()
        {
            // speed is read once per call, so all systems share one value, while time is evaluated
            // again for each system.
            float s = speed();
            for (int i = list.Count - 1; i >= 0; --i)
            {
                list[i].playbackSpeed = s;
                list[i].renderer.material.SetFloat("_UVTime", time(Time.time));
            }
        }
    }
}
