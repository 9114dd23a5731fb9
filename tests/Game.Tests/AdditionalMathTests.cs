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
        Assert.True(sector.IsPointInBox(new Vector2(1f, 1.2f)));
        Assert.False(sector.IsPointInBox(new Vector2(0f, 0.5f)));
        Assert.False(sector.IsPointInBox(new Vector2(0f, 3.5f)));
        Assert.False(sector.IsPointInBox(new Vector2(2f, 0.5f)));
        Assert.False(sector.IsPointInBox(new Vector2(0f, -2f)));
    }
}
