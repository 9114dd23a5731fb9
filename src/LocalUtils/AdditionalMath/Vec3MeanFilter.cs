/*
 * Moving average of Vector3 samples over a resizable window, kept as a queue plus a running sum.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LocalUtils.AdditionalMath
{
    public class Vec3MeanFilter
    {
        private Queue<Vector3> his;
        private int maxCnt;
        private Vector3 accVec;

        public Vec3MeanFilter(int cnt)
        {
            his = new Queue<Vector3>(cnt);
            maxCnt = cnt;
        }

        /// <summary>
        /// A positive newSize replaces the window size before refilling, and the default -1 keeps
        /// the current size. The window is then filled with vec, so a size of 5 makes accVec equal
        /// 5 * vec.
        /// </summary>
        public void Prewarm(Vector3 vec, int newSize = -1)
        {
            if (newSize > 0)
            {
                maxCnt = newSize;
            }
            Clear();
            for (int i = 0; i < maxCnt; ++i)
            {
                his.Enqueue(vec);
                accVec += vec;
            }
        }
        public Vector3 Filter(Vector3 vec)
        {
            // Before the window is full, the result averages only the samples received so far.
            if (his.Count == maxCnt)
            {
                accVec -= his.Dequeue();
            }
            his.Enqueue(vec);
            accVec += vec;
            return accVec / his.Count;
		}
		
        public void Clear ()
        {
            his.Clear();
            accVec = Vector3.zero;
        }
    }
}
