/*
 * Spawns the bubble here and emits one sparkle within half a unit.
 */
using UnityEngine;

public class StartPosition : MonoBehaviour
{
	public void Spawn()
	{
		Bubble.instance.Spawn(transform.position);

		SparkleParticles.instance.Emit(1, (Vector2) transform.position + Random.insideUnitCircle * 0.5f);
	}
}
