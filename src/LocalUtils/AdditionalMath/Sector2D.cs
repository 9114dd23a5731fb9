/*
 * Annular sector shape: it covers points between radii r1 and r2 from the centre that lie within
 * angle degrees around forward. SetPivot turns forward into the edge directions from and to, and
 * both tests depend on them. The circle test first classifies the circle against each edge line
 * with Circle2D.CircleLineTest, then checks the radii or the chord overlap.
 */
using UnityEngine;

namespace LocalUtils.AdditionalMath
{
    public sealed class Sector2D : RangeBox2D
    {
        private Vector2 center;
        private Vector2 from;
        private Vector2 to;
        private float r1;
        private float r2;
        private float sqrR1;
        private float sqrR2;
        /// <summary>
        /// The full opening in degrees, split evenly on both sides of forward.
        /// </summary>
        private float angle;

        public Sector2D()
        {
        }

        public Sector2D(float angle, float r1, float r2)
        {
            Init(angle, r1, r2);
        }

        public void Init(float angle, float r1, float r2)
        {
            this.r1 = r1;
            this.r2 = r2;
            this.sqrR1 = r1 * r1;
            this.sqrR2 = r2 * r2;
            this.angle = angle;
        }

        public override void SetPivot(Vector2 pivot, Vector2 forward)
        {
            this.center = pivot;
            // from is forward turned clockwise by half the angle, and to is turned anticlockwise,
            // so the sector lies anticlockwise from from and clockwise from to. E.g. angle 90 with
            // forward (0,1) gives from ≈ (0.71,0.71) and to ≈ (-0.71,0.71).
            this.from = MathUtil.Rotate(forward, -this.angle * 0.5f);
            this.to = MathUtil.Rotate(forward, this.angle * 0.5f);
        }

        public override bool IsCircleInterBox(Vector2 center, float radius)
        {
            Vector2 i1, i2;
            Circle2D.CLStatus fromTest = Circle2D.CircleLineTest(center, radius, this.center, this.from, out i1, out i2);
            // The sector lies on the left of the from line, so a circle wholly to its right cannot
            // reach it.
            if (fromTest == Circle2D.CLStatus.Right)
            {
                return false;
            }

            if (fromTest == Circle2D.CLStatus.Left)
            {
                //test with the to line
                Circle2D.CLStatus toTest = Circle2D.CircleLineTest(center, radius, this.center, this.to, out i1, out i2);
                // In the same way, the sector lies on the right of the to line.
                if (toTest == Circle2D.CLStatus.Left)
                {
                    return false;
                }

                if (toTest == Circle2D.CLStatus.Right)
                {
                    //圆心在右侧
                    Vector2 diff0 = center - this.center;
                    float lenDiff0 = diff0.sqrMagnitude;

                    // The circle lies wholly inside the wedge, so only the radii decide; a centre
                    // beyond r2 plus radius misses the outer arc.
                    if (lenDiff0 >= (this.r2 + radius) * (this.r2 + radius))
                        return false;

                    if (lenDiff0 <= (this.r2 - radius) * (this.r2 - radius))
                    {
                        // A radius of at least r2 here means the circle encloses the whole outer
                        // disc.
                        if (this.r2 <= radius)
                            return true;

                        //圆外切内切小圆之间
                        if (lenDiff0 <= (this.r1 - radius) * (this.r1 - radius))
                        {
                            // The centre is within r1 minus radius: a circle with radius below r1
                            // sits inside the inner hole and misses, while a larger one encloses
                            // the hole and counts as a hit.
                            if (this.r1 <= radius)
                                return true;
                            return false;
                        }

                        //圆在扇形下半部
                        return true;
                    }

                    //圆截外部大圆
                    return true;
                }

                //圆与to方向直线相交
                Vector2 diff1 = i1 - this.center;
                float length1 = diff1.sqrMagnitude;

                Vector2 diff2 = i2 - this.center;
                float length2 = diff2.sqrMagnitude;

                // The swap makes length1 the near end, which the interval test below needs.
                if (length1 > length2) { Utils.Swap<float>(ref length1, ref length2); }


                // The chord's squared distances from the centre are compared with the ring, e.g.
                // chord ends at 1 and 3 with r1=2 and r2=5 give max(1,4)=4 < min(9,25)=9, which is
                // a hit.
                return Mathf.Max(length1, this.sqrR1) < Mathf.Min(length2, this.sqrR2);
            }

            //与from方向直线相交
            if (IsChordInRing(i1, i2, this.from))
            {
                return true;
            }

            // Missing the from edge, the circle can still reach the sector across the to edge (for
            // 180 degrees the to edge is the other half of the same line).
            return Circle2D.CircleLineTest(center, radius, this.center, this.to, out i1, out i2) == Circle2D.CLStatus.Intersect
                && IsChordInRing(i1, i2, this.to);
        }

        /// <summary>
        /// Whether the chord i1-i2 on the line along dir overlaps the edge between r1 and r2. Only
        /// the ray ahead of the centre is the edge, so an end behind it counts as distance 0.
        /// </summary>
        private bool IsChordInRing(Vector2 i1, Vector2 i2, Vector2 dir)
        {
            Vector2 diff01 = i1 - this.center;
            // An end behind the centre along dir is clamped to 0, so a chord that straddles the
            // centre covers the ring from r1 outward. E.g. one end behind and one at distance 3,
            // with r1=0 and r2=2, give max(0,0)=0 < min(9,4)=4, which is a hit.
            float length01 = Vector2.Dot(diff01, dir) < 0f ? 0f : diff01.sqrMagnitude;

            Vector2 diff02 = i2 - this.center;
            float length02 = Vector2.Dot(diff02, dir) < 0f ? 0f : diff02.sqrMagnitude;

            if (length01 > length02) { Utils.Swap<float>(ref length01, ref length02); }

            return Mathf.Max(length01, this.sqrR1) < Mathf.Min(length02, this.sqrR2);
        }

        public override bool IsPointInBox(Vector2 pos)
        {
            Vector2 dir = pos - this.center;
            // Both cross products must be strictly positive, so points on an edge line are
            // outside; the radius bounds are strict as well.
            if (MathUtil.IsAntiClockwise(this.from, dir))
            {
                if (MathUtil.IsAntiClockwise(dir, this.to))
                {
                    float dirlenSq = dir.sqrMagnitude;
                    if (this.sqrR1 < dirlenSq && dirlenSq < this.sqrR2)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
