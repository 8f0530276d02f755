/*
 * Menu button for one level: it shows the level's silhouette or a lock, keeps one static selected
 * button and lets that button navigate with a controller. A spawner calls Initialize and then
 * Redraw, which picks dev, custom or normal mode and works out the lock state from saved progress,
 * generating the silhouette a frame later. Only the selected button reads input in Update; it
 * moves within its world or to a neighbouring world through the spawners and swipes the view to
 * the new choice. A click on an unlocked button selects it, and a second click loads a scene. The
 * remaining public methods edit blueprints and redraw the affected buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LevelButton: MonoBehaviour {
	/// <summary>
	/// Raised at the end of Select, after the button is marked selected and its play icon is set,
	/// so listeners can read its level and silhouette.
	/// </summary>
	public static  event Action<LevelButton> OnSelectNew;
	/// <summary>
	/// The single highlighted button, or null. Select deselects the previous holder before taking
	/// its place.
	/// </summary>
	public static LevelButton selectedLevelButton;

	[Header("Assets")]
	public SceneSO levelScene;
	public SceneSO builderScene;
	public BlueprintToSpriteOptionsSO blueprintToSpriteOptions;
	public Sprite playSprite;
	public Sprite lonelynessSprite;
	public float selectScale;
	public float selectTime;
	[Header("References")]
	public GameObject devButtons;
	public GameObject customButtons;
	public Image     silhuetteImage;
	public Image     playImage;
	public Transform playImageContainer;
	public Image     lockedImage;
	public Image     buttonImage;
	public Image     starImage;
	public Image     selectedImage;
	public Text      levelText;

	public enum DevMode { none, custom, dev }

	private LevelInfo _levelInfo;
	private DevMode _devMode = DevMode.none;
	private bool _isLocked;
	private LevelProgress _levelProgress;
	private LevelButtonSpawner _levelButtonSpawner;
	/// <summary>
	/// Static so the repeat timer carries over when selection passes to another button. A value of
	/// -1 means the stick was released, so the next push acts at once.
	/// </summary>
	private static float _lastControllerInput;
	private RectTransform _rectTransform;
	private int _removeButton;

	public LevelInfo levelInfo { get { return _levelInfo; } private set { _levelInfo = value; } }
	public Sprite silhuetteSprite { get; private set; }

	Player _player;
	void Awake(){
		_player = ReInput.players.GetPlayer(0);
		_rectTransform = GetComponent<RectTransform>();
	}
	void Update(){
		if (selectedLevelButton != this) return;

		var move = new Vector2(_player.GetAxisRaw("X"), _player.GetAxisRaw("Y"));
		if (move.magnitude < 0.3f){
			_lastControllerInput = -1f;
		}



		// Stick down moves to the next level and wraps to level 0 when no button exists past the
		// last one. A locked target is not selected, but the timer still advances.
		if (_player.GetAxisRaw("Y") < -0.3f && Time.unscaledTime - _lastControllerInput > 0.13f){
			var levelInfo = new LevelInfo(_levelInfo.worldNum, _levelInfo.levelNum + 1);
			var levelButton = _levelButtonSpawner.GetLevelButton(levelInfo);
			if (!levelButton){
				levelInfo = new LevelInfo(_levelInfo.worldNum, 0);
				levelButton = _levelButtonSpawner.GetLevelButton(levelInfo);
			}

			if (levelButton && !levelButton._isLocked){
				levelButton.Select();
				_levelButtonSpawner.worldButtonSpawner.swipeWorlds.SwipeTo(levelInfo, true, false);
			}

			// A first push sets the timer 0.15s ahead, so a held stick waits 0.28s before its
			// first repeat and 0.13s between later ones. For example, a push at 5.00 sets 5.15,
			// the next move comes after 5.28 and the one after that after 5.41. Setting the timer
			// to now also stops a button selected this frame from moving again in its own Update.
			_lastControllerInput =
				_lastControllerInput < 0
					? Time.unscaledTime + 0.15f
					: Time.unscaledTime;
		}
		 else if (_player.GetAxisRaw("Y") > 0.3f && Time.unscaledTime - _lastControllerInput > 0.13f){
			// Stick up moves to the previous level and wraps to the slice's last level index when
			// level -1 has no button.
			var levelInfo = new LevelInfo(_levelInfo.worldNum, _levelInfo.levelNum - 1);
			var levelButton = _levelButtonSpawner.GetLevelButton(levelInfo);
			if (!levelButton){
				levelInfo = new LevelInfo(_levelInfo.worldNum, CurrentLevel.levelSlice.numLevelsInWorld - 1);
				levelButton = _levelButtonSpawner.GetLevelButton(levelInfo);
			}

			if (levelButton && !levelButton._isLocked){
				levelButton.Select();
				_levelButtonSpawner.worldButtonSpawner.swipeWorlds.SwipeTo(levelInfo, true, false);
			}

			_lastControllerInput =
				_lastControllerInput < 0
					? Time.unscaledTime + 0.15f
					: Time.unscaledTime;
		} else if (_player.GetAxisRaw("X") < -0.3f && Time.unscaledTime - _lastControllerInput > 0.2f){

			// Sideways moves keep the level number in the neighbouring world and use a slower 0.2s
			// repeat. If that button is locked, level 0 of that world is chosen instead.
			var levelInfo = new LevelInfo(_levelInfo.worldNum - 1, _levelInfo.levelNum);
			// Null when no world exists on that side, in which case nothing is selected.
			var levelButtonSpawner = _levelButtonSpawner.worldButtonSpawner.GetLevelButtonSpawner(levelInfo.worldNum);
			LevelButton levelButton = null;

			if (levelButtonSpawner){
				levelButton = levelButtonSpawner.GetLevelButton(levelInfo);
			}


			if (levelButton){
				if (levelButton._isLocked){
					levelInfo = new LevelInfo(levelInfo.worldNum, 0);
					levelButton = levelButtonSpawner.GetLevelButton(levelInfo);
				}
				levelButton.Select();
				_levelButtonSpawner.worldButtonSpawner.swipeWorlds.SwipeTo(levelInfo, false, false);
			}

			_lastControllerInput =
				_lastControllerInput < 0
					? Time.unscaledTime + 0.15f
					: Time.unscaledTime;
		} else if (_player.GetAxisRaw("X") > 0.3f && Time.unscaledTime - _lastControllerInput > 0.2f){

			var levelInfo = new LevelInfo(_levelInfo.worldNum + 1, _levelInfo.levelNum);
			var levelButtonSpawner = _levelButtonSpawner.worldButtonSpawner.GetLevelButtonSpawner(levelInfo.worldNum);
			LevelButton levelButton = null;

			if (levelButtonSpawner){
				levelButton = levelButtonSpawner.GetLevelButton(levelInfo);
			}


			if (levelButton){
				if (levelButton._isLocked){
					levelInfo = new LevelInfo(levelInfo.worldNum, 0);
					levelButton = levelButtonSpawner.GetLevelButton(levelInfo);
				}
				levelButton.Select();
				_levelButtonSpawner.worldButtonSpawner.swipeWorlds.SwipeTo(levelInfo, false, false);
			}

			_lastControllerInput =
				_lastControllerInput < 0
					? Time.unscaledTime + 0.15f
					: Time.unscaledTime;

		} else if (_player.GetButtonDown("A")){
			Click();
		}
	}


	/// <summary>
	/// Must run before Redraw, which reads the level and the spawner stored here.
	/// </summary>
	public void Initialize(int worldNum, int levelNum, LevelButtonSpawner levelButtonSpawner){
		_levelInfo.worldNum = worldNum;
		_levelInfo.levelNum = levelNum;

		_levelButtonSpawner = levelButtonSpawner;
	}

	/// <summary>
	/// Dev mode takes precedence over custom worlds. Both show extra edit buttons and unlock every
	/// level.
	/// </summary>
	public void Redraw(){
		if (DeveloperMode.isDevMode){
			_devMode = DevMode.dev;
		} else if (BlueprintHolder.GetWorldInfo(levelInfo.worldNum).isCustomWorld){
			_devMode = DevMode.custom;
		} else{
			_devMode = DevMode.none;
		}

		devButtons.SetActive(_devMode == DevMode.dev);
		customButtons.SetActive(_devMode == DevMode.custom);

		UpdateProgressStatus();

		levelText.text = (levelInfo.levelNum + 1).ToString();
		levelText.color = ColorManager.instance.GetColor("icon", levelInfo.worldNum);
		// The highlight takes the world's icon colour at zero alpha, so Select's fade to 1 reveals
		// it in that colour.
		var color = levelText.color;
		color.a = 0;
		selectedImage.color = color;
		starImage.sprite = ColorManager.instance.GetSprite("iconSelect", levelInfo.worldNum);
	}

	/// <summary>
	/// Unlock rules are checked in order. A level is unlocked if it is in dev or custom mode, if it
	/// is completed (which also shows the star), if it is level 0 of the slice's first world, if it
	/// is level 0 of a later world whose predecessor world's last level is completed, or if its
	/// previous level is completed. Locked levels show the lock and get no silhouette.
	/// </summary>
	private void UpdateProgressStatus(){
		_levelProgress = ProgressLoaderSaver.GetLevelProgress(levelInfo);
		_isLocked = false;

		if (_devMode != DevMode.none){
			starImage.enabled = false;
			StartCoroutine(RedrawSpriteCr());
		} else if (_levelProgress.levelStats.isCompleted){
			starImage.enabled = true;
			StartCoroutine(RedrawSpriteCr());
		} else if (levelInfo.levelNum == 0 && levelInfo.worldNum == CurrentLevel.levelSlice.worlds[0]){
			starImage.enabled = false;
			StartCoroutine(RedrawSpriteCr());
		} else if (levelInfo.levelNum == 0){
			// Level 0 of worlds[0] is handled above, so this branch checks the world before this
			// one in the slice. For the world at index 2, it checks the last level of worlds[1].
			var worldIndex = CurrentLevel.levelSlice.GetWorldIndex(levelInfo.worldNum);
			var previousWorldId = CurrentLevel.levelSlice.worlds[worldIndex-1];
			var previousLevelId = BlueprintHolder.levelCount[previousWorldId]-1;

			var isCompletedPreviousLevel =ProgressLoaderSaver.GetLevelProgress(new LevelInfo(previousWorldId, previousLevelId)).levelStats.isCompleted;
			if (isCompletedPreviousLevel){
				starImage.enabled = false;
				StartCoroutine(RedrawSpriteCr());
			} else{
				_isLocked = true;
				starImage.enabled = false;
				lockedImage.enabled = true;
			}
		} else if (ProgressLoaderSaver.GetLevelProgress(new LevelInfo(levelInfo.worldNum, levelInfo.levelNum - 1))
		                              .levelStats.isCompleted){
			starImage.enabled = false;
			StartCoroutine(RedrawSpriteCr());
		} else{
			_isLocked = true;
			starImage.enabled = false;
			lockedImage.enabled = true;
		}
	}

	/// <summary>
	/// After one frame, and only in normal mode, the button for CurrentLevel selects itself and
	/// swipes the view to it, so the current level ends up selected after a redraw.
	/// </summary>
	IEnumerator RedrawSpriteCr(){
		yield return null;
		silhuetteImage.sprite = silhuetteSprite =
			BlueprintToSprite.Generate(BlueprintHolder.GetBlueprint(new LevelInfo(levelInfo.worldNum, levelInfo.levelNum)),
				blueprintToSpriteOptions);
		silhuetteImage.color = Color.white;

		if (_devMode == DevMode.none){
			if (CurrentLevel.levelInfo.Equals(_levelInfo)){
				Select();
				_levelButtonSpawner.worldButtonSpawner.swipeWorlds.SwipeTo(_levelInfo, false, false);
			}
		}
	}

	public void Click(){
		// Clicks are ignored while a scene load is in progress.
		if (SceneLoader.instance.isWorking) return;

		if (_isLocked){

			Audio.Event("ui_lock_locked");
			lockedImage.transform.DOPunchRotation(30*Vector3.forward, 0.5f, 10, 1f);
		} else{
			// DOComplete finishes any running punch first, so repeated clicks start from the base
			// scale.
			playImage.transform.DOComplete();
			playImage.transform.DOPunchScale(-0.1f*Vector3.one, 0.1f);
			CurrentLevel.SetLevel(levelInfo);
			// CurrentLevel is set on every unlocked click, but only a click on the already
			// selected button loads a scene. Dev or custom mode loads the builder scene, and
			// normal mode loads the level scene.
			if (selectedLevelButton == this){
				Audio.Event("ui_select_general");
				if (_devMode != DevMode.none){
					SceneLoader.instance.LoadScene(builderScene, true);
				} else{
					SceneLoader.instance.LoadScene(levelScene, true);
				}
			} else{
				Select();
			}
		}
	}

	public void Select(){
		if (selectedLevelButton){
			selectedLevelButton.Deselect();
		}

		Audio.Event("ui_select_general");
		selectedLevelButton = this;
		selectedImage.DOFade(1, selectTime);
		transform.DOScale(selectScale, selectTime);
		silhuetteImage.enabled = false;
		playImageContainer.gameObject.SetActive(true);
		UpdatePlayButtonSprite();
		playImage.transform.DOComplete();
		playImage.transform.DOPunchScale(0.2f*Vector3.one, 0.2f);

		if (OnSelectNew != null) OnSelectNew(this);
	}
	public void UpdatePlayButtonSprite(){
		playImage.sprite = CurrentLevel.playType == PlayType.challenge ? lonelynessSprite : playSprite;
	}
	public void Deselect(){
		selectedLevelButton = null;
		selectedImage.DOFade(0, selectTime);
		transform.DOScale(1f, selectTime);
		silhuetteImage.enabled = true;
		playImageContainer.gameObject.SetActive(false);
	}

	public void MoveLevel(bool moveLeft){
		// The swap happens only if the neighbouring level exists. Afterwards this button and the
		// sibling at the adjacent index are redrawn, relying on that sibling being the neighbour
		// level's button.
		var newLevelInfo = new LevelInfo(levelInfo.worldNum, moveLeft?levelInfo.levelNum-1:levelInfo.levelNum+1);
		if (!BlueprintHolder.DoesLevelExist(newLevelInfo)) return;

		BlueprintHolder.SwapBlueprints(levelInfo, newLevelInfo);

		Redraw();
		transform.parent.GetChild(transform.GetSiblingIndex() + (moveLeft?-1:+1)).GetComponent<LevelButton>().Redraw();
	}

	public void Remove(){
		_removeButton++;
		// Deletes only on the third call on this instance, then rebuilds the world, which creates
		// fresh buttons whose counts start at zero.
		if (_removeButton > 2){
			BlueprintHolder.DeleteBlueprint(levelInfo);
			_levelButtonSpawner.Redraw();
		}
	}

	public void MoveWorld(bool moveLeft){
		BlueprintHolder.MoveBlueprintToWorld(levelInfo, levelInfo.worldNum + (moveLeft?-1:+1));
		// Two worlds change, so every world is redrawn through the world spawner.
		_levelButtonSpawner.RedrawAll();
	}

	public void Duplicate(){
		BlueprintHolder.DuplicateBlueprint(levelInfo);
		_levelButtonSpawner.Redraw();
	}

}
