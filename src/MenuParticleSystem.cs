/*
 * On wake, replaces every sprite in the particle system's texture sheet animation. It uses the
 * valentines set when that feature is enabled and the single normal sprite otherwise.
 */
using UnityEngine;

public class MenuParticleSystem : MonoBehaviour
{
    public Sprite normalSprite;
    public Sprite[] valentinesSprites;

    private ParticleSystem _particleSystem;
    private ParticleSystem.TextureSheetAnimationModule _textureModule;

    private void Awake() {
        _particleSystem = GetComponent<ParticleSystem>();
        _textureModule = _particleSystem.textureSheetAnimation;
        // Removes sprites from the end so that the remaining indices stay valid as the list
        // shrinks.
        for (int i = _textureModule.spriteCount - 1; i >= 0; i--)
        {
            _textureModule.RemoveSprite(i);
        }
        if (FeaturesManager.instance.enableValentinesLevels) 
        {
            foreach (var valentinesSprite in valentinesSprites)
            {
                _textureModule.AddSprite(valentinesSprite);
            }
        }
        else {
            _textureModule.AddSprite(normalSprite);
        }
    }
}
