/*
 * Running mean over the last cnt values, kept as a queue plus a running sum.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LocalUtils.AdditionalMath
{
    public class FloatMeanFilter
    {
        private Queue<float> his;
        private int maxCnt;
        private float accFloat;

        public FloatMeanFilter(int cnt)
        {
            his = new Queue<float>(cnt);
            maxCnt = cnt;
        }

        public float Filter(float target)
        {
            // Until the window fills, the mean covers fewer samples: with cnt 3, inputs 3, 6, 9,
            // 12 return 3, 4.5, 6, 9. With cnt 0, this Dequeue throws on the empty queue.
            if (his.Count == maxCnt)
            {
                accFloat -= his.Dequeue();
            }
            his.Enqueue(target);
            accFloat += target;
            return accFloat / his.Count;
        }

        public void Clear()
        {
            his.Clear();
            accFloat = 0f;
        }
    }

}
