/*
 * Shows up to two emoji speech bubbles for a level and hides them again. Awake shrinks both
 * bubbles to zero and disables the canvas. Activate enables the canvas and scales in each bubble
 * whose emoji sequence exists. Deactivate scales both out and disables the canvas at the end.
 * Every tween uses SetUpdate(true), so it runs on unscaled time and still plays when
 * Time.timeScale is 0.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadingEmojisController : MonoBehaviour {
    [Header("Assets")]
    public EmojiSequenceSetSO emojis;

    public Ease inEase;
    public Ease outEase;

    [Header("References")]
    public Image bubble1Image;
    public Image bubble2Image;
    public Image emoji1Image;
    public Image emoji2Image;
    public Canvas canvas;
    
    
    private void Awake() {
        bubble1Image.transform.localScale = Vector3.zero;
        bubble2Image.transform.localScale = Vector3.zero;
        canvas.enabled = false;
    }


    public void Activate(LevelInfo levelInfo) {
        canvas.enabled = true;
        var emoji01 = emojis.GetSequence(levelInfo, true);
        if (emoji01) {
            emoji1Image.sprite = emoji01.emoji;
            bubble1Image.transform.DOScale(1, 0.3f).SetUpdate(true).SetEase(inEase);
            Audio.Event("ui_back");
        }
        var emoji02 = emojis.GetSequence(levelInfo, false);
        if (emoji02) {
            emoji2Image.sprite = emoji02.emoji;
            // A target x scale of -1 mirrors the second bubble horizontally, and it starts 0.2 s
            // after the first.
            bubble2Image.transform.DOScale(new Vector3(-1, 1, 1), 0.3f).SetUpdate(true).SetDelay(0.2f).SetEase(inEase);
        }
    }

    public void Deactivate() {
        bubble1Image.transform.DOScale(0, 0.3f).SetUpdate(true).SetEase(outEase);
        // The canvas is disabled only when the second bubble's delayed tween finishes, which is
        // the later of the two.
        bubble2Image.transform.DOScale(0, 0.3f).SetUpdate(true).SetDelay(0.2f).SetEase(outEase).OnComplete(() => {
            canvas.enabled = false;
        });
    }
}
