/*
 * Axis-aligned box shape: Init stores half extents, SetPivot centres the box on a point, and both
 * tests compare against the resulting corners. Init must run before SetPivot, and SetPivot before
 * any test.
 */
using UnityEngine;

namespace LocalUtils.AdditionalMath
{
    public sealed class AABB2D : RangeBox2D
    {
        Vector2 half;
        Vector2 leftBottom;
        Vector2 rightTop;

        public AABB2D()
        {
        }

        public AABB2D(float length, float width)
        {
            Init(length, width);
        }

        public void Init(float length, float width)
        {
            // Width sets the x extent and length the y extent.
            half = new Vector2(width / 2.0f, length / 2.0f);
        }

        public override void SetPivot(Vector2 pivot, Vector2 forward)
        {
            // forward is ignored, so the box keeps the world axes.
            leftBottom = pivot - half;
            rightTop = pivot + half;
        }

        public override bool IsCircleInterBox(Vector2 center, float radius)
        {
            float left = center.x - radius;
            float right = center.x + radius;
            float bottom = center.y - radius;
            float top = center.y + radius;

            // Compares the circle's bounding square with the box on each axis, and strict < means
            // touching edges do not count. E.g. box (0,0)-(2,2), centre (3,1), radius 1.5: x gives
            // max(1.5,0)=1.5 < min(4.5,2)=2, and y gives 0 < 2, so the result is true.
            return Mathf.Max(left, this.leftBottom.x) < Mathf.Min(right, this.rightTop.x) &&
                   Mathf.Max(bottom, this.leftBottom.y) < Mathf.Min(top, this.rightTop.y);
        }

        public override bool IsPointInBox(Vector2 pos)
        {
            return (this.leftBottom.x < pos.x && pos.x < this.rightTop.x &&
                    this.leftBottom.y < pos.y && pos.y < this.rightTop.y);
        }
    }
}
