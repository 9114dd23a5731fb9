/*
 * Exponential smoothing of a Vector3. The first call after construction or Clear returns the
 * target, and later calls move the cached value toward the target.
 */
using UnityEngine;

namespace LocalUtils.AdditionalMath
{
    public class Vec3Filter : IFilter, IVec3TimeFilter
    {

        private Vector3 cache;
        private bool inited = false;
        #region ITimeFilter implementation

        public Vector3 TimeLowPass(Vector3 target, float speed)
        {
            if (!inited)
            {
                cache = target;
                inited = true;
            }
            else
            {
                // Lerp clamps t to 0–1. Speed 10 at deltaTime 0.02 closes 20% of the gap, and
                // speed * deltaTime of 1 or more snaps to the target.
                cache = Vector3.Lerp(cache, target, speed * Time.deltaTime);
            }
            return cache;
        }

        #endregion

        #region IFilter implementation

        public void Clear()
        {
            inited = false;
        }

        #endregion
    }
}
