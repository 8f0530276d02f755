/*
 * Makes a key that unlocks gates when the bubble attaches to or kisses it. It also drifts
 * particles while it is available. The first key to fire hides every Key and every KeyBlock found
 * in the scene. Section ready, section reset and each bubble spawn restore them all. Found objects
 * are cached in arrays, and those arrays are refreshed on ready and reset.
 */
using UnityEngine;
using DG.Tweening;

public class Key : MonoBehaviour
{
    [Header("Particles")]
    public float particleFreq;
    public Color particleColor;
    public float emissionDiameter;

    [Header("Other")]
    public Color disabledColor;

    [Header("References")]
    public SpriteRenderer childRenderer;
    public MonoBehaviour[] componentsToDisable;

    KeyBlock[] _objectsToDisable;
    Key[] _allKeys;
    bool _isDisappeared;
    Color _originalColor;
    float _particleTimer;

    void Awake()
    {
        GetComponent<SBlock>().OnSectionReady += HandleSectionReady;
        GetComponent<SBlock>().OnSectionReset += HandleSectionReset;
        GetComponent<SBlock>().OnBubbleAttach += HandleAttach;
        GetComponent<SBlock>().OnBubbleKiss += HandleKiss;
        Bubble.OnSpawn += Reappear;
        // The colour is captured after subscribing, so the first Reappear restores the prefab's
        // colour.
        _originalColor = childRenderer.color;
        GetObjects();
        // A random starting phase keeps separate keys from emitting on the same frame.
        _particleTimer = Random.Range(0f, particleFreq);
    }

    void OnDestroy()
    {
        Bubble.OnSpawn -= Reappear;
    }

    void HandleSectionReady()
    {
        // Reappear still walks the previously cached blocks; the arrays are refreshed only
        // afterwards.
        Reappear();
        GetObjects();
        childRenderer.color = ColorManager.instance.GetCurrentColor("lock");
        // The lock colour becomes the colour that later Reappear calls restore.
        _originalColor = childRenderer.color;        
    }

    void HandleSectionReset()
    {
        Reappear();
        GetObjects();
    }

    void GetObjects()
    {
        _objectsToDisable = FindObjectsOfType<KeyBlock>();
        _allKeys = FindObjectsOfType<Key>();
    }

    void HandleKiss()
    {
        DisappearAll();
    }

    void HandleAttach(bool didAttach)
    {
        if (!didAttach) return;
        DisappearAll();
    }

    void DisappearAll()
    {
        // Disappear on each key sets this flag, including on this key. A second attach or kiss
        // therefore does nothing until Reappear runs.
        if (_isDisappeared) return;
        KeyParticles.instance.Clear();
        foreach (var key in _allKeys)
        {
            key.DisappearSomeTime();
        }
        foreach (var keyBlock in _objectsToDisable)
        {
            keyBlock.Disappear();
        }
    }

    public void DisappearSomeTime()
    {
        Disappear();
    }

    void Disappear()
    {
        _isDisappeared = true;
        childRenderer.color = disabledColor;
        foreach (var item in componentsToDisable)
        {
            item.enabled = false;
        }
        Audio.Event("gate_unlock");
    }

    void Reappear()
    {
        foreach (var keyBlock in _objectsToDisable)
        {
            keyBlock.Appear();
        }
        foreach (var item in componentsToDisable)
        {
            item.enabled = true;
        }
        childRenderer.color = _originalColor;
        _isDisappeared = false;
    }

    void Update()
    {
        if (_isDisappeared) return;
        _particleTimer += Time.deltaTime;
        // Emits one particle once more than particleFreq seconds have built up since the last one,
        // at a random point within emissionDiameter of the key.
        if (_particleTimer > particleFreq)
        {
            KeyParticles.instance.Emit(1, (Vector2) transform.position + Random.insideUnitCircle * emissionDiameter, particleColor);
            _particleTimer = 0f;
        }
    }
}
