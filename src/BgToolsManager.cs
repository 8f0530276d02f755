/*
 * Builds the background-editing buttons from the current background set, one per sprite. Clicks
 * are forwarded to the level editor by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgToolsManager : MonoBehaviour
{
    public GameObject buttonPrefab;
    public LevelEditor levelEditor;
    public int buttonSpawnCount = 18;
    
    private BackgroundSetSO _currentBackgroundSetSo;
    private List<BgToolsButton> _buttons = new List<BgToolsButton>();
    
    public void Init()
    {
        _currentBackgroundSetSo = Background.instance.GetCurrentBackgroundSet();
        // Old buttons are destroyed first, so re-initialising for a new level does not stack
        // duplicates.
        Clear();
        GenerateButtons();
    }

    public void SelectBackgroundElement(int index)
    {
        levelEditor.SelectBackgroundElement(index);
    }

    void GenerateButtons()
    {
        // Capped by both buttonSpawnCount and the sprite count: 25 sprites give 18 buttons, and 10
        // give 10. Each button's index equals its sprite index.
        for (int i = 0; i < buttonSpawnCount && i < _currentBackgroundSetSo.sprites.Length; i++)
        {
            var button = Instantiate(buttonPrefab, transform).GetComponent<BgToolsButton>();
            button.Init(i, _currentBackgroundSetSo.sprites[i], this);
            _buttons.Add(button);
        }
    }

    void Clear()
    {
        foreach (var button in _buttons)
        {
            Destroy(button.gameObject);
        }
        _buttons.Clear();
    }
}
