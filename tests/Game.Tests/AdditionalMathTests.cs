/*
 * Checks Sector2D with xunit: sectors placed at the origin facing up must take or refuse each
 * point and circle exactly as asserted, so a change to its geometry shows here first.
 */
using LocalUtils.AdditionalMath;
using UnityEngine;
using Xunit;

public class AdditionalMathTests
{
    [Fact]
    public void SectorHoldsPointsBetweenItsRadiiWithinItsAngle()
    {
        Sector2D sector = new Sector2D(90f, 1f, 3f);
        sector.SetPivot(Vector2.zero, Vector2.up);
        Assert.True(sector.IsPointInBox(new Vector2(0f, 2f)));
        // (1, 1.2) lies about 1.56 out and 40 degrees off up, so it is held; (2, 0.5) lies about
        // 2.06 out but 76 degrees off up, beyond half of 90, so it is refused.
        Assert.True(sector.IsPointInBox(new Vector2(1f, 1.2f)));
        Assert.False(sector.IsPointInBox(new Vector2(0f, 0.5f)));
        Assert.False(sector.IsPointInBox(new Vector2(0f, 3.5f)));
        Assert.False(sector.IsPointInBox(new Vector2(2f, 0.5f)));
        Assert.False(sector.IsPointInBox(new Vector2(0f, -2f)));
    }

    [Fact]
    public void SectorHitsCirclesAcrossItsEdgesButNotBehindItsCentre()
    {
        Sector2D sector = new Sector2D(90f, 0f, 3f);
        sector.SetPivot(Vector2.zero, Vector2.up);
        // Across the from edge (up-right), not behind the centre on the same line (down-left).
        Assert.True(sector.IsCircleInterBox(new Vector2(1.5f, 1.3f), 0.5f));
        Assert.False(sector.IsCircleInterBox(new Vector2(-1.5f, -1.3f), 0.5f));
        // A semicircle's from and to edges are the two halves of one line.
        Sector2D half = new Sector2D(180f, 0f, 3f);
        half.SetPivot(Vector2.zero, Vector2.up);
        Assert.True(half.IsCircleInterBox(new Vector2(-2f, 0.1f), 0.5f));
        Assert.True(half.IsCircleInterBox(new Vector2(2f, 0.1f), 0.5f));
        // This centre sits 0.6 below the dividing line, more than the 0.5 radius, so the circle
        // misses.
        Assert.False(half.IsCircleInterBox(new Vector2(-2f, -0.6f), 0.5f));
    }
}
