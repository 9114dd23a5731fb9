/*
 * Circular range shape, plus static circle-versus-line tests that Sector2D uses. The line tests
 * classify a circle against an infinite line through p along d, and the second overload also
 * returns the chord endpoints.
 */
using UnityEngine;

namespace LocalUtils.AdditionalMath
{
    public sealed class Circle2D : RangeBox2D
    {
        public enum CCStatus
        {
            Seperate,
            Inside,
            Intersect
        };

        public enum CLStatus
        {
            Left,
            Right,
            Intersect
        };
 
        Vector2 center;
        float sqrRadius;
        float radius;

        public Circle2D()
        {
        }

        public Circle2D(float radius)
        {
            Init(radius);
        }

        public static CLStatus CircleLineTest(Vector2 c, float r, Vector2 p, Vector2 d)
        {
            // projAxis is d turned 90 degrees anticlockwise, so with a unit d, dd is the signed
            // distance of the centre from the line and is positive on its left.
            Vector2 projAxis = new Vector2(-d.y, d.x);
            float dd = Vector2.Dot((c - p), projAxis);
            float ds = Mathf.Abs(dd);

            // A tangent circle, at distance exactly r, counts as one side and not as Intersect.
            if (ds >= r)
            {
                return dd > 0 ? CLStatus.Left : CLStatus.Right;
            }

            return CLStatus.Intersect;
        }

        public static CLStatus CircleLineTest(Vector2 c, float r, Vector2 p, Vector2 d, out Vector2 i1, out Vector2 i2)
        {
            Vector2 projAxis = new Vector2(-d.y, d.x);
            float dd = Vector2.Dot((c - p), projAxis);
            float ds = Mathf.Abs(dd);

            if (ds >= r)
            {
                i1 = i2 = Vector2.zero;
                return dd > 0 ? CLStatus.Left : CLStatus.Right;
            }

            // sss is half the chord length and qqq is the foot of the perpendicular from the
            // centre; i1 lies behind it along d and i2 ahead. E.g. c=(0,1), r=2, p=(0,0), d=(1,0):
            // dd=1 and sss=√3, so i1=(-1.73,0) and i2=(1.73,0).
            float sss = Mathf.Sqrt(r * r - ds * ds);
            Vector2 qqq = c - projAxis * dd;

            i1 = qqq - d * sss;
            i2 = qqq + d * sss;
            return CLStatus.Intersect;
        }

        public void Init(float radius)
        {
            this.radius = radius;
            this.sqrRadius = radius * radius;
        }

         public override void SetPivot(Vector2 pivot, Vector2 forward)
       {
           this.center = pivot;
       }
 
        public override bool IsCircleInterBox(Vector2 center, float radius)
        {
            float rr = this.radius + radius;
            // A strict squared comparison, so circles that only touch do not intersect.
            return (center - this.center).sqrMagnitude < (rr * rr);
        }
 
        public override bool IsPointInBox(Vector2 pos)
        {
            return (pos - this.center).sqrMagnitude < this.sqrRadius;
        }
    }
}
