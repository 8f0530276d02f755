/*
 * Clicking loads the level-select scene through the shared SceneLoader.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {
    public SceneSO levelSelectScene;
    
    public void Click() {
        SceneLoader.instance.LoadScene(levelSelectScene);
        
    }
}
