/*
 * Holds a set of control points and a looping flag for other code to follow; SetPath stores the
 * given array itself, not a copy, so later changes to that array show through.
 */
using UnityEngine;

public class SplinePath : MonoBehaviour
{
    public Vector3[] controlPoints;
    public bool isLooping = false;

    public void SetPath(Vector3[] cPoints, bool looping = false)
    {
        controlPoints = cPoints;
        isLooping = looping;
    }
}
