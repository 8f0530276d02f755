/*
 * Caches the LineRenderer on its GameObject in Awake. DoJuice has an empty body.
 */
using UnityEngine;

public class JuiceLine : MonoBehaviour
{
    private LineRenderer _lineRenderer;

    private void Awake()
    {
        _lineRenderer = GetComponent<LineRenderer>();
    }

    public void DoJuice()
    {
    }
}
