/*
 * Picks and runs the tutorial for a level and owns the message popups it sends. Awake indexes the
 * tutorial prefabs by their LevelTutorial levelInfo. StartTutorial instantiates the matching
 * prefab, hands it this manager through Init, and starts it once the camera stops zooming.
 * Tutorials call SendMessage to spawn TutorialMessage objects, which are tracked until EndTutorial
 * or ClearMessages closes them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    [Header("References")]
    public Transform messageParent;

    [Header("Assets")]
    public GameObject[] tutorialPrefabs;
    public GameObject messagePrefab;

    Dictionary<LevelInfo, GameObject> _tutorialPrefabDictionary = new Dictionary<LevelInfo, GameObject>();
    List<TutorialMessage> _messages = new List<TutorialMessage>();
    
    LevelTutorial _currentLevelTutorial;

    void Awake()
    {
        foreach (var tutorialPrefab in tutorialPrefabs)
        {
            if (tutorialPrefab)
            {
                // Null entries are skipped. Each prefab must carry a LevelTutorial, and two
                // prefabs with the same levelInfo make Dictionary.Add throw.
                _tutorialPrefabDictionary.Add(tutorialPrefab.GetComponent<LevelTutorial>().levelInfo, tutorialPrefab);
            }
        }
    }

    public void StartTutorial(LevelInfo levelInfo)
    {
        // A level with no tutorial leaves tutorialPrefab null, so nothing happens.
        _tutorialPrefabDictionary.TryGetValue(levelInfo, out var tutorialPrefab);
        if (tutorialPrefab)
        {
            ShowTutorial();
            _currentLevelTutorial = Instantiate(tutorialPrefab, transform).GetComponent<LevelTutorial>();
            _currentLevelTutorial.Init(this);
            StartCoroutine(StartTutorialOnEndZoom());
        }
    }

    IEnumerator StartTutorialOnEndZoom()
    {
        // Checks every frame until the camera's zoom ends.
        yield return new WaitUntil(() => !CameraManager.instance.isZooming);
        
        _currentLevelTutorial.StartTutorial();
    }

    public void EndTutorial()
    {
        if (_currentLevelTutorial)
        {
            // Also cancels a pending StartTutorialOnEndZoom, so a tutorial ended during the zoom
            // never starts.
            StopAllCoroutines();
            ClearMessages();
            _currentLevelTutorial.EndTutorial();
            _currentLevelTutorial = null;
        }
    }

    public void SendMessage(TutorialMessageSO message)
    {
        var tm =
            Instantiate(messagePrefab, messageParent).GetComponent<TutorialMessage>();
        tm.Initialize(message);
        _messages.Add(tm);
    }

    public void ClearMessages()
    {
        foreach (var message in _messages)
        {
            message.Close();
        }
        // Closed messages destroy themselves, so the list is emptied to drop the dead references.
        _messages.Clear();
    }

    public void ShowTutorial()
    {
    }

    public void HideTutorial()
    {
        
    }
}
