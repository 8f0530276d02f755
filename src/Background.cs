/*
 * Builds the layered scenery for the current level. A sprite set is chosen by world number and
 * paired with the blueprint's per-element data, giving one pooled BackgroundElement per pair; a
 * plain default background covers the case where there is nothing to pair. Every build, clear or
 * element edit is announced through the static OnChange action. GenerateBackground only appends to
 * the element list, so Clear must run before a new build.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Background : MonoBehaviour
{
    public static Background instance;
    public static Action OnChange;

    [Header("References")] 
    public GameObject defaultBackground;
    public SpriteRenderer colorBackground;

    [Header("Assets")] 
    public BackgroundSetSO[] backgroundSets;
    public GameObject backgroundElementPrefab;

    private Blueprint _currentBlueprint;
    private List<BackgroundElement> _backgroundElements = new List<BackgroundElement>();
    private BackgroundSetSO _currentBackgroundSetSo;
    
    private void Awake()
    {
        instance = this;
        BackgroundElement.OnUpdate += HandleBackgroundElementWasChanged;
    }

    private void OnDestroy()
    {
        BackgroundElement.OnUpdate -= HandleBackgroundElementWasChanged;
    }

    public void GenerateBackground(Blueprint blueprint)
    {
        _currentBlueprint = blueprint;
        // Worlds without a matching set fall back to set 0, so worldNum 3 with two sets uses set
        // 0.
        _currentBackgroundSetSo = backgroundSets[CurrentLevel.levelInfo.worldNum < backgroundSets.Length
            ? CurrentLevel.levelInfo.worldNum
            : 0];

        defaultBackground.SetActive(_currentBackgroundSetSo.sprites.Length == 0 || _currentBlueprint.backgroundElements.Count == 0);

        // The element count is the smaller of sprite count and blueprint entries, so 4 sprites and
        // 2 entries yield 2 elements, and surplus sprites or entries go unused.
        for (int index = 0; index < _currentBackgroundSetSo.sprites.Length && index < _currentBlueprint.backgroundElements.Count; index++)
        {
            var sprite = _currentBackgroundSetSo.sprites[index];
            var backgroundElement = SimplePool.Spawn(backgroundElementPrefab, transform.position, Quaternion.identity)
                .GetComponent<BackgroundElement>();
            backgroundElement.transform.SetParent(transform, false);
            // The index doubles as sorting order, so later sprites draw over earlier ones.
            backgroundElement.Init(sprite, index, _currentBlueprint.backgroundElements[index]);

            _backgroundElements.Add(backgroundElement);
        }

        colorBackground.color = ColorManager.instance.GetCurrentColor("background");
        OnChange?.Invoke();
    }

    public void Clear()
    {
        for (int index = 0; index < _backgroundElements.Count; index++)
        {
            SimplePool.Despawn(_backgroundElements[index].gameObject);
        }
        _backgroundElements.Clear();
        OnChange?.Invoke();
    }

    public void Regenerate()
    {
        Clear();
        GenerateBackground(_currentBlueprint);
        OnChange?.Invoke();
    }

    private void HandleBackgroundElementWasChanged()
    {
        OnChange?.Invoke();
    }

    public BackgroundElement Select(int index)
    {
        if (_currentBlueprint != null && _backgroundElements.Count > index)
        {
            return _backgroundElements[index];
        }

        // A missing element is created by padding the blueprint with zeroed, unflipped, inactive
        // entries up to index and rebuilding. If the blueprint already has enough entries but the
        // set has fewer sprites, the method falls through and returns null.
        if (_currentBlueprint != null && _currentBlueprint.backgroundElements.Count <= index)
        {
            for (int i = _currentBlueprint.backgroundElements.Count; i <= index; i++)
            {
                _currentBlueprint.AddBackgroundElement(new BackgroundElementData(Vector2.zero, Quaternion.identity,
                    false, false, false));
            }
            
            Regenerate();
            return _backgroundElements[index];
        }

        return null;
    }

    public BackgroundSetSO GetCurrentBackgroundSet()
    {
        return _currentBackgroundSetSo;
    }
}
