/*
 * Pops the button in after MarkRedraw with a delay staggered by level number. Once that tween
 * ends, it stretches the button horizontally in proportion to its horizontal speed.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class LevelButtonAnimator: MonoBehaviour {
	private enum State { drawing, normal, closing }

	public float scaleFactor = 0.001f;

	private State      _state = State.normal;
	private LevelInfo _levelInfo;

	public void Init(LevelInfo levelInfo){
		_levelInfo = levelInfo;
	}

	public void MarkRedraw(){
		_state = State.drawing;
		transform.localScale = Vector3.zero;
		// Init must run first. Level 5, for example, waits 0.4 to 0.42 seconds.
		transform.DOScale(Vector3.one, 0.3f)
			.SetDelay(_levelInfo.levelNum * 0.04f + 0.2f + UnityEngine.Random.value*0.02f)
			.SetEase(Ease.OutBack)
			.OnComplete(() => SetState(State.normal));
	}

	Vector3 lastPosition;
	Vector3 velocity;
	void Update(){
		switch (_state){
			case State.drawing:
				break;
			case State.normal:
				velocity = (transform.position - lastPosition) / Time.deltaTime;
				// At 200 units per second with the default factor, the scale becomes (1.2, 0.8,
				// 1).
				float factor = scaleFactor * Mathf.Abs(velocity.x);
				transform.localScale = new Vector3(1+factor, 1-factor, 1);
				break;
			case State.closing:
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		lastPosition = transform.position;
	}

	void SetState(State newState){
		_state = newState;
	}
}
