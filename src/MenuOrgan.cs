/*
 * Pulses an image's scale forever and keeps the image showing the colour manager's current
 * "iconStats" sprite. The sprite is refreshed on enable, whenever the current level changes, and
 * on every 30th frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MenuOrgan : MonoBehaviour
{
    public Image image;

    private Sequence _sequence;
    public int vibrato = 1;
    public float scalePunch = .1f;
    public float time = .6f;
    public float elasticity = 1;
    void Start()
    {
        _sequence = DOTween.Sequence();

        _sequence.Append(transform.DOPunchScale(scalePunch * Vector3.one, time, vibrato, elasticity));
        // A loop count of -1 repeats the punch sequence indefinitely.
        _sequence.SetLoops(-1);
        _sequence.Play();
    }

    private void OnEnable()
    {
        UpdateSprite();
        CurrentLevel.OnChangeCurrentLevel += UpdateSprite;
    }

    private void OnDisable()
    {
        CurrentLevel.OnChangeCurrentLevel -= UpdateSprite;
    }

    private void Update()
    {
        if (Time.frameCount % 30 == 0) {
            UpdateSprite();
        }
    }

    private void UpdateSprite() 
    {
        image.sprite = ColorManager.instance.GetCurrentSprite("iconStats");
    }
}
