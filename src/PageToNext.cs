/*
 * Once per enable, exits the current in-scene comic on the first frame this object's local z drops
 * below zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PageToNext : MonoBehaviour{
	private bool _isTriggered;

	private void OnEnable(){
		_isTriggered = false;
	}

	private void Update(){
		if (!_isTriggered){
			if (transform.localPosition.z < 0){
				_isTriggered = true;
				((InSceneComic)SceneBehaviour.current.inScene).ExitComic();
			}
		}
	}
}
