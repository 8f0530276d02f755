/*
 * Evaluates a Bézier curve through the given control points with repeated linear interpolation,
 * the de Casteljau method, and returns evenly spaced samples of it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Curver : MonoBehaviour {
    public static Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve, float smoothness) {
        List<Vector3> points;

        int pointsLength = 0;

        int curvedLength = 0;

        if (smoothness < 1f) {
            smoothness = 1f;
        }

        pointsLength = arrayToCurve.Length;
        // Smoothness is clamped to at least 1 and rounded. For example, 4 points with smoothness 3
        // give curvedLength 11, so 12 samples at t = i/11, from the first control point to the
        // last.
        curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;

        List<Vector3> pointsList = new List<Vector3>(curvedLength);

        float t = 0.0f;
        for (int i = 0; i < curvedLength + 1; i++) {
            t = Mathf.InverseLerp(0f, curvedLength, i);
            points = new List<Vector3>(arrayToCurve);

            for (int j = pointsLength - 1; j > 0; j--) {
                for (int k = 0; k < j; k++) {
                    points[k] = (1 - t) * points[k] + t * points[k + 1];
                }
            }
            
            pointsList.Add(points[0]);
        }

        return pointsList.ToArray();
    }
}
