/*
 * Handles mouse-driven editing of the current level section. A single delegate holds the active
 * per-frame action, chosen by state and block type: placing a block type, erasing blocks or water,
 * or dragging a selected background element. In block and erase states, the action runs only while
 * the cursor is over the canvas layer and the left button is held or just released. In background
 * state, it runs every frame. The rotation for new blocks is tracked here and broadcast to
 * listeners.
 */
using System;
using UnityEngine;

public class LevelEditor : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened editor is the one used.
    /// </summary>
    public static LevelEditor instance;

    /// <summary>
    /// Raised with true when the editor object is enabled and false when it is disabled, for
    /// example when test play hides it.
    /// </summary>
    public static event Action<bool> OnEditMode;
    
    public LayerMask blockLayer;
    public LayerMask waterLayer;
    public LayerMask groundLayer;
    public LayerMask canvasLayer;

    public float bgRotateSpeed = 10;
    
    [Header("References")]
    public GameObject toolsPanel;
    public GameObject backgroundPanel;
    public LevelGenerator levelGenerator;
    public BgHighlighter bgHighlighter;
    
    private State _state;
    private BlockType _selectedBlockType;
    /// <summary>
    /// The current per-frame action. SetState, SetBlockType and the background selection methods
    /// replace it.
    /// </summary>
    private Action _UpdateAction;
    private Vector2 _worldPos;
    /// <summary>
    /// Rotation in degrees applied to newly placed blocks.
    /// </summary>
    private float _rotation;
    /// <summary>
    /// Updated from LevelGenerator's new-section event. Placement and saving use this field, while
    /// removals go through levelGenerator.currentSection.
    /// </summary>
    private LevelSection _section;
    private BackgroundElement _selectedBackgroundElement;
    /// <summary>
    /// Screen-space mouse position from the previous drag frame.
    /// </summary>
    private Vector2 _dragLastFramePosition;

    public static event Action<float> OnRotate;
    
    private void Awake()
    {
        instance = this;
        // The block type is set before the state, because SetState(block) reapplies the stored
        // type's action.
        SetBlockType(BlockType.regular);
        SetState(State.block);
        LevelGenerator.OnNewSection += HandleNewSection;
    }

    private void OnDestroy()
    {
        LevelGenerator.OnNewSection -= HandleNewSection;
    }

    void HandleNewSection(LevelSection newSection)
    {
        _section = newSection;
    }

    private void OnEnable()
    {
        OnEditMode?.Invoke(true);
    }

    private void OnDisable()
    {
        OnEditMode?.Invoke(false);
    }

    void Update()
    {
        if (_state == State.background)
        {
            // Background actions read the mouse themselves, so no canvas or button check applies.
            _UpdateAction?.Invoke();
            return;
        }
        
        // Uses Camera.main here, while background dragging uses CameraManager's camera.
        _worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // Clicks outside the canvas collider do nothing.
        if (!CheckCanvas(_worldPos))
        {
            return;
        }
        
        // Including button-up gives one last call on the release frame. Holding the button places
        // or erases continuously as the cursor moves.
        if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            _UpdateAction?.Invoke();
        }
    }

    public void SetState(State newState)
    {
        // All panels are hidden and the highlight cleared first, then only the panel for the new
        // state is reopened.
        toolsPanel.SetActive(false);
        backgroundPanel.SetActive(false);
        bgHighlighter.SetElement(null);
        
        _state = newState;
        
        Debug.Log("state: " + newState);
        
        switch (_state)
        {
            case State.block:
                // Reapplying the stored type restores its placement action after erase or
                // background mode.
                SetBlockType(_selectedBlockType);
                toolsPanel.SetActive(true);
                break;
            
            case State.erase:
                _UpdateAction = RemoveBlockUpdate;
                toolsPanel.SetActive(true);
                break;
            
            case State.eraseWater:
                _UpdateAction = RemoveWaterUpdate;
                toolsPanel.SetActive(true);
                break;
            
            case State.background:
                // No action runs until an element is selected from the background tools.
                _UpdateAction = null;
                backgroundPanel.SetActive(true);
                break;
        }
    }

    public void SetBlockType(BlockType newBlockType)
    {
        _selectedBlockType = newBlockType;
        Debug.Log("blockType: " + newBlockType);
        
        switch (_selectedBlockType)
        {
            case BlockType.regular:
                _UpdateAction = PlaceRegularUpdate;
                break;
            
            case BlockType.deadly:
                _UpdateAction = PlaceDeadlyUpdate;
                break;
            
            case BlockType.start:
                _UpdateAction = PlaceStartUpdate;
                break;
            
            case BlockType.end:
                _UpdateAction = PlaceEndUpdate;
                break;
            
            case BlockType.valuable:
                _UpdateAction = PlaceValuableUpdate;
                break;
            
            case BlockType.power:
                _UpdateAction = PlacePowerUpdate;
                break;
            
            case BlockType.pinwheel:
                _UpdateAction = PlacePinwheelUpdate;
                break;
            
            case BlockType.deadlyTravel:
                _UpdateAction = PlaceDeadlyTravelUpdate;
                break;
            
            case BlockType.key:
                _UpdateAction = PlaceKeyUpdate;
                break;
            
            case BlockType.keyBlock:
                _UpdateAction = PlaceKeyBlockUpdate;
                break;
            
            case BlockType.vanishBlock:
                _UpdateAction = PlaceVanishBlockUpdate;
                break;
            
            case BlockType.upBlock:
                _UpdateAction = PlaceUpBlockUpdate;
                break;
                
            case BlockType.water:
            // Water and current share water placement, which checks water and ground instead of
            // blocks.
            case BlockType.current:
                _UpdateAction = PlaceWaterUpdate;
                break;
            
            // Any other type uses generic placement with the stored type.
            default:
                _UpdateAction = PlaceUpdate;
                break;
        }
    }

    public void ToggleMode()
    {
        if (_state == State.background)
        {
            SetState(State.block);
        }
        else
        {
            SetState(State.background);
        }
    }

    public void Rotate90()
    {
        // Steps the rotation 0, -90, -180, -270, then back to 0. The C# remainder keeps the sign,
        // so the angle stays within (-360, 0].
        SetRotation((_rotation - 90f) % 360);
    }

    public void SaveToFile()
    {
        // Saves the section last announced by LevelGenerator.
        _section.blueprint.SaveToFile();
    }

    public void SwitchLevel(bool doIncrement)
    {
        // Removes the current section before the level index changes, then builds the new current
        // level.
        levelGenerator.RemoveCurrentSection();
        if (doIncrement)
        {
            CurrentLevel.NextLevel();
        }
        else
        {
            CurrentLevel.PreviousLevel();
        }
        levelGenerator.BuildCurrentSection();
    }
    
    void SetRotation(float angle)
    {
        _rotation = angle;
        // Listeners such as the rotate buttons mirror this angle.
        OnRotate?.Invoke(angle);
    }

    /// <summary>
    /// Returns the first collider on blockLayer at the point, or null when empty. The three checks
    /// below do the same for their layers.
    /// </summary>
    Collider2D CheckOverlap(Vector2 worldPosition)
    {
        return Physics2D.OverlapPoint(worldPosition, blockLayer);
    }
    
    Collider2D CheckOverlapWater(Vector2 worldPosition)
    {
        return Physics2D.OverlapPoint(worldPosition, waterLayer);
    }

    Collider2D CheckOverlapGround(Vector2 worldPosition)
    {
        return Physics2D.OverlapPoint(worldPosition, groundLayer);
    }

    /// <summary>
    /// Block editing acts only when the point is over the canvas layer.
    /// </summary>
    Collider2D CheckCanvas(Vector2 worldPosition)
    {
        return Physics2D.OverlapPoint(worldPosition, canvasLayer);
    }

    void PlaceBlock(BlockType type)
    {
        // Occupied cells are skipped, so dragging over existing blocks adds no duplicates.
        if (!CheckOverlap(_worldPos))
        {
            // Snaps to the cell centre: (2.7, -0.3) becomes (2.5, -0.5).
            _worldPos.x = Mathf.Floor(_worldPos.x) + 0.5f;
            _worldPos.y = Mathf.Floor(_worldPos.y) + 0.5f;
            _section.AddBlock(type, _worldPos, _rotation);
        }
    }

    void PlaceBlockWater(BlockType type)
    {
        // Water may not overlap water or ground, but it may overlap other blocks.
        if (!CheckOverlapWater(_worldPos) && !CheckOverlapGround(_worldPos))
        {
            _worldPos.x = Mathf.Floor(_worldPos.x) + 0.5f;
            _worldPos.y = Mathf.Floor(_worldPos.y) + 0.5f;
            _section.AddBlock(type, _worldPos, _rotation);
        }
    }

    void PlaceRegularUpdate()
    {
        PlaceBlock(BlockType.regular);
    }

    void PlaceDeadlyUpdate()
    {
        PlaceBlock(BlockType.deadly);
    }

    void PlaceStartUpdate()
    {
        // Keeps a single start tile: the existing one is removed before placing on a free cell, so
        // each click there moves it.
        var prevBlock = _section.blueprint.GetTileOfType(BlockType.start);
        if (prevBlock != null && !CheckOverlap(_worldPos))
            levelGenerator.currentSection.RemoveBlock(prevBlock);
        PlaceBlock(BlockType.start);
    }

    void PlaceEndUpdate()
    {
        // Same as start: only one end tile is kept.
        var prevBlock = _section.blueprint.GetTileOfType(BlockType.end);
        if (prevBlock != null && !CheckOverlap(_worldPos))
            levelGenerator.currentSection.RemoveBlock(prevBlock);
        PlaceBlock(BlockType.end);
    }

    void PlacePowerUpdate()
    {
        PlaceBlock(BlockType.power);
    }

    void PlaceValuableUpdate()
    {
        PlaceBlock(BlockType.valuable);
    }
    
    void RemoveBlockUpdate()
    {
        var overlap = CheckOverlap(_worldPos);
        if (overlap)
        {
            // The hit collider may be on a child of the block, so the parent one level up is
            // checked too.
            var block = overlap.GetComponent<SBlock>();
            if (!block)
            {
                block = overlap.transform.parent.GetComponent<SBlock>();
            }
            levelGenerator.currentSection.RemoveBlock(block);
        }
    }
    
    void RemoveWaterUpdate()
    {
        var overlap = CheckOverlapWater(_worldPos);
        if (overlap)
        {
            // Same parent fallback as block removal, applied to water colliders.
            var block = overlap.GetComponent<SBlock>();
            if (!block)
            {
                block = overlap.transform.parent.GetComponent<SBlock>();
            }
            levelGenerator.currentSection.RemoveBlock(block);
        }
    }

    void PlacePinwheelUpdate()
    {
        PlaceBlock(BlockType.pinwheel);
    }

    void PlaceDeadlyTravelUpdate()
    {
        PlaceBlock(BlockType.deadlyTravel);
    }

    void PlaceKeyUpdate()
    {
        PlaceBlock(BlockType.key);
    }

    void PlaceKeyBlockUpdate()
    {
        PlaceBlock(BlockType.keyBlock);
    }

    void PlaceVanishBlockUpdate()
    {
        PlaceBlock(BlockType.vanishBlock);
    }
    
    void PlaceUpBlockUpdate()
    {
        PlaceBlock(BlockType.upBlock);
    }

    void PlaceWaterUpdate()
    {
        // Passes the stored type, so either water or current is placed as selected.
        PlaceBlockWater(_selectedBlockType);
    }

    void PlaceUpdate()
    {
        PlaceBlock(_selectedBlockType);
    }

    void BackgroundUpdateRotate()
    {
        if (!_selectedBackgroundElement)
        {
            return;
        }
        
        // The press frame only records the start point, so the first drag frame measures from it.
        if (Input.GetMouseButtonDown(0))
        {
            _dragLastFramePosition = Input.mousePosition;
            return;
        }
        else if (Input.GetMouseButton(0))
        {
            // Screen positions are converted to world units, so drag distance does not depend on
            // resolution.
            var dragChange2 = (Vector2) (CameraManager.instance.cam.ScreenToWorldPoint(Input.mousePosition) -
                                         CameraManager.instance.cam.ScreenToWorldPoint(_dragLastFramePosition));
            // Only vertical drag rotates: dragging up 0.5 world units at speed 10 passes 5.
            _selectedBackgroundElement.Rotate(bgRotateSpeed * dragChange2.y);
            _dragLastFramePosition = Input.mousePosition;
        }
    }
    
    void BackgroundUpdateTranslate()
    {
        if (!_selectedBackgroundElement)
        {
            return;
        }
        
        if (Input.GetMouseButtonDown(0))
        {
            _dragLastFramePosition = Input.mousePosition;
            return;
        }
        else if (Input.GetMouseButton(0))
        {
            var dragChange2 = (Vector2) (CameraManager.instance.cam.ScreenToWorldPoint(Input.mousePosition) -
                                         CameraManager.instance.cam.ScreenToWorldPoint(_dragLastFramePosition));
            // Moves by the world-space change since the last frame, so the element follows the
            // cursor.
            _selectedBackgroundElement.Move(dragChange2);
            _dragLastFramePosition = Input.mousePosition;
        }
    }

    public BackgroundElement SelectBackgroundElement(int index)
    {
        // Selecting an element defaults to moving it. Rotation must be chosen afterwards.
        _selectedBackgroundElement = Background.instance.Select(index);
        _UpdateAction = BackgroundUpdateTranslate;
        bgHighlighter.SetElement(_selectedBackgroundElement);
        return _selectedBackgroundElement;
    }
    
    public void SetTranslateUpdate()
    {
        _UpdateAction = BackgroundUpdateTranslate;
    }
    
    public void SetRotateUpdate()
    {
        _UpdateAction = BackgroundUpdateRotate;
    }

    /// <summary>
    /// Editor modes. The block mode covers every placement type, chosen separately through
    /// BlockType.
    /// </summary>
    public enum State
    {
        erase, block, eraseWater, background
    }
}
