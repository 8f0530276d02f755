/*
 * Shifts the face toward the traveler's direction by `lookFactor`. It snaps there on reset and
 * tweens over `switchLookDirectionDuration` on a turn.
 */
using DG.Tweening;
using UnityEngine;

public class TravelerFace : MonoBehaviour
{
	public float lookFactor;
	public float switchLookDirectionDuration;

	[Header("References")] public Traveler traveler;

	private void Awake()
	{
		traveler.OnTurn += HandleTurn;
		traveler.OnReset += HandleReset;
	}

	private void HandleReset()
	{
		transform.localPosition = traveler.direction * lookFactor;
	}

	private void HandleTurn(Vector2 direction)
	{
		transform.DOLocalMove(direction * lookFactor, switchLookDirectionDuration);
	}
}
