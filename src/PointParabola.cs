using UnityEngine;

/// <summary>
/// 抛物线：地面上从 mStart 到 mEnd，最高 mHeight。
/// </summary>
public struct PointParabola
{
    public Vector2 mStart;
    public Vector2 mEnd;
    public float mHeight;

    /// <summary>
    /// t 从 0 到 1；t = 0.5 时在最高点。
    /// </summary>
    public Vector3 Evaluate(float t)
    {
        Vector2 p = mStart + (mEnd - mStart) * t;
        return new Vector3(p.x, 4f * mHeight * t * (1f - t), p.y);
    }
}
