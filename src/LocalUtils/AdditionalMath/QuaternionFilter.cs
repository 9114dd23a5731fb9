using UnityEngine;

namespace LocalUtils.AdditionalMath
{
    /// <summary>
    /// Smooths a rotation over time. The first call, and the first after Clear, adopts the target
    /// outright; later calls slerp toward it. When maxDeltaAngle is positive and the gap exceeds
    /// it, the target is taken at once.
    /// </summary>
    public class QuaternionFilter : IFilter, IQuaterionTimeFilter
    {
        private Quaternion cache;

        private bool inited;

        public Quaternion TimeLowPass(Quaternion target, float maxDeltaAngle, float speed)
        {
            if (!inited)
            {
                cache = target;
                inited = true;
            }
            else
            {
                if (maxDeltaAngle > 0)
                {
                    if (Quaternion.Angle(cache, target) > maxDeltaAngle)
                    {
                        cache = target;
                        return cache;
                    }
                }
                // Example: speed 10 at a 0.02 second frame moves a fifth of the way toward the
                // target; Slerp clamps factors above 1.
                cache = Quaternion.Slerp(cache, target, speed * Time.deltaTime);
            }
            return cache;
        }

        public void Clear()
        {
            inited = false;
        }
    }
}
