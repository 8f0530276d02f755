/*
 * Each frame, copies the target's horizontal anchored position and keeps this element's own
 * vertical position.
 */
using UnityEngine;

public class MoveBackground : MonoBehaviour{
	public RectTransform myRectTransform;
	public RectTransform targetRectTransform;

	private void Update(){
		myRectTransform.anchoredPosition = new Vector2(targetRectTransform.anchoredPosition.x, myRectTransform.anchoredPosition.y);
	}
}
