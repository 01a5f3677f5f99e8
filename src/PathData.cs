/*
 * Holds a spline's control points and looping flag in a serializable form. SerializableVector3
 * converts to and from Vector3 implicitly, which lets the constructor and GetControlPoints copy
 * arrays element by element into new arrays.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct PathData {
    public SerializableVector3[] controlPoints;
    public bool isLooping;

    public PathData(SerializableVector3[] cPoints, bool looping = false) {
        controlPoints = cPoints;
        isLooping = looping;
    }

    /// <summary>
    /// Copies into a new array, so later edits to cPoints do not change the stored path.
    /// </summary>
    public PathData(Vector3[] cPoints, bool looping = false) {
        controlPoints = new SerializableVector3[cPoints.Length];
        for(int i = 0; i < cPoints.Length; i++) {
            controlPoints[i] = cPoints[i];
        }

        isLooping = looping;
    }

    public Vector3[] GetControlPoints() {
        Vector3[] points = new Vector3[controlPoints.Length];
        for(int i = 0; i < controlPoints.Length; i++) {
            points[i] = controlPoints[i];
        }

        return points;
    }
}

[System.Serializable]
public struct SerializableVector3 {
    public float x;
    public float y;
    public float z;

    public SerializableVector3(float rX, float rY, float rZ) {
        x = rX;
        y = rY;
        z = rZ;
    }

    public override string ToString() {
        return string.Format("[{0}, {1}, {2}]", x, y, z);
    }

    /// <summary>
    /// Both conversions copy x, y and z, so points pass through unchanged.
    /// </summary>
    public static implicit operator Vector3(SerializableVector3 rValue) {
        return new Vector3(rValue.x, rValue.y, rValue.z);
    }

    public static implicit operator SerializableVector3(Vector3 rValue) {
        return new SerializableVector3(rValue.x, rValue.y, rValue.z);
    }
}
