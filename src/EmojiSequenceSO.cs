/*
 * Asset data for one emoji exchange: its sprite and level, whether it plays before the level,
 * bubble style and placement, plus character, expression, animation and sound settings.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "Emoji", menuName = "SO/EmojiSequence")]
public class EmojiSequenceSO : ScriptableObject
{
    [PreviewField]
    public Sprite emoji;
    public LevelInfo levelInfo;
    public bool isPreLevel;

    [Header("Bubble")]
    public bool isThink;
    public bool isRight;
    public bool isDown;
    [Header("Spitkisser")]
    public SpitkisserCharacter spitkisserCharacter;
    public ExpressionType expressionType;
    public SpitkisserAnimation deliverReceiveAnimation;
    public EmojiSoundCode soundCode;
}
