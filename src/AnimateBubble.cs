/*
 * Each frame, blends a tint between two colours along a sine wave and writes it into three shared
 * materials. The trail and particle materials get a fixed colour instead while ShotManager reports
 * no normal jumps left. Fade runs a coroutine that scales the first child toward 1 or 0 along a
 * curve. On destroy, it unsubscribes and resets the materials to white.
 */
using DG.Tweening;
using UnityEngine;

public class AnimateBubble : MonoBehaviour
{
    public Color normalColor1;
    public Color normalColor2;
    
    public Color noJumpsColor;
    
    [Header("Assets")] public Material particleMaterial;
    public Material trailMaterial;
    public Material slimeMaterial;

    public AnimationCurve fadeCurve;
    public float fadeTime;

    public float changeFreq = 1;

    public Color currentColor { get; private set; }
    public Color normalColor { get; private set; }

    private Transform _child;

    private void Awake()
    {
        _child = transform.GetChild(0);
        currentColor = normalColor;
        InSceneLevel.OnStartLevelTransition += HandleStartLevelTransition;
    }

    private void Update()
    {
        // The sine maps to a 0..1 blend: sin/2 + 0.5. When sin = 0 the result is the midpoint of
        // the two colours, and when sin = 1 it is normalColor2.
        normalColor = Color.Lerp(normalColor1, normalColor2, (Mathf.Sin(Time.time * changeFreq) / 2 + 0.5f));
        slimeMaterial.SetColor("_TintColor", normalColor);
        if (ShotManager.instance.normalJumps > 0)
        {
            currentColor = normalColor;
            trailMaterial.SetColor("_Color", normalColor);
            particleMaterial.SetColor("_TintColor", normalColor);
        }
        else
        {
            currentColor = noJumpsColor;
            trailMaterial.SetColor("_Color", noJumpsColor);
            particleMaterial.SetColor("_TintColor", noJumpsColor);
        }
    }

    public void Fade(bool doFadeIn)
    {
        // StartCoroutine cannot run on an inactive object, so the fade is skipped in that case or
        // when no Bubble exists.
        if (!Bubble.instance || !gameObject.activeInHierarchy)
        {
            return;
        }
        StartCoroutine(FadeCr(doFadeIn));
    }

    private System.Collections.IEnumerator FadeCr(bool doFadeIn)
    {
        yield return null;
        // Only the x scale is read as the start size, so the child's scale is treated as uniform.
        var startSize = _child.localScale.x;
        var endSize = doFadeIn ? 1 : 0;
        // The loop steps by frame time and may stop short of fadeTime, so the final assignment
        // snaps to the curve's end value. With fadeTime 0, only that assignment runs.
        for (float t = 0; t < fadeTime; t += Time.deltaTime)
        {
            _child.localScale = Vector3.one * Mathf.Lerp(startSize, endSize, fadeCurve.Evaluate(t / fadeTime));
            yield return null;
        }
        _child.localScale = Vector3.one * Mathf.Lerp(startSize, endSize, fadeCurve.Evaluate(1));
    }

    private void OnDestroy()
    {
        InSceneLevel.OnStartLevelTransition -= HandleStartLevelTransition;
        // The materials are assigned references rather than per-object copies, so the tints
        // written in Update would otherwise stay on them.
        trailMaterial.SetColor("_Color", Color.white);
        particleMaterial.SetColor("_TintColor", Color.white);
        slimeMaterial.SetColor("_TintColor", Color.white);
    }

    private void HandleStartLevelTransition()
    {
    }
}
