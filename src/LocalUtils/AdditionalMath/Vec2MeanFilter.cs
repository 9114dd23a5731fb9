/*
 * Moving average of Vector2 samples over a window of cnt, kept as a queue plus a running sum.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LocalUtils.AdditionalMath
{
    public class Vec2MeanFilter
    {
        private Queue<Vector2> his;
        private int maxCnt;
        private Vector2 accVec;

        public Vec2MeanFilter(int cnt)
        {
            his = new Queue<Vector2>(cnt);
            maxCnt = cnt;
        }

        public void Clear()
        {
            accVec = Vector2.zero;
            his.Clear();
        }

        /// <summary>
        /// Fills the whole window with vec, so the next Filter blends one new sample into cnt - 1
        /// copies. With cnt 4, Prewarm((0,0)) followed by Filter((4,0)) returns (1,0).
        /// </summary>
        public void Prewarm(Vector2 vec)
        {
            Clear();
            for (int i = 0; i < maxCnt; ++i)
            {
                his.Enqueue(vec);
                accVec += vec;
            }
        }

        public Vector2 Filter(Vector2 vec)
        {
            if (his.Count == maxCnt)
            {
                accVec -= his.Dequeue();
            }
            his.Enqueue(vec);
            accVec += vec;
            return accVec / his.Count;
        }
    }
}
