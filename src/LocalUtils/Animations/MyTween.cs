/*
 * Easing curves in the Penner form. Each function takes c = to - from and returns from plus c
 * times a shape of t, so for most curves t = 0 gives from and t = 1 gives to. Tween picks the
 * function for a TweenType. The InOut variants double t and use the In shape on the first half,
 * scaled by c/2, then a mirrored Out shape lifted by c/2, so every pair meets at from + c/2 when t
 * = 0.5. Nothing clamps t, and the Back and Elastic curves leave the from..to range even for t in
 * 0..1.
 */
using System;

namespace LocalUtils.Animations
{
  /// <summary>
  /// 缓动函数 (Penner)：f(from, to, t)，t 从 0 到 1
  /// </summary>
  public static class MyTween
  {
    /// <summary>
    /// 表里按名字或按序号取值
    /// </summary>
    public enum TweenType
    {
      /// <summary>
      /// Linear is 0 and each family takes three consecutive values in the order In, Out, InOut, so
      /// inserting or reordering members changes which curve a given index selects.
      /// </summary>
      Linear,
      EaseInQuad, EaseOutQuad, EaseInOutQuad,
      EaseInCubic, EaseOutCubic, EaseInOutCubic,
      EaseInQuart, EaseOutQuart, EaseInOutQuart,
      EaseInQuint, EaseOutQuint, EaseInOutQuint,
      EaseInSine, EaseOutSine, EaseInOutSine,
      EaseInExpo, EaseOutExpo, EaseInOutExpo,
      EaseInCirc, EaseOutCirc, EaseInOutCirc,
      EaseInBounce, EaseOutBounce, EaseInOutBounce,
      EaseInBack, EaseOutBack, EaseInOutBack,
      EaseInElastic, EaseOutElastic, EaseInOutElastic,
    }

    /// <summary>
    /// Linear, and any integer cast that has no case here, falls to the default branch and eases
    /// linearly.
    /// </summary>
    public static float Tween (TweenType type, float from, float to, float t)
    {
      switch (type)
      {
        case TweenType.EaseInQuad: return EaseInQuad(from, to, t);
        case TweenType.EaseOutQuad: return EaseOutQuad(from, to, t);
        case TweenType.EaseInOutQuad: return EaseInOutQuad(from, to, t);
        case TweenType.EaseInCubic: return EaseInCubic(from, to, t);
        case TweenType.EaseOutCubic: return EaseOutCubic(from, to, t);
        case TweenType.EaseInOutCubic: return EaseInOutCubic(from, to, t);
        case TweenType.EaseInQuart: return EaseInQuart(from, to, t);
        case TweenType.EaseOutQuart: return EaseOutQuart(from, to, t);
        case TweenType.EaseInOutQuart: return EaseInOutQuart(from, to, t);
        case TweenType.EaseInQuint: return EaseInQuint(from, to, t);
        case TweenType.EaseOutQuint: return EaseOutQuint(from, to, t);
        case TweenType.EaseInOutQuint: return EaseInOutQuint(from, to, t);
        case TweenType.EaseInSine: return EaseInSine(from, to, t);
        case TweenType.EaseOutSine: return EaseOutSine(from, to, t);
        case TweenType.EaseInOutSine: return EaseInOutSine(from, to, t);
        case TweenType.EaseInExpo: return EaseInExpo(from, to, t);
        case TweenType.EaseOutExpo: return EaseOutExpo(from, to, t);
        case TweenType.EaseInOutExpo: return EaseInOutExpo(from, to, t);
        case TweenType.EaseInCirc: return EaseInCirc(from, to, t);
        case TweenType.EaseOutCirc: return EaseOutCirc(from, to, t);
        case TweenType.EaseInOutCirc: return EaseInOutCirc(from, to, t);
        case TweenType.EaseInBounce: return EaseInBounce(from, to, t);
        case TweenType.EaseOutBounce: return EaseOutBounce(from, to, t);
        case TweenType.EaseInOutBounce: return EaseInOutBounce(from, to, t);
        case TweenType.EaseInBack: return EaseInBack(from, to, t);
        case TweenType.EaseOutBack: return EaseOutBack(from, to, t);
        case TweenType.EaseInOutBack: return EaseInOutBack(from, to, t);
        case TweenType.EaseInElastic: return EaseInElastic(from, to, t);
        case TweenType.EaseOutElastic: return EaseOutElastic(from, to, t);
        case TweenType.EaseInOutElastic: return EaseInOutElastic(from, to, t);
        default: return Linear(from, to, t);
      }
    }

    public static float Linear (float from, float to, float t) { return from + (to - from) * t; }

    public static float EaseInQuad (float from, float to, float t) { return (to - from) * t * t + from; }
    /// <summary>
    /// This expands to c * (2t - t*t), so t = 0.5 gives 0.75 of the way, ahead of Linear.
    /// </summary>
    public static float EaseOutQuad (float from, float to, float t) { return -(to - from) * t * (t - 2) + from; }
    public static float EaseInOutQuad (float from, float to, float t)
    {
      float c = to - from;
      // Doubling maps t into 0..2. For t = 0.75 it becomes 1.5, then 0.5 after t--, and -c/2 *
      // (0.5 * -1.5 - 1) gives 0.875 of c.
      t *= 2;
      if (t < 1) return c / 2 * t * t + from;
      t--;
      return -c / 2 * (t * (t - 2) - 1) + from;
    }

    public static float EaseInCubic (float from, float to, float t) { return (to - from) * t * t * t + from; }
    /// <summary>
    /// Shifting t by -1 gives (t-1)^3 + 1, which starts steep and flattens toward 1; t = 0.5 yields
    /// 1 - 0.125 = 0.875 of c.
    /// </summary>
    public static float EaseOutCubic (float from, float to, float t) { t--; return (to - from) * (t * t * t + 1) + from; }
    public static float EaseInOutCubic (float from, float to, float t)
    {
      float c = to - from;
      t *= 2;
      if (t < 1) return c / 2 * t * t * t + from;
      // Subtracting 2 moves the second half into -1..0, so t^3 + 2 runs from 1 to 2 and the result
      // runs from c/2 to c.
      t -= 2;
      return c / 2 * (t * t * t + 2) + from;
    }

    public static float EaseInQuart (float from, float to, float t) { return (to - from) * t * t * t * t + from; }
    public static float EaseOutQuart (float from, float to, float t) { t--; return -(to - from) * (t * t * t * t - 1) + from; }
    public static float EaseInOutQuart (float from, float to, float t)
    {
      float c = to - from;
      t *= 2;
      if (t < 1) return c / 2 * t * t * t * t + from;
      t -= 2;
      return -c / 2 * (t * t * t * t - 2) + from;
    }

    public static float EaseInQuint (float from, float to, float t) { return (to - from) * t * t * t * t * t + from; }
    public static float EaseOutQuint (float from, float to, float t) { t--; return (to - from) * (t * t * t * t * t + 1) + from; }
    public static float EaseInOutQuint (float from, float to, float t)
    {
      float c = to - from;
      t *= 2;
      if (t < 1) return c / 2 * t * t * t * t * t + from;
      t -= 2;
      return c / 2 * (t * t * t * t * t + 2) + from;
    }

    public static float EaseInSine (float from, float to, float t) { float c = to - from; return -c * (float)Math.Cos(t * Math.PI / 2) + c + from; }
    public static float EaseOutSine (float from, float to, float t) { return (to - from) * (float)Math.Sin(t * Math.PI / 2) + from; }
    public static float EaseInOutSine (float from, float to, float t) { return -(to - from) / 2 * ((float)Math.Cos(Math.PI * t) - 1) + from; }

    /// <summary>
    /// 2^(10(t-1)) is 2^-10 at t = 0, so the curve starts about 0.001 of c above from rather than
    /// on it; at t = 1 it is exactly to.
    /// </summary>
    public static float EaseInExpo (float from, float to, float t) { return (to - from) * (float)Math.Pow(2, 10 * (t - 1)) + from; }
    public static float EaseOutExpo (float from, float to, float t) { return (to - from) * (-(float)Math.Pow(2, -10 * t) + 1) + from; }
    public static float EaseInOutExpo (float from, float to, float t)
    {
      float c = to - from;
      t *= 2;
      if (t < 1) return c / 2 * (float)Math.Pow(2, 10 * (t - 1)) + from;
      t--;
      return c / 2 * (-(float)Math.Pow(2, -10 * t) + 2) + from;
    }

    /// <summary>
    /// Math.Sqrt returns NaN once t*t exceeds 1, so any t outside -1..1 produces NaN.
    /// </summary>
    public static float EaseInCirc (float from, float to, float t) { return -(to - from) * ((float)Math.Sqrt(1 - t * t) - 1) + from; }
    public static float EaseOutCirc (float from, float to, float t) { t--; return (to - from) * (float)Math.Sqrt(1 - t * t) + from; }
    public static float EaseInOutCirc (float from, float to, float t)
    {
      float c = to - from;
      t *= 2;
      if (t < 1) return -c / 2 * ((float)Math.Sqrt(1 - t * t) - 1) + from;
      t -= 2;
      return c / 2 * ((float)Math.Sqrt(1 - t * t) + 1) + from;
    }

    /// <summary>
    /// The curve is four parabolic arcs split at 1/2.75, 2/2.75 and 2.5/2.75. 7.5625 is 2.75
    /// squared, so the first arc reaches exactly c at t = 1/2.75. Each later arc is centred on 1.5,
    /// 2.25 or 2.625 over 2.75, dips there to 0.75, 0.9375 or 0.984375 of c, and returns to c at
    /// its end.
    /// </summary>
    public static float EaseOutBounce (float from, float to, float t)
    {
      float c = to - from;
      if (t < 1 / 2.75f) return c * (7.5625f * t * t) + from;
      if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return c * (7.5625f * t * t + .75f) + from; }
      if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return c * (7.5625f * t * t + .9375f) + from; }
      t -= 2.625f / 2.75f;
      return c * (7.5625f * t * t + .984375f) + from;
    }
    /// <summary>
    /// This runs the bounce backwards and flips it as c - EaseOutBounce(1 - t), so t = 0 gives c -
    /// c = 0, which lands on from.
    /// </summary>
    public static float EaseInBounce (float from, float to, float t) { float c = to - from; return c - EaseOutBounce(0, c, 1 - t) + from; }
    public static float EaseInOutBounce (float from, float to, float t)
    {
      float c = to - from;
      // Each half runs at double speed with half the height; the second half is lifted by c/2, so
      // the two meet at c/2 when t = 0.5.
      if (t < 0.5f) return EaseInBounce(0, c, t * 2) * 0.5f + from;
      return EaseOutBounce(0, c, t * 2 - 1) * 0.5f + c * 0.5f + from;
    }

    /// <summary>
    /// With this constant, EaseInBack dips to about -0.1 of c near t = 0.42 before it heads to to.
    /// </summary>
    const float BackS = 1.70158f;
    public static float EaseInBack (float from, float to, float t) { return (to - from) * t * t * ((BackS + 1) * t - BackS) + from; }
    public static float EaseOutBack (float from, float to, float t) { t--; return (to - from) * (t * t * ((BackS + 1) * t + BackS) + 1) + from; }
    public static float EaseInOutBack (float from, float to, float t)
    {
      // Multiplying s by 1.525 keeps the overshoot near 0.1 of c once each half is shrunk by c/2;
      // on its own, this half-curve would dip to about -0.2.
      float c = to - from, s = BackS * 1.525f;
      t *= 2;
      if (t < 1) return c / 2 * (t * t * ((s + 1) * t - s)) + from;
      t -= 2;
      return c / 2 * (t * t * ((s + 1) * t + s) + 2) + from;
    }

    public static float EaseInElastic (float from, float to, float t)
    {
      // At t = 0 the exponential-times-sine term is 2^-10 times a sine rather than zero, so both
      // endpoints are returned directly.
      if (t == 0) return from;
      if (t == 1) return to;
      // p is the period in units of t and s = p/4 is a quarter period, so at the shifted t = 0 the
      // sine is sin(-pi/2) = -1 and the curve meets c.
      float c = to - from, p = .3f, s = p / 4;
      t--;
      return -(c * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t - s) * (2 * Math.PI) / p)) + from;
    }
    public static float EaseOutElastic (float from, float to, float t)
    {
      if (t == 0) return from;
      if (t == 1) return to;
      float c = to - from, p = .3f, s = p / 4;
      return c * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * (2 * Math.PI) / p) + c + from;
    }
    public static float EaseInOutElastic (float from, float to, float t)
    {
      if (t == 0) return from;
      if (t == 1) return to;
      // The period is stretched to 0.45 and t is mapped into -1..1; at the midpoint the second
      // branch gives c * -1 * 0.5 + c = c/2.
      float c = to - from, p = .3f * 1.5f, s = p / 4;
      t = t * 2 - 1;
      if (t < 0) return -.5f * (c * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t - s) * (2 * Math.PI) / p)) + from;
      return c * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * (2 * Math.PI) / p) * .5f + c + from;
    }
  }
}
