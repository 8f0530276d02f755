/*
 * Button for one save slot that turns into a clear button when held. A short press selects the
 * slot and deselects every other enabled slot button through a shared static list. Holding longer
 * than timeToTransform, or pressing the "B" action while this button is focused, swaps in the
 * clear button. While it is transformed, the second mouse or controller button release swaps back.
 * Scale tweens give feedback for press, release and highlight.
 */
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SaveFileButton : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler, IPointerClickHandler
{
	/// <summary>
	/// While this is false, Choose does nothing and the log calls are skipped.
	/// </summary>
	private static readonly bool DEBUG = false;
	
    public Button button;
    public int saveFile;
    public float timeToTransform;
    
	[Header("Animation")]
	public float pushScale;
	public float pushAniTime;
	public Ease pushEase;
	
	public float transformScale;
	public float transformAniTime;
	public Ease transformEase;
	
	public float releaseAniTime;
	public Ease relEase;
	
	public Image selectedImage;
	public Color selectColor;
	public Button clearButton;

	
	private float _pointerDownTime;
	
	private bool _isSelected;
	private bool _isTransformed;
	private bool _isPressed;
	private int _trashCounter;
	
	/// <summary>
	/// Holds only enabled buttons; OnEnable and OnDisable keep it in step so that Select reaches
	/// exactly the visible slots.
	/// </summary>
	private static List<SaveFileButton> saveFileButtons = new List<SaveFileButton>();
	
    private void OnEnable() {
	    saveFileButtons.Add(this);
	    // Shows the highlight at once if this slot is already the current save file.
	    Highlight(ProgressLoaderSaver.currentSaveFile == saveFile);
    }

    private void OnDisable() {
	    saveFileButtons.Remove(this);
    }

    public void Choose() {
	    if (DEBUG)
		    ProgressLoaderSaver.SetSaveFile(saveFile);
    }
    
    public void OnPointerClick(PointerEventData eventData) {
		if (DEBUG)
			Debug.Log("Pointer Click");

		_isPressed = false;

		// A click selects the slot only if the press was shorter than timeToTransform; a longer
		// hold has already been turned into the transform by Update.
		if (Time.unscaledTime - _pointerDownTime < timeToTransform) {
			Select();
		}
		transform.DOKill();
		transform.DOScale(1, releaseAniTime).SetEase(relEase);
    }

    public void OnPointerDown(PointerEventData eventData) {

	    if (DEBUG)
		    Debug.Log("Pointer Down");
		_pointerDownTime = Time.unscaledTime;
		_isPressed = true;
		transform.DOKill();
		
		transform.DOScale(pushScale, pushAniTime).SetEase(pushEase);

    }

    public void OnPointerExit(PointerEventData eventData) {
	    if (DEBUG)
			Debug.Log("Pointer Exit");		
	    if (_isPressed) {
		    _isPressed = false;
		    transform.DOKill();
		    transform.DOScale(1, releaseAniTime).SetEase(relEase);

	    }
    }

    public void OnPointerUp(PointerEventData eventData) {
	    if (DEBUG)
		    Debug.Log("Pointer Up");
	    _isPressed = false;
	    transform.DOKill();
	    transform.DOScale(1, releaseAniTime).SetEase(relEase);
    }

    public void Select() {
        

	    foreach (var sFileButton in saveFileButtons)
		    sFileButton.DeSelect();

		ProgressLoaderSaver.SetSaveFile(saveFile);
		Highlight(true);
		_isSelected = true;
        
        Audio.Event("ui_select_general");
    }

	private void DeSelect() {
		_isSelected = false;

		Highlight(false);
	}
	
	
	private void Highlight(bool doIt) {

		// The punch plays only when a joystick was the last controller used; scale is reset to 1
		// first so that repeated punches don't stack.
		if (doIt && ReInput.controllers.GetLastActiveControllerType() == ControllerType.Joystick) {
			transform.DOKill();
			transform.localScale = Vector3.one;
			transform.DOPunchScale(Vector3.one * .1f, .2f, 10);
		}
		
		selectedImage.DOKill();
		selectedImage.color = doIt ? selectColor : Color.white;
	}
	
    

    private void Update() {
	    if (!_isTransformed && _isPressed && Time.unscaledTime - _pointerDownTime > timeToTransform) {
		    TransformButton(true);
	    }
	    
	    if(button.gameObject == EventSystem.current.currentSelectedGameObject && !_isTransformed) {
		    if (ReInput.players.GetPlayer(0).GetButtonDown("B")) {
			    TransformButton(true);
		    }
	    }

	    if (_isTransformed) {
		    // The first release after transforming is only counted, because the hold that caused
		    // the transform ends with one; the second release reverts the button and resets the
		    // counter.
		    if (Input.GetMouseButtonUp(0) || ReInput.controllers.GetAnyButtonUp()) {
			    _trashCounter++;

			    if (_trashCounter > 1) {
				    TransformButton(false);
				    _trashCounter = 0;
			    }
		    }
	    }
    }

    public void ClearSaveFile() 
    {
	    ProgressLoaderSaver.ClearSaveFile(saveFile);
	    selectedImage.color = Color.red;
	    // Flashes red, then fades over one second back to the selected or the normal colour.
	    selectedImage.DOColor(_isSelected ? selectColor : Color.white, 1);
    }
    
    private void TransformButton(bool toClear) {
	    _isTransformed = toClear;
	    clearButton.gameObject.SetActive(toClear);
	    button.gameObject.SetActive(!toClear);
	   
		if (toClear) {
			transform.DOKill();
			transform.DOScale(transformScale, transformAniTime).SetEase(transformEase);
			clearButton.Select();
		}
		else {
			transform.DOKill();
			transform.DOScale(1, transformAniTime).SetEase(transformEase);
			// Moves focus back to the slot button only if the clear button still holds it.
			if (EventSystem.current.currentSelectedGameObject == clearButton.gameObject)
				button.Select();
		}
    }

	/// <summary>
	/// Controller entry point: clears the save file when the button is transformed and selects the
	/// slot otherwise.
	/// </summary>
	public void ControllerPress() {
		if (_isTransformed) {
			ClearSaveFile();
		}
		else {
			Select();
		}
	}
}
