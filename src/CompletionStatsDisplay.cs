/*
 * Fills the level-complete screen and then animates its icons. OnEnable reads this run's stats and
 * the previous stats from StatsRecorder, and the saved best stats for the current play type. It
 * writes each value beside its best and marks gems captured in an earlier run. It also subscribes
 * DoStats to the pause animation's OnAppeared event, and OnDisable removes that subscription. Once
 * the panel has appeared, DoStatsCr reveals newly captured gems, a best real time, fewer jumps and
 * the challenge icons one by one. Each reveal waits briefly, pops its icon down from 1.6x scale
 * and plays a sound.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CompletionStatsDisplay : MonoBehaviour {

    [Header("Assets")]
    public Sprite gemNotCaptured;
    public Sprite gemPreviouslyCaptured;
    public Sprite gemCaptured;
    public Sprite gemSuper;
    public Sprite bestTimeSprite;
    public Sprite bestRealtimeSprite;
    public Sprite bestJumpsSprite;
    
    [Header("References")]
    public Text titleText;
    public Image worldImage;
    public Text timeText;
    public Image timeImage;
    public Text realTimeText;
    public Image realtimeImage;
    public Text jumpText;
    public Image jumpImage;
    public Image[] gemImages;
    public Image[] challangeImages;
    public Button nextLevelButton;
    public PauseAnimation pauseAnimation;

    private LevelStats _currentStats;
    private LevelStats _previousStats;
    private LevelStats _bestStats;

    public int bestFontSize = 60;

    private void OnEnable() {
        _currentStats = StatsRecorder.currentStats;
        _previousStats = StatsRecorder.previousStats;

        // An incomplete run returns before subscribing, so its texts and icons are left as they
        // are and DoStats never runs. OnDisable still unsubscribes, and removing a handler that
        // was never added has no effect.
        if (!_currentStats.isCompleted) return;
        
        pauseAnimation.OnAppeared += DoStats;

        // Challenge runs are compared against their own saved best record, not the normal one.
        if (CurrentLevel.playType == PlayType.challenge) {
            _bestStats = ProgressLoaderSaver.GetLevelProgress(CurrentLevel.levelInfo).levelStatsChallenge;
        } else {
            _bestStats = ProgressLoaderSaver.GetLevelProgress(CurrentLevel.levelInfo).levelStats;
        }

        worldImage.sprite = ColorManager.instance.GetCurrentSprite("iconComplete");

        var time = TimerManager.TimeToStringShort(_currentStats.time);
        var bestTime = TimerManager.TimeToStringShort(_bestStats.time);
        // The rich text reads "current / best", with a blue slash and the best value in yellow at
        // bestFontSize.
        timeText.text = $"{time}<color=#53B2FF> /</color> <size={bestFontSize}><color=#FDF992>{bestTime}</color></size>";

        var realTime = TimerManager.TimeToStringShort(_currentStats.realtime);
        var bestRealTime = TimerManager.TimeToStringShort(_bestStats.realtime);
        realTimeText.text = $"{realTime}<color=#53B2FF> /</color> <size={bestFontSize}><color=#FDF992>{bestRealTime}</color></size>";

        jumpText.text = $"{_currentStats.jumps}<color=#53B2FF> /</color> <size={bestFontSize}><color=#FDF992>{_bestStats.jumps}</color></size>";

        nextLevelButton.interactable = CurrentLevel.CheckNextLevel();
        nextLevelButton.Select();

        // Requires _previousStats.gems to have at least as many entries as gemImages. Gems this
        // run captures are upgraded later in DoStatsCr.
        for (var i = 0; i < gemImages.Length; i++) {
            if (_previousStats.gems[i]) {
                gemImages[i].sprite = gemPreviouslyCaptured;
            }
        }
    }

    private void OnDisable() {
        pauseAnimation.OnAppeared -= DoStats;
    }

    private void DoStats() {
        StartCoroutine(DoStatsCr());
    }

    private System.Collections.IEnumerator DoStatsCr() {
        if (!_currentStats.isCompleted) yield break;
        
        // One sprite serves every gem captured in this run, and it becomes the super sprite when
        // superGem is set.
        Sprite captureSprite = _currentStats.superGem ? gemSuper : gemCaptured;
        for (int i = 0; i < gemImages.Length; i++) {
            if (_currentStats.gems[i]) {
                yield return new WaitForSeconds(0.18f);
                gemImages[i].sprite = captureSprite;
                gemImages[i].transform.localScale = Vector3.one * 1.6f;
                gemImages[i].transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
                Audio.Event("heart_count");
            }
        }

        // The best-real-time icon appears only when this run's real time matches the saved best to
        // within 0.0001.
        if (Mathf.Abs(_currentStats.realtime - _bestStats.realtime) < 0.0001f) {
            yield return new WaitForSeconds(0.18f);
            realtimeImage.sprite = bestRealtimeSprite;
            realtimeImage.transform.localScale = Vector3.one * 1.6f;
            realtimeImage.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
            Audio.Event("heart_count");
        }

        // This compares against the previous run's jumps, not the best, and needs strictly fewer
        // jumps.
        if (_currentStats.jumps < _previousStats.jumps) {
            yield return new WaitForSeconds(0.18f);
            jumpImage.sprite = bestJumpsSprite;
            jumpImage.transform.localScale = Vector3.one * 1.6f;
            jumpImage.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
            Audio.Event("heart_count");
        }

        if (CurrentLevel.playType == PlayType.challenge) {
            yield return new WaitForSeconds(0.2f);
        }

        // Challenge icons are hidden outside challenge play. In challenge play each one shakes,
        // punches its scale and plays a sound, all at the same time.
        for (int i = 0; i < challangeImages.Length; i++) {
            challangeImages[i].enabled = CurrentLevel.playType == PlayType.challenge;
            if (CurrentLevel.playType == PlayType.challenge) {
                challangeImages[i].transform.DOShakePosition(0.4f, 10, 20, 90, false, true);
                challangeImages[i].transform.DOPunchScale( 0.1f * Vector3.one, 0.2f, 10, 1);
                Audio.Event("ui_var_interact");
            }
        }
    }
}
