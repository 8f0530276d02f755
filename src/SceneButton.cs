using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class SceneButton : MonoBehaviour
{
    public SceneSO gotoScene;
    public int goUpSceneHierarchy;

    public bool doesSetLevel;
    public LevelInfo levelInfo;

    public bool doesSetPlayType;
    public PlayType playType;
    
    public bool doesSetLevelSlice;
    public LevelSlice levelSlice;
    
    public bool doTransition;
    public string triggerAudioEvent;
    public bool stopMusic;
    public bool triggerOnEscape;
    public bool triggerOnEscapeAndroidOnly;
    public bool triggerOnPause;
    public bool pauseOnTrigger;
    public string triggerOnButton;
    public string triggerOnButton2;
    public CanvasGroup canvasGroupDependent;
    public SceneSO onlyClickableInThisScene;
    public Button dependentOnButtonInteractable;
    private Player _player;

    private void Awake()
    {
        _player = ReInput.players.GetPlayer(0);
    }

    public void Click()
    {
        if(onlyClickableInThisScene)
            if (SceneBehaviour.current.mySceneSO != onlyClickableInThisScene)
                return;
        
        if(SceneLoader.instance.isWorking)
            return;
        
        if(TransitionCanvas.instance.isWorking)
            return;

        if (canvasGroupDependent)
            if (!canvasGroupDependent.interactable)
                return;
        
        if(dependentOnButtonInteractable)
            if (!dependentOnButtonInteractable.interactable)
                return;

        if (doesSetLevel)
            CurrentLevel.SetLevel(levelInfo);

        if (doesSetPlayType)
            CurrentLevel.playType = playType;
        
        if (doesSetLevelSlice)
            CurrentLevel.SetLevelSlice(levelSlice);

        Audio.Event("ui_pop_up");
        transform.DOPunchScale(-0.1f * Vector3.one, 0.2f, 3, 0f).SetUpdate(true);

        if (triggerAudioEvent != string.Empty)
            Audio.Event(triggerAudioEvent);

        if(stopMusic)
            Audio.SetMusic(false);

        if(pauseOnTrigger)
            if(ShotTimeManager.instance)
                ShotTimeManager.instance.StartStopTime(true);

        if (gotoScene)
            SceneLoader.instance.LoadScene(gotoScene, doTransition);
        else if (goUpSceneHierarchy > 0)
        {
            var sceneSO = SceneBehaviour.current.GetSuperScene(goUpSceneHierarchy);
            if(sceneSO)
                SceneLoader.instance.LoadScene(sceneSO, doTransition);
        }
    }

    private void Update()
    {
#if UNITY_ANDROID
        if (triggerOnEscapeAndroidOnly && Input.GetKeyDown(KeyCode.Escape))
        {
            if (!canvasGroupDependent || canvasGroupDependent.interactable)
                Click();
        }
        else
#endif
        if (triggerOnEscape && Input.GetKeyDown(KeyCode.Escape))
        {
            if (!canvasGroupDependent || canvasGroupDependent.interactable)
                Click();
        }
        
        if (triggerOnButton != string.Empty && _player.GetButtonDown(triggerOnButton))
        {
            if (!canvasGroupDependent || canvasGroupDependent.interactable)
                Click();
        }
        
        if (triggerOnButton2 != string.Empty && _player.GetButtonDown(triggerOnButton2))
        {
            if (!canvasGroupDependent || canvasGroupDependent.interactable)
                Click();
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if(!triggerOnPause)
            return;
        if (pauseStatus)
            Click();
    }
}
