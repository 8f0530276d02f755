/*
 * Drives a page-turning comic book. Awake spawns one pooled Page per frame of the chosen comic,
 * plus a closing page, and Start collects them to decide which pages are loaded. Each frame, the
 * current page's state is mirrored into the book state, and then mouse drags or the horizontal
 * axis are turned into a page index and a smoothed fractional transition. Every Page reads
 * transition minus its own index.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Book : MonoBehaviour {

    [Header("Parameters")]
    public float transition;
    [Range(-1,1)]
    public float animatedTransition;
    public float velocityThreshold;
    public float transitionSpeedSoundFactor;
    
    [Header("Assets")]
    public ComicStripSO backupComic;
    
    [Header("References")]
    public GameObject pagePrefab;
    public GameObject pageToNextPrefab;
    
    public enum State {
        inactive,
        flippable,
        flipMeNow
    }
    public static event Action<ComicStripSO> OnLoad;
    public ComicStripSO currentComic { get; private set; }

    // Book manager
    private Page[] _pages;
    private int _pageNumberInt;
    private bool _isPageGrabbed;
    private float _target;
    private List<float> _lastDragPositions;
    private int _numberOfPages;
    private Animator _animator;
    private State _state;
    private float _pageGrabOffset;
    private float _transitionSpeed;
    private float _lastPageTurnTime;

    private Rewired.Player _player;

	private void Awake ()
	{
        _animator = GetComponent<Animator>();
        _player = Rewired.ReInput.players.GetPlayer(0);
	    // The comic chosen through ComicLoader wins; backupComic is used only when none is set.
	    if (ComicLoader.currentComic)
	    {
	        LoadComic(ComicLoader.currentComic);
	    }
	    else
	    {
	        LoadComic(backupComic);
	    }

	    // When the last active controller is a joystick whose hardware type matches the GUID
	    // below, horizontal input is inverted for this book's lifetime.
	    var joystickController = AppleTvControllerManager.instance.lastActiveController as Rewired.Joystick;
	    var isSiriRemote = (joystickController != null) && joystickController.hardwareTypeGuid.Equals(new Guid("bc043dba-df07-4135-929c-5b4398d29579"));
        _invertControls = isSiriRemote;
        

        // Awake must set the start page because Start reads _pageNumberInt to choose which pages
        // to load.
        SetStartPage(0);
	}

    private void LoadComic(ComicStripSO comic)
    {
        currentComic = comic;
        foreach (var comicFrameSo in comic.frames)
        {
            var page = SimplePool.Spawn(pagePrefab, Vector3.zero, Quaternion.identity).GetComponent<Page>();
            page.transform.SetParent(transform);
            page.Init(comicFrameSo);
        }
        
        var pageToNext = SimplePool.Spawn(pageToNextPrefab, Vector3.zero, Quaternion.identity).GetComponent<Page>();
        pageToNext.transform.SetParent(transform);
        pageToNext.Init(comic.lastFrame);

        OnLoad?.Invoke(comic);
    }

    private void SetStartPage(int startPage) {
        _pageNumberInt = startPage;

        _target = startPage;
        transition = startPage;
    }


    void Start ()
	{
        _pages = GetComponentsInChildren<Page>();
        _numberOfPages = _pages.Length;
        _lastDragPositions = new List<float>();

        SetState(_pages[_pageNumberInt].initialBookState);

        // Only the current page is loaded and shown, and the next one is loaded; every other page
        // starts hidden.
        for (int i = 0; i < _pages.Length; i++)
        {
            var page = _pages[i];

            if (i == _pageNumberInt)
            {
                page.ReadyPage(true, true);
            }
            else if (i == _pageNumberInt + 1)
            {
                page.ReadyPage();
            }
            else
            {
                page.SetView(false);
            }
        }
	}

    void Update()
    {
        UpdateState();
        UpdatePageTurn();
    }

    /// <summary>
    /// Only the flippable and flipMeNow page states are mirrored into the book; offView and inView
    /// leave the book state as it is.
    /// </summary>
    private void UpdateState()
    {
        switch (_pages[_pageNumberInt].state)
        {
            case Page.State.offView:
                break;
            case Page.State.inView:
                break;
            case Page.State.flippable:
                if (_state != State.flippable)
                {
                    SetState(State.flippable);
                }
                break;
            case Page.State.flipMeNow:
                if (_state != State.flipMeNow)
                {
                    SetState(State.flipMeNow);
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void UpdatePageTurn()
    {
        var mouseX = Mathf.Clamp01(Input.mousePosition.x / Screen.width);

        // _pageGrabOffset is set at grab time to 1 - mouseX, so dragPosition starts at 1 and falls
        // as the mouse moves left.
        var dragPosition = mouseX + _pageGrabOffset;

        if (Input.GetMouseButtonDown(0) && _state != State.inactive && _pageNumberInt != _pages.Length - 1)
        {
            _isPageGrabbed = true;
            _pageGrabOffset = 1 - mouseX;
            dragPosition = mouseX + _pageGrabOffset;
            
            Audio.Event("i_flip_page_loop_start");
            
        }
        else if (Input.GetMouseButtonUp(0) && _isPageGrabbed)
        {
            //  Take last few positions into account

            int c = _lastDragPositions.Count - 1;
            // This is the average change per frame over the stored positions; a positive value
            // means the mouse moved right.
            var speed = 0f;
            for (int i = 1; i <= c; i++)
            {
                speed += _lastDragPositions[i] - _lastDragPositions[i - 1];
            }
            speed /= c;

            var formerPageNumber = _pageNumberInt;
            // A flick faster than velocityThreshold turns one page: back when moving right,
            // forward when moving left. A slower release turns forward only if dragPosition ended
            // below 0.5, and then plays the hint animation unless the resulting page is the last.
            if (Mathf.Abs(speed) > velocityThreshold)
            {
                
                if (speed > velocityThreshold)
                {
                    _pageNumberInt--;
                }
                else if (speed < -velocityThreshold)
                {
                    
                    _pageNumberInt++;
                }
            }
            else
            {
                // For example, a grab at mouseX 0.8 gives an offset of 0.2; releasing slowly at
                // 0.2 gives dragPosition 0.4, so the page advances.
                _pageNumberInt += dragPosition - 0.5f < 0 ? 1 : 0;
                if (_pageNumberInt != _numberOfPages - 1)
                {
                    _animator.Play("hint");
                }
            }
            // Clamping keeps the index on a real page, so a flick back on page 0 changes nothing
            // and no turn sound plays.
            _pageNumberInt = Mathf.Clamp(_pageNumberInt, 0, _numberOfPages - 1);
            if (formerPageNumber != _pageNumberInt)
            {
                SwitchPage(formerPageNumber);
                
                if (_pageNumberInt - formerPageNumber == 1)
                {
                    Audio.Event("i_flip_page_next");
                }
                else if (_pageNumberInt - formerPageNumber == -1)
                {
                    Audio.Event("i_flip_page_previous");
                }
            }
            
            Audio.Event("i_flip_page_loop_stop");
            _target = _pageNumberInt;

            _isPageGrabbed = false;
            _lastDragPositions.Clear();
        }

        if (_isPageGrabbed)
        {
            // While the page is held, the target follows the finger: dragPosition 1 keeps the
            // current page and 0 means one page further.
            _target = 1 - dragPosition + _pageNumberInt;
        }

        // Lets the view overshoot by half a page past either end.
        _target = Mathf.Clamp(_target, -0.5f, _numberOfPages - 0.5f);

        if (!_isPageGrabbed)
        {
            // A released page eases 10% of the way per frame; a held page follows at 90%, so the
            // drag feels direct.
            transition = Mathf.Lerp(transition, _target + animatedTransition, 0.1f);
        }
        else
        {
            transition = Mathf.Lerp(transition, _target + animatedTransition, 0.9f);
        }
        
        for (int i = 0; i < _pages.Length; i++)
        {
            var page = _pages[i];
            // Each page sees the transition relative to its own index: on page 2 with transition
            // 2.3, page 2 gets 0.3 and page 3 gets -0.7.
            page.transition = -i + transition;
            var pos = page.transform.localPosition;
            // Depth grows with the square of the distance from the transition, so the page at the
            // transition gets the smallest z, -0.1.
            pos.z = (transition - i) * (transition - i) - 0.1f;
            page.transform.localPosition = pos;
        }

        if (_isPageGrabbed)
        {
            //  Track the current velocity (across the screen)

            _lastDragPositions.Add(dragPosition);
            if (_lastDragPositions.Count > 10)
            {
                _lastDragPositions.RemoveAt(0);
            }

            //  At least two positions recorded

            if (_lastDragPositions.Count > 1)
            {
                float average = 0;
                for (int i = 1; i < _lastDragPositions.Count; i++)
                {
                    average += _lastDragPositions[i] - _lastDragPositions[i - 1];
                }

                average /= (_lastDragPositions.Count - 1);
                _transitionSpeed = Mathf.Abs(average);
                Audio.Rtpc("rtpc_comic_drag_velocity", _transitionSpeed * transitionSpeedSoundFactor);
            }

            
        }

        var playerHorizontalAxis = _invertControls ? -_player.GetAxisRaw("X") : _player.GetAxisRaw("X");

        // A stick turn needs more than 0.3 on the axis, 0.4 s of unscaled time since the last
        // turn, an active book and a page to move to.
        if (playerHorizontalAxis > .3f && Time.unscaledTime - _lastPageTurnTime > 0.4f && _state != State.inactive && _pageNumberInt != _pages.Length - 1)
        {
            FlipToNextPage();
        }
        else if (playerHorizontalAxis < -.3f && Time.unscaledTime - _lastPageTurnTime > 0.4f && _state != State.inactive && _pageNumberInt != 0)
        {
            FlipToPreviousPage();
        }
    }

    private void SwitchPage(int formerPageNumber)
    {
        // Applies the new page's initial book state, shows that page and loads the one after it.
        SetState(_pages[_pageNumberInt].initialBookState);
        _pages[_pageNumberInt].SetView(true);
        if (_pages.Length > _pageNumberInt + 1)
        {
            _pages[_pageNumberInt + 1].ReadyPage();
        }
    }

	public void SetState(State s) {
		_state = s;
        // The animator's "next" flag is raised only in flipMeNow.
        if (s == State.flipMeNow)
        {   
            _animator.SetBool("next", true);
        }
        else
        {
            _animator.SetBool("next", false);
        }
        
	}

    public void ActivateFlippable()
    {
        SetState(State.flipMeNow);
        _pages[_pageNumberInt].SetState(Page.State.flipMeNow);
    }

    public void FlipToNextPage()
    {
        if (_pageNumberInt == _numberOfPages - 1)
        {
            return;
        }
        
        Audio.Event("i_flip_page_next");
        _pageNumberInt++;

        SwitchPage(_pageNumberInt -1);

        // Setting the target rather than transition lets the page ease over during the next
        // frames; the timestamp feeds the stick cooldown.
        _target = _pageNumberInt;
        _lastPageTurnTime = Time.unscaledTime;
    }

    public void FlipToPreviousPage()
    {
        if (_pageNumberInt == 0)
        {
            return;
        }
        
        Audio.Event("i_flip_page_previous");
        _pageNumberInt--;

        SwitchPage(_pageNumberInt + 1);

        _target = _pageNumberInt;
        _lastPageTurnTime = Time.unscaledTime;
    }

    public void DespawnPages()
    {
        // The loop runs backward because reparenting to the prewarmer removes each child from this
        // transform, which would shift forward indices.
        for (int index = transform.childCount - 1; index >= 0; index--)
        {
            var child = transform.GetChild(index);
            child.SetParent(Prewarmer.instance.transform);
            SimplePool.Despawn(child.gameObject);
        }
    }

    private bool _invertControls;
}
