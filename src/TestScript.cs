/*
 * Holds a scene reference and two counters, but its Update body is empty, so it does nothing each
 * frame.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class TestScript : MonoBehaviour
{
    public SceneSO settingsSceneSo;

    private float _devTime = 0;

    private int _screenshotCounter = 0;
    
    void Update()
    {
    }
}
