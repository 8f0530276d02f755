/*
 * Puts a character doll on screen for each section and spawns emoji containers at level start and
 * at a win. When the SBlock reports a section ready, it looks up the emoji sequence for the
 * current level. It hides all three dolls and then shows one or two of them, as the sequence's
 * character requires. A start kisser also registers itself with BubbleSpawnController. The win and
 * start-level events spawn a pooled EmojiContainer that uses the same `_currentSequence`.
 * `SpitWhenDoneWithAnimation` waits until the doll's spit animation is over before raising
 * `OnStartSpawnAnimation` and firing the spit trigger again.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class SpitkisserController : MonoBehaviour
{
	[Header("Assets")] public EmojiSequenceSetSO emojis;
	public GameObject emojiContainerPrefab;

	[Header("References")] public SpitkisserAnimationController ymer;
	public SpitkisserAnimationController crush;
	public SpitkisserAnimationController sweetheart;
	public StartPosition startPosition;
	public SBlock sBlock;

	public bool isStartKisser;

	public GameObject registerTrajectoryRendererObject;
	public float delayOnEnd;

	private SpitkisserAnimationController _currentDoll;
	private SpitkisserAnimationController _secondaryDoll;

	private EmojiSequenceSO _currentSequence;

	public static Action OnStartSpawnAnimation;

	private void Awake()
	{
		sBlock.OnSectionReady += HandleSectionReady;
		sBlock.OnSectionReset += HandleSectionReset;
	}

	private void OnEnable()
	{
		WinZone.OnPreWinLevel += HandleWinLevel;
		InSceneLevel.OnStartNewLevel += HandleStartLevel;
	}

	private void OnDisable()
	{
		WinZone.OnPreWinLevel -= HandleWinLevel;
		InSceneLevel.OnStartNewLevel -= HandleStartLevel;
	}

	private void HandleSectionReady()
	{
		_currentSequence = emojis.GetSequence(CurrentLevel.levelInfo, isStartKisser);

		// If the set has no sequence for the current level, the sequence for level (1, 0) is used
		// instead.
		if (!_currentSequence)
		{
			_currentSequence = emojis.GetSequence(new LevelInfo(1, 0), isStartKisser);
		}

		// All three dolls are hidden first, so a character left active by the previous section
		// does not stay visible.
		ymer.gameObject.SetActive(false);
		crush.gameObject.SetActive(false);
		sweetheart.gameObject.SetActive(false);

		_currentDoll = null;
		_secondaryDoll = null;

		switch (_currentSequence.spitkisserCharacter)
		{
			case SpitkisserCharacter.ymer:
				_currentDoll = ymer;
				break;
			case SpitkisserCharacter.crush:
				_currentDoll = crush;
				// A single crush or sweetheart is centred at local x 0. The pair case moves them
				// to x -1 and x 1. Ymer keeps whatever x it already had.
				_currentDoll.transform.localPosition = new Vector2(0, _currentDoll.transform.localPosition.y);
				break;
			case SpitkisserCharacter.sweetheart:
				_currentDoll = sweetheart;
				_currentDoll.transform.localPosition = new Vector2(0, _currentDoll.transform.localPosition.y);
				break;
			case SpitkisserCharacter.crushAndSweetheart:
				_currentDoll = crush;
				_currentDoll.transform.localPosition = new Vector2(-1, _currentDoll.transform.localPosition.y);
				_secondaryDoll = sweetheart;
				_secondaryDoll.transform.localPosition = new Vector2(1, _secondaryDoll.transform.localPosition.y);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		_currentDoll.gameObject.SetActive(true);
		_currentDoll.SetStartEnd(_currentSequence);

		if (_secondaryDoll != null)
		{
			_secondaryDoll.gameObject.SetActive(true);
			_secondaryDoll.SetStartEnd(_currentSequence);
		}

		// The trajectory renderer object is active only on a kisser that is not the start kisser.
		registerTrajectoryRendererObject.SetActive(!isStartKisser);

		if (isStartKisser)
		{
			RegisterAsStartSpitkisser();
		}
	}

	private void HandleSectionReset()
	{
		// Only the primary doll is reset here. This needs `HandleSectionReady` to have run first,
		// or `_currentDoll` is still null.
		_currentDoll.SetStartEnd(_currentSequence);
	}

	private void HandleWinLevel()
	{
		StartCoroutine(MakeEmoji(_currentSequence, false));
	}

	private void HandleStartLevel()
	{
		if(isStartKisser)
			StartCoroutine(MakeEmoji(_currentSequence, true));
	}

	private IEnumerator MakeEmoji(EmojiSequenceSO emojiSequence, bool isOnStart)
	{
		EmojiPositioning emojiPositioning;

		// The start flag is checked before `isPreLevel`. For example, at a win with `isPreLevel`
		// true, the result is `spitRelease`, which spawns at once with no delay.
		if (isOnStart)
		{
			emojiPositioning = EmojiPositioning.start;
		}
		else if (emojiSequence.isPreLevel)
		{
			emojiPositioning = EmojiPositioning.spitRelease;
		}
		else
		{
			emojiPositioning = EmojiPositioning.end;
		}

		switch (emojiPositioning)
		{
			case EmojiPositioning.start:
				break;
			case EmojiPositioning.end:
				// This wait is in real time, so `Time.timeScale` does not stretch the `delayOnEnd`
				// pause.
				yield return new WaitForSecondsRealtime(delayOnEnd);
				break;
			case EmojiPositioning.spitRelease:
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		// The container comes from SimplePool, parented to this transform, and gets the sequence,
		// the chosen positioning and this controller.
		EmojiContainer emojiContainer = SimplePool.Spawn(emojiContainerPrefab, Vector3.zero, Quaternion.identity, transform).GetComponent<EmojiContainer>();
		emojiContainer.Init(emojiSequence, emojiPositioning, this);

		if (_secondaryDoll)
		{
		}
	}

	private void RegisterAsStartSpitkisser()
	{
		// If no BubbleSpawnController instance exists, registration is silently skipped.
		if (BubbleSpawnController.instance)
		{
			BubbleSpawnController.instance.SetStartPosition(this);
		}
	}

	public void SpitWhenDoneWithAnimation()
	{
		// Nothing happens unless a Bubble instance exists.
		if (Bubble.instance)
		{
			StartCoroutine(SpitWhenDoneWithAnimationCr());
		}
	}

	private IEnumerator SpitWhenDoneWithAnimationCr()
	{
		// Polls once per frame while layer 0 is in the "spit" state, so a new spit does not cut
		// into the one still playing. The event fires before the trigger is set.
		while (_currentDoll.animator.GetCurrentAnimatorStateInfo(0).IsName("spit"))
		{
			yield return null;
		}

		if (OnStartSpawnAnimation != null) OnStartSpawnAnimation();

		_currentDoll.animator.SetTrigger("spit");
	}
}
