/*
 * Evaluates a Catmull-Rom curve through an array of control points. Span i runs from point i to
 * point i+1 and is shaped by points i-1 and i+2. When not looping, the first and last points only
 * guide the ends, giving n-3 spans. When looping, indices wrap, giving n spans. The float
 * overloads map a global t in [0,1] to a span and a local u, and GetSplinePath samples every span
 * for drawing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CatmullRomSpline {
    private Vector3[] controlPoints;
    
    private int spanCount;

    private bool isLooping;

    public CatmullRomSpline(Vector3[] cPoints, bool looping = false) {
        controlPoints = new Vector3[cPoints.Length];
        System.Array.Copy(cPoints, controlPoints, cPoints.Length);

        isLooping = looping;

        spanCount = isLooping ? controlPoints.Length : controlPoints.Length - 3;
    }

    public Vector3 CalculateAt(float t) {
        float calcTime = spanCount * t;
        // Example with 6 points, not looping: spanCount is 3, and t = 0.5 gives calcTime 1.5, so i
        // = 1, u = 0.5 and span index 2, between points 2 and 3. t = 1 is pinned to the last span
        // with u = 1.
        int i = t >= 1 ? spanCount - 1 : (int)calcTime;
        calcTime = calcTime - i;

        return CalculateAt(isLooping ? i : i + 1, calcTime);
    }

    //Calculate position
    public Vector3 CalculateAt(int i, float u) {
        int numPoints = controlPoints.Length;
        float uu = u * u;
        float uuu = uu * u;

        // At u = 0 only point i carries weight, and at u = 1 only point i+1 does. When not
        // looping, neighbours outside the array are skipped; when looping, their indices wrap with
        // modulo.
        Vector3 result = controlPoints[i] * ((1.5f * uuu) - (2.5f * uu) + 1.0f);

        if(isLooping || i > 0) {
            result += controlPoints[(numPoints + i - 1) % numPoints] * ((-0.5f * uuu) + uu - (0.5f * u));
        }

        if(isLooping || i < numPoints - 1) {
            result += controlPoints[(i + 1) % numPoints] * ((-1.5f * uuu) + (2.0f * uu) + (0.5f * u));
        }

        if(isLooping || i < numPoints - 2) {
            result += controlPoints[(i + 2) % numPoints] * ((0.5f * uuu) - (0.5f * uu));
        }

        return result;
    }

    public Vector3 PositionAt(float t) {
        float calcTime = spanCount * t;
        int i = t >= 1 ? spanCount - 1 : (int)calcTime;
        calcTime -= i;

        return CalculateAt(isLooping ? i : i + 1, calcTime);
    }

    //Calcualte derivitive/tangent
    public Vector3 DerivativeAt(float t) {
        float calcTime = spanCount * t;
        int i = t >= 1 ? spanCount - 1 : (int)calcTime;
        calcTime -= i;

        return DerivativeAt(isLooping ? i : i + 1, calcTime);
    }

    public Vector3 DerivativeAt(int i, float u) {
        int numPoints = controlPoints.Length;
        float uu = u * u;

        // The derivative of the position weights is taken with respect to the local u, not the
        // global t.
        Vector3 result = controlPoints[i] * ((-u * 5.0f) + (uu * 4.5f));

        if(isLooping || i > 0) {
            result += controlPoints[(numPoints + i - 1) % numPoints] * (-0.5f + (u * 2.0f) - (uu * 1.5f));
        }

        if(isLooping || i < numPoints - 1) {
            result += controlPoints[(i + 1) % numPoints] * (0.5f + u * 4.0f - uu * 4.5f);
        }

        if(isLooping || i < numPoints - 2) {
            result += controlPoints[(i + 2) % numPoints] * (-u + 1.5f * uu);
        }

        return result;
    }

    public Vector3[] GetSplinePath() {
        List<Vector3> path = new List<Vector3>();

        for(int i = 0; i < controlPoints.Length; i++) {
            // When not looping, the end points are skipped so that spans 1 to n-3 are drawn,
            // matching spanCount.
            if((i == 0 || i == controlPoints.Length - 2 || i == controlPoints.Length - 1)
                && !isLooping) {
                continue;
            }

            path.AddRange(GetSplineSegment(i));
        }

        return path.ToArray();
    }

    private List<Vector3> GetSplineSegment(int pos) {
        List<Vector3> points = new List<Vector3>();

        // Samples about ten steps, then adds u = 1 explicitly so each span ends exactly on its
        // point. That point also starts the next span, so it appears twice in the path.
        for(float t = 0; t < 1; t += 0.1f) {
            points.Add(CalculateAt(pos, t));
        }

        points.Add(CalculateAt(pos, 1));

        return points;
    }

    public void SetControlPoints(Vector3[] cPoints) {
        // Keeps the caller's array rather than copying it as the constructor does, so later
        // changes to that array reach the spline.
        controlPoints = cPoints;
        spanCount = isLooping ? controlPoints.Length : controlPoints.Length - 3;
    }

    public Vector3[] GetControlPoints() {
        return controlPoints;
    }

    public void MirrorControlPoints() {
        for(int i = 0; i < controlPoints.Length; i++) {
            controlPoints[i].x = -controlPoints[i].x;
        }
    }

    public void SetLooping(bool looping) {
        isLooping = looping;
        spanCount = isLooping ? controlPoints.Length : controlPoints.Length - 3;
    }

    public bool GetLooping() {
        return isLooping;
    }
}
