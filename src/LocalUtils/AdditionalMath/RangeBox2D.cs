using UnityEngine;

namespace LocalUtils.AdditionalMath
{
    /// <summary>
    /// Shape contract: SetPivot places the shape, then point and circle overlap tests query it.
    /// </summary>
    public abstract class RangeBox2D
    {
        public abstract bool IsCircleInterBox(Vector2 center, float radius);
        public abstract bool IsPointInBox(Vector2 pos);
        public abstract void SetPivot(Vector2 pivot, Vector2 forward);

    }
}
