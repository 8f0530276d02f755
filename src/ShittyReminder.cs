/*
 * Singleton hint popup with two kinds of reminder, top and speed, each shown at most twice across
 * all sessions. Awake loads the counts from PlayerPrefs, and each showing saves the new count. The
 * count also picks which localization term to show, so each terms array needs at least two
 * entries. Only one reminder is visible at a time, and the next swipe hides it.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ShittyReminder : MonoBehaviour
{
    public static ShittyReminder instance;
    public string[] localizationTermsTop;
    public string[] localizationTermsSpeed;
    public Sprite y27Top;
    public Sprite y27Speed;

    [Header("References")]
    public Canvas canvas;

    public Localize localizer;
    public Image y27Image;

    bool _isActive;
    int _timesActivatedTop;
    int _timesActivatedSpeed;

    void Awake()
    {
        // The canvas stays hidden until a reminder is activated.
        canvas.enabled = false;
        instance = this;
        ShotManager.OnStartSwipe += HandleStartSwipe;
        _timesActivatedTop = PlayerPrefs.GetInt("reminderTop", 0);
        _timesActivatedSpeed = PlayerPrefs.GetInt("reminderSpeed", 0);
    }

    void HandleStartSwipe()
    {
        if (_isActive)
        {
            Deactivate();
        }
    }

    public void ActivateTop()
    {
        // Example: the first call shows term 0 and saves 1, the second shows term 1 and saves 2,
        // and the third returns here.
        if (_timesActivatedTop >= 2 || _isActive)
        {
            return;
        }

        localizer.SetTerm(localizationTermsTop[_timesActivatedTop]);
        canvas.enabled = true;
        _isActive = true;
        _timesActivatedTop++;
        PlayerPrefs.SetInt("reminderTop", _timesActivatedTop);
        y27Image.sprite = y27Top;
        y27Image.transform.DOPunchScale(.1f * Vector3.one, .2f, 10);
        Audio.Event("ui_message_pre");
    }

    public void ActivateSpeed()
    {
        if (_timesActivatedSpeed >= 2 || _isActive)
        {
            return;
        }

        // Mirrors ActivateTop, using the speed terms, counter and sprite.
        localizer.SetTerm(localizationTermsSpeed[_timesActivatedSpeed]);
        canvas.enabled = true;
        _isActive = true;
        _timesActivatedSpeed++;
        PlayerPrefs.SetInt("reminderSpeed", _timesActivatedSpeed);
        y27Image.sprite = y27Speed;
        y27Image.transform.DOPunchScale(.1f * Vector3.one, .2f, 10);
        Audio.Event("ui_message_pre");
    }

    public void Deactivate()
    {
        canvas.enabled = false;
        _isActive = false;
    }
}
