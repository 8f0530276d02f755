/*
 * Renders one frame of a secondary camera into a render texture shared by name, and binds that
 * texture to a material property. The texture is created once per name at the main camera's pixel
 * size, and later instances with that name reuse it. The camera does not render continuously. It
 * takes a one-frame snapshot on start and again whenever a section loads, a section changes or the
 * background changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MaskingCamera : MonoBehaviour
{
    public string renderTextureName;
    public RenderTexture renderTextureDescriptor;
    public Material applyMaterial;
    public string textureName;

    private Camera _maskingCam;
    private RenderTexture _renderTexture;

    /// <summary>
    /// Static cache keyed by renderTextureName, so all instances with one name write to the same
    /// texture and it outlives scene reloads. No entry is ever removed in this class.
    /// </summary>
    static Dictionary<string, RenderTexture> _renderTextures = new Dictionary<string, RenderTexture>();

    private void Awake()
    {
        _maskingCam = GetComponent<Camera>();
        // Matches the main camera's zoom so the snapshot lines up with what the player sees.
        _maskingCam.orthographicSize = CameraManager.instance.cam.orthographicSize;
        
        if (_renderTextures.ContainsKey(renderTextureName))
        {
            _renderTexture = _renderTextures[renderTextureName];
        }
        else
        {
            // Only depth and format come from the descriptor asset. The size follows the main
            // camera's pixels at the moment the texture is first created for this name.
            _renderTexture = new RenderTexture(CameraManager.instance.cam.pixelWidth,
                CameraManager.instance.cam.pixelHeight,
                renderTextureDescriptor.depth, renderTextureDescriptor.format);
            _renderTextures.Add(renderTextureName, _renderTexture);
        }

        _maskingCam.targetTexture = _renderTexture;
        applyMaterial.SetTexture(textureName, _renderTexture);

        // Takes an initial snapshot, then re-snaps on each section or background event. These
        // handlers are unsubscribed in OnDestroy.
        HandleSectionChange();
        LevelSection.OnSectionLoaded += HandleSectionChange;
        LevelSection.OnSectionChange += HandleSectionChange;
        Background.OnChange += HandleSectionChange;
    }

    private void OnDestroy()
    {
        LevelSection.OnSectionLoaded -= HandleSectionChange;
        LevelSection.OnSectionChange -= HandleSectionChange;
        Background.OnChange -= HandleSectionChange;
    }

    void HandleSectionChange()
    {
        // Coroutines cannot start on an inactive object, so inactive instances skip the snapshot.
        if (gameObject.activeInHierarchy)
        {
            // Cancels any pending snap, so several events in the same frame produce a single
            // capture.
            StopAllCoroutines();
            StartCoroutine(SnapCr());
        }
    }

    // snap
    IEnumerator SnapCr()
    {
        // The camera is enabled across one frame so it renders into the texture once, then it is
        // switched off again.
        _maskingCam.enabled = true;
        yield return null;
        _maskingCam.enabled = false;
    }

    /// <summary>
    /// Returns null when no instance has created a texture under that name yet.
    /// </summary>
    public static RenderTexture GetRenderTexture(string name)
    {
        if (_renderTextures.ContainsKey(name))
        {
            return _renderTextures[name];
        }

        return null;
    }
}
