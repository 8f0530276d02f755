/*
 * Shows the selected level's silhouette, number and stats, listening to LevelButton.OnSelectNew
 * and the challenge toggle only while enabled. Each selection or toggle change redraws the stats,
 * which also sets CurrentLevel.playType, and a toggle change makes the selected button refresh its
 * play icon. The Start button flips the toggle, which runs through the same onValueChanged path.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelInfoDisplay: MonoBehaviour {
	public BlueprintToSpriteOptionsSO blueprintToSpriteOptions;

	[Header("Assets")]
	public Sprite gemNotCaptured;
	public Sprite gemCaptured;
	public Sprite gemSuperCaptured;

	[Header("References")]
	public Text  levelText;
	public Image levelSilhuette;
	public Text  timeText;
	public Text  realTimeText;
	public Text  jumpText;
	public Image[] gemImages;
	public Toggle challengeToggle;
	public GameObject challengeArea;
	public GameObject statsArea;

	private LevelButton _levelButton;
	private void OnEnable(){
		LevelButton.OnSelectNew += HandleSelectLevel;
		challengeToggle.onValueChanged.AddListener(HandleToggle);
	}
	private void OnDisable(){
		LevelButton.OnSelectNew -= HandleSelectLevel;
		challengeToggle.onValueChanged.RemoveListener(HandleToggle);
	}

	private void Update(){
		if (Rewired.ReInput.players.GetPlayer(0).GetButtonDown("Start")){
			challengeToggle.isOn = !challengeToggle.isOn;
		}
	}

	public void HandleSelectLevel(LevelButton levelButton){
		_levelButton = levelButton;
		UpdateLevelInfo();
	}
	void UpdateLevelInfo(){
		levelSilhuette.sprite = _levelButton.silhuetteSprite;
		levelSilhuette.color = Color.white;
		levelSilhuette.transform.DOComplete();
		levelSilhuette.transform.DOPunchScale(new Vector2(-0.05f,0.05f), 0.2f);

		levelText.text = _levelButton.levelText.text;
		levelText.color = _levelButton.levelText.color;
		levelText.transform.DOComplete();
		levelText.transform.DOPunchScale(new Vector2(-0.05f,0.05f), 0.2f);


		RedrawStats(challengeToggle.isOn);
	}

	private void HandleToggle(bool isChallengeMode){
		Audio.Event("ui_challenge");
		RedrawStats(isChallengeMode);
		_levelButton.UpdatePlayButtonSprite();
	}

	private void RedrawStats(bool isChallengeMode){
		var levelProgress = ProgressLoaderSaver.GetLevelProgress(_levelButton.levelInfo);
		// The toggle appears only for completed levels or in dev mode. Otherwise an unfinished
		// level plays as story in a world that has a story, and as replay elsewhere.
		challengeToggle.gameObject.SetActive(levelProgress.levelStats.isCompleted || DeveloperMode.isDevMode);

		if (levelProgress.levelStats.isCompleted || DeveloperMode.isDevMode){
			CurrentLevel.playType = isChallengeMode ? PlayType.challenge : PlayType.replay;
		} else if (BlueprintHolder.GetWorldInfo(_levelButton.levelInfo.worldNum).hasStory){
			CurrentLevel.playType = PlayType.story;
		} else{
			CurrentLevel.playType = PlayType.replay;
		}

		// Stats come from the challenge record when the toggle is on. An uncompleted level hides
		// both areas, and a completed record shows its stats. An empty challenge record shows only
		// the challenge area, and only when that feature is enabled.
		var levelStats = isChallengeMode ? levelProgress.levelStatsChallenge : levelProgress.levelStats;

		if (!levelProgress.levelStats.isCompleted){
			statsArea.SetActive(false);
			challengeArea.gameObject.SetActive(false);
		} else if (levelStats.isCompleted){
			statsArea.SetActive(true);
			challengeArea.gameObject.SetActive(FeaturesManager.instance.enableChallengeMode);
			statsArea.transform.DOComplete();
			statsArea.transform.DOPunchScale(new Vector2(-0.05f,0.05f), 0.2f);
			challengeArea.transform.DOComplete();
			challengeArea.transform.DOPunchScale(new Vector2(-0.05f,0.05f), 0.2f);

			timeText.text = TimerManager.TimeToStringShort(levelStats.time);
			realTimeText.text = TimerManager.TimeToStringShort(levelStats.realtime);
			jumpText.text = $"{levelStats.jumps}";
			// Expects levelStats.gems to have an entry for each gem image. A super gem replaces
			// every gem sprite.
			for (int i = 0; i < gemImages.Length; i++){
				gemImages[i].sprite = levelStats.gems[i]?gemCaptured:gemNotCaptured;
				if (levelStats.superGem) gemImages[i].sprite = gemSuperCaptured;
			}
		} else{
			statsArea.SetActive(false);
			challengeArea.gameObject.SetActive(FeaturesManager.instance.enableChallengeMode);
		}
	}

	public void Activate(){
		// Clicks the already selected button, so an unlocked level goes straight to its scene.
		if (LevelButton.selectedLevelButton){
			transform.DOPunchScale(-0.05f*Vector3.one, 0.2f);
			LevelButton.selectedLevelButton.Click();
		}
	}
}
