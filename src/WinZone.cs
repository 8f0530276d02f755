/*
 * Wins the level when the bubble enters, once per reset. `_isUsed` is cleared on section ready and
 * on bubble spawn. `SetCurrent` makes this the static current zone and supplies the emoji sequence
 * whose receive animation plays on entry. `WinCr` raises `OnPreWinLevel`, lets the bubble win
 * here, waits, records the global time and raises `OnWinLevel`.
 */
using System;
using System.Collections;
using UnityEngine;

public class WinZone : MonoBehaviour
{
	public static event Action OnWinLevel;
	public static event Action OnPreWinLevel;
	public static WinZone current;

	public Animator animator;
	public SBlock sBlock;
	/// <summary>
	/// Static, so the cooldown is shared by every win zone.
	/// </summary>
	private static float _lastGlobalActivation;

	private bool _isUsed;

	private EmojiSequenceSO _currentEmojiSequence;

	private void Awake()
	{
		sBlock.OnSectionReady += ResetWinZone;
	}

	private void OnEnable()
	{
		Bubble.OnSpawn += ResetWinZone;
	}

	private void OnDisable()
	{
		Bubble.OnSpawn -= ResetWinZone;
	}

	private void ResetWinZone()
	{
		_isUsed = false;
	}

	public void SetCurrent(EmojiSequenceSO emojiSequence)
	{
		current = this;
		_currentEmojiSequence = emojiSequence;
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (_isUsed)
		{
			return;
		}

		// Any entry within one second after any zone raised `OnWinLevel` is ignored.
		if (Time.time - _lastGlobalActivation < 1)
		{
			return;
		}

		if (collider.CompareTag("Bubble") && !_isUsed)
		{
			// Needs `SetCurrent` to have been called, otherwise `_currentEmojiSequence` is null.
			animator.SetTrigger(_currentEmojiSequence.deliverReceiveAnimation.ToString());

			Audio.Switch("switch_surface", "spitkisser");
			Audio.Event("bub_hit_object");

			_isUsed = true;
			StartCoroutine(WinCr());
		}
	}


	private void Update()
	{
	}

	private IEnumerator WinCr()
	{
		if (OnPreWinLevel != null) OnPreWinLevel();

		Bubble.instance.Win(transform.position);

		// These two waits total 2 s of scaled time before the win event.
		yield return new WaitForSeconds(0.5f);

		yield return new WaitForSeconds(1.5f);

		_lastGlobalActivation = Time.time;

		if (OnWinLevel != null) OnWinLevel();
	}
}
