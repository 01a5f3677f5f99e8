/*
 * Checks CatmullRomSpline on five control points. An open spline passes through only the inner
 * three, a looping one closes back on the first, and mirroring changes only the spline's own
 * points.
 */
using UnityEngine;
using Xunit;

public class CoreTests
{
    private static readonly Vector3[] points =
    {
        new Vector3(-2f, 0f), new Vector3(-1f, 1f), new Vector3(0f, 0f), new Vector3(1f, 1f), new Vector3(2f, 0f),
    };

    [Fact]
    public void OpenSplinePassesThroughItsInnerPointsOnly()
    {
        CatmullRomSpline spline = new CatmullRomSpline(points);
        Assert.Equal(points[1], spline.PositionAt(0f));
        Assert.Equal(points[2], spline.PositionAt(0.5f));
        Assert.Equal(points[3], spline.PositionAt(1f));
        // Two spans of eleven samples: the first and last two points start no span.
        Assert.Equal(22, spline.GetSplinePath().Length);
    }

    [Fact]
    public void LoopingSplineWrapsBackToItsFirstPoint()
    {
        CatmullRomSpline spline = new CatmullRomSpline(points, true);
        Assert.Equal(points[0], spline.PositionAt(0f));
        // When looping, all five points start a span: 0.2 ends the first of five spans at
        // points[1], and 5 × 11 samples give 55.
        Assert.Equal(points[1], spline.PositionAt(0.2f));
        Assert.Equal(points[0], spline.PositionAt(1f));
        Assert.Equal(55, spline.GetSplinePath().Length);
    }

    [Fact]
    public void MirroringFlipsEveryPointAcrossTheCentre()
    {
        CatmullRomSpline spline = new CatmullRomSpline(points);
        spline.MirrorControlPoints();
        Assert.Equal(new Vector3(1f, 1f), spline.PositionAt(0f));
        // The caller's array still holds (-2, 0), so mirroring leaves it untouched.
        Assert.Equal(new Vector3(-2f, 0f), points[0]);
    }
}
