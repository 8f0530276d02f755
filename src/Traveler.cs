/*
 * Moves back and forth along its parent's right or up axis, reversing whenever a ray ahead hits
 * ground. SBlock initialize sets the start direction. A section reset or bubble death tweens back
 * to the start local position, restores that direction, sets `up` and raises `OnReset`. Each
 * reversal raises `OnTurn`.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class Traveler : MonoBehaviour
{
	public Vector2 direction { get; private set; }

	public event Action OnReset;
	public event Action<Vector2> OnTurn;

	public bool doesMoveHorizontal;
	public float speed;

	public float lookStartDistance;
	public float lookEndDistance;
	public LayerMask groundLayer;
	public bool revertPositionOnSpawn;
	public bool changeupDirection;
	public TimeScaleResponse timeScaleResponse;
	/// <summary>
	/// Zero until `HandleInitialize` runs.
	/// </summary>
	private Vector3 _startDirection;
	private Vector3 _startLocation;

	private void Awake()
	{
		_startLocation = transform.localPosition;
		GetComponentInParent<SBlock>().OnInitialize += HandleInitialize;
		GetComponentInParent<SBlock>().OnSectionReset += HandleReset;
	}

	private void OnEnable()
	{
			Bubble.OnDie += ResetMe;
	}

	private void OnDisable()
	{
		Bubble.OnDie -= ResetMe;
	}

	private void HandleReset()
	{
		ResetMe();
	}

	private void HandleInitialize()
	{
		direction = _startDirection = doesMoveHorizontal ? transform.parent.right : transform.parent.up;

		if (revertPositionOnSpawn)
		{
			ResetMe();
		}
	}

	private void ResetMe()
	{
		transform.DOLocalMove(_startLocation, 0.2f);

		direction = _startDirection;

		if (changeupDirection)
		{
			transform.up = direction;
		}
		else
		{
			transform.up = Vector2.up;
		}

		if (OnReset != null) OnReset();
	}

	private void FixedUpdate()
	{
		if (Bubble.instance.isHidden)
		{
			return;
		}

		float deltaSpeed = speed * ShotTimeManager.instance.GetDeltaTime(timeScaleResponse);

		// The ray starts `lookStartDistance` ahead and runs to `lookEndDistance`. For example, 0.2
		// and 0.6 cast a 0.4-long ray from 0.2 ahead.
		RaycastHit2D hit = Physics2D.Raycast((Vector2) transform.position + direction * lookStartDistance, direction,
			lookEndDistance - lookStartDistance, groundLayer);
		if (hit)
		{
			// The reversed direction is used by the translate below in this same step.
			direction *= -1;

			if (changeupDirection)
			{
				transform.up = direction;
			}

			if (OnTurn != null) OnTurn(direction);
		}

		transform.Translate(deltaSpeed * direction, Space.World);
	}
}
