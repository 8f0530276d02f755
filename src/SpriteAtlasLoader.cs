/*
 * Answers Unity's late-binding sprite atlas requests by loading the atlas for the requested tag
 * from Resources. It picks the full or SD folder based on screen size, and the SD folder can also
 * be forced.
 */
using UnityEngine;
using UnityEngine.U2D;

public class SpriteAtlasLoader : MonoBehaviour
{
    private static readonly bool DEBUG = false;
    
    public bool forceLoadSd;
    
    private void OnEnable()
    {
        // Subscribed only while enabled, so atlases requested while this component is disabled get
        // no answer from it.
        SpriteAtlasManager.atlasRequested += RequestAtlas;
    }

    private void OnDisable()
    {
        SpriteAtlasManager.atlasRequested -= RequestAtlas;
    }

    private void RequestAtlas(string tag, System.Action<SpriteAtlas> callback)
    {

        // Landscape or square screens count as HD, as do portrait screens at least 1920 pixels
        // tall. For example, 1080x1920 is HD and 720x1280 is not.
        bool isHd = Screen.height <= Screen.width || Screen.height >= 1920;

        string path;
        if (forceLoadSd || !isHd)
        {
            path = "SpriteAtlases/SD/" + tag;
        }
        else
        {
            path = "SpriteAtlases/" + tag;
        }
        
            
        var sa = Resources.Load<SpriteAtlas>(path);

        if (sa)
        {
            callback.Invoke(sa);
            if (DEBUG)
            {
                Debug.Log("Loaded Sprite Atlas " + path);
            }
        }
        else
        {
            // On failure the callback is never invoked, so sprites bound to this atlas stay
            // unresolved.
            Debug.LogError("Failed to load Sprite Atlas " + path);
        }
    }
}
