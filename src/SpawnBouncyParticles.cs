using UnityEngine;

/// <summary>
/// Emits bounce particles out of each open side of an edge tile at a fixed interval. It uses the
/// rotations collected by IsEdgeBlock.
/// </summary>
public class SpawnBouncyParticles : MonoBehaviour
{
    [Header("Particles")]
    public float particleFreq;
    public Color particleColor;

    [Header("References")]
    public IsEdgeBlock isEdgeBlock;

    float _particleTimer;

    /// <summary>
    /// Clears every particle in the shared BounceParticles system, not only this tile's.
    /// </summary>
    void OnDisable()
    {
        BounceParticles.instance.Clear();
    }

    void Update()
    {
        _particleTimer += Time.deltaTime;
        if (_particleTimer > particleFreq)
        {
            foreach (var rotation in isEdgeBlock.edgeRotations)
            {
                // The shared system is rotated before each single emission so each particle leaves
                // through a different open side.
                BounceParticles.instance.transform.rotation = rotation;
                BounceParticles.instance.Emit(1, transform.position, particleColor);
            }
            _particleTimer = 0f;
        }
    }
}
