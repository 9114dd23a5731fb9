/*
 * Oriented rectangle that extends forward from its pivot. Init stores length and width, SetPivot
 * stores the position and local axes, and both tests project into that local frame.
 */
using UnityEngine;

namespace LocalUtils.AdditionalMath
{
    public sealed class Rectangle2D : RangeBox2D
    {
        float length;
        float width;

        Vector2 pivot;
        Vector2 forward;
        Vector2 right;

        public Rectangle2D()
        {
        }

        public Rectangle2D(float length, float width)
        {
            Init(length, width);
        }

        public void Init(float length, float width)
        {
            this.length = length;
            this.width = width;
        }

        public override void SetPivot(Vector2 pivot, Vector2 forward)
        {
            this.pivot = pivot;
            this.forward = forward;
            // right is forward turned 90 degrees clockwise, e.g. forward (0,1) gives right (1,0).
            // The projections are true distances only when forward has unit length.
            this.right = new Vector2(forward.y, -forward.x);
        }

        public override bool IsCircleInterBox(Vector2 center, float radius)
        {
            Vector2 diff = center - this.pivot;

            Vector2 localCenter = new Vector2(Vector2.Dot(diff, this.right),
                                              Vector2.Dot(diff, this.forward));

            float left = localCenter.x - radius;
            float right = localCenter.x + radius;
            float bottom = localCenter.y - radius;
            float top = localCenter.y + radius;

            float halfWidth = width * 0.5f;
            // The width is centred on the pivot, but the length runs from 0 to length ahead of it,
            // so the pivot sits at the middle of the back edge. The circle is tested by its
            // bounding square in local space.
            return Mathf.Max(left, -halfWidth) < Mathf.Min(right, halfWidth) &&
                    Mathf.Max(bottom, 0.0f) < Mathf.Min(top, this.length);
        }

        public override bool IsPointInBox(Vector2 pos)
        {
            Vector2 diff = pos - pivot;
            float localx = Vector2.Dot(diff, right);

            float halfWidth = width * 0.5f;
            // All bounds are strict, so a point on an edge is outside.
            if (localx >= halfWidth || localx <= -halfWidth) { return false; }
            float locaz = Vector2.Dot(diff, forward);

            if (locaz <= 0.0f || locaz >= this.length) { return false; }

            return true;
        }

    }
}
