/*
 * Goes back through the scene loader once, on the first frame this object's world x lies between
 * zero and 30% of the screen width.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwipeToNextLevel : MonoBehaviour{
	private bool _isTriggered;

	private void Update(){
		if (!_isTriggered){
			if (transform.position.x > 0){
				if (transform.position.x < Screen.width*0.3f){
					_isTriggered = true;
					SceneLoader.instance.Back(false);
				}
			}
		}
	}
}
