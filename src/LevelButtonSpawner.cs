/*
 * Builds and owns one world's level buttons. Redraw destroys the old buttons and instantiates one
 * per level in order, initializing each before redrawing it. GetLevelButton finds a button by
 * level and returns null when none matches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelButtonSpawner: MonoBehaviour {
	[Header("Assets")]
	public GameObject buttonPrefab;
	public Sprite[] worldBackgroundSprites;

	[Header("References")]
	public Image bgImage;

	[HideInInspector]
	public WorldButtonSpawner worldButtonSpawner;

	public int worldNum { get; private set; }

	private List<LevelButton> _levelButtons;

	private void Awake(){
		_levelButtons = new List<LevelButton>();
	}

	public void Initialize(int worldNum, WorldButtonSpawner worldButtonSpawner, bool isDisabled = false){
		this.worldNum = worldNum;
		this.worldButtonSpawner = worldButtonSpawner;

		// Worlds beyond the sprite array keep the current background sprite.
		if (worldBackgroundSprites.Length > worldNum){
			bgImage.sprite = worldBackgroundSprites[worldNum];
		}
	}

	public void Redraw(){
		Clear();
		// Stops at the world's level count and, outside dev mode, at the slice's number of levels
		// per world.
		for (int i = 0; i < BlueprintHolder.levelCount[worldNum] && (i < CurrentLevel.levelSlice.numLevelsInWorld || DeveloperMode.isDevMode); i++){
			var levelButton = Instantiate(buttonPrefab, transform, false).GetComponent<LevelButton>();

			levelButton.Initialize(worldNum, i, this);
			levelButton.Redraw();
			_levelButtons.Add(levelButton);
		}
	}

	public void Clear(){
		for (int i = 0; i < _levelButtons.Count; i++){
			Destroy(_levelButtons[i].gameObject);
		}

		_levelButtons.Clear();
	}

	public void RedrawAll(){
		worldButtonSpawner.Redraw();
	}

	public LevelButton GetLevelButton(LevelInfo levelInfo){
		return _levelButtons.Find(x => { return x.levelInfo.Equals(levelInfo); });
	}
}
