/*
 * Small 2D vector helpers: rotation by degrees and the sign of the z cross product, both used by
 * the sector shape.
 */
using UnityEngine;

namespace LocalUtils.AdditionalMath {
    public static class MathUtil
    {
       public static Vector2 Rotate(Vector2 normalizedDir, float angle)
       {
           float dirx = normalizedDir.x;
           float diry = normalizedDir.y;

           // The angle is in degrees and positive values turn anticlockwise, e.g. (1,0) turned by
           // 90 gives (0,1).
           float angleofRad = Mathf.Deg2Rad * angle;
           float cos = Mathf.Cos(angleofRad);
           float sin = Mathf.Sin(angleofRad);
           float ox = dirx * cos - diry * sin;
           float oy = dirx * sin + diry * cos;

           return new Vector2(ox, oy);
       }
 
       public static float Cross(Vector2 fromDir, Vector2 toDir)
       {
           return fromDir.x * toDir.y - toDir.x * fromDir.y;
       }
 
       public static bool IsAntiClockwise(Vector2 fromDir, Vector2 toDir)
       {
           // Collinear directions give 0, so the result is false.
           return (fromDir.x * toDir.y - toDir.x * fromDir.y) > 0;
       }
 
    }
}
