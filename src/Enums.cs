/// <summary>
/// Enumerations shared across the game for zoom, shot legality, time-scale response, transitions,
/// unloading, play modes, level block kinds and sprite layout, characters, animations, emoji sounds
/// and expressions. Each member takes its int value from its position, starting at zero, so the
/// first member is the default of an unset field, and inserting or reordering members changes the
/// values of every member after it.
/// </summary>
public enum ZoomType {none, zoomIn, zoomOut}
public enum ShotType { notLegal, normal}
public enum TimeScaleResponse {regular, none, reverse}
public enum TransitionType {none, full, outOnly}
public enum UnloadStrategy {unloadAndFadeOut, hide}
public enum PlayType {story, replay, challenge}
public enum SubsceneStrategy {none, hide}
/// <summary>
/// Adding a block kind at the end leaves the int value of every existing kind unchanged.
/// </summary>
public enum BlockType {regular, deadly, start, end, power, valuable, pinwheel, deadlyTravel, key, keyBlock, vanishBlock, upBlock, spikeEdges, enemyNormal, cannon, expanderSpike, superBouncy, stickyBlock, rotatingBlock, aimingCannon, stickySpecial, stickyReverse, stickyNormal, oneWay, inverseLock, powerNograv, movingBlock, ice, water, current}
public enum BlockSpriteRotation {up, left, down, right}
public enum BlockSpriteType {side, corner,horseshoe,twoSides,fourSides,none,inside}
public enum Spitkisser
{
    one, two
}
public enum SpitkisserCharacter
{
    ymer, crush, sweetheart, crushAndSweetheart
}
public enum SpitkisserAnimation
{
    sad, devastated, hiding, shocked, cute, angryShake1, angryShake2, dancing
}
public enum EmojiSoundCode
{
    emo_annoyed,
    emo_dont_care,
    emo_dont_see,
    emo_heart,
    emo_heart_arrow,
    emo_heart_eyes,
    emo_hearts,
    emo_hug,
    emo_kiss,
    emo_stary_eyes,
    emo_various_y27,
    emo_angry,
    emo_birdkilled,
    emo_bity,
    emo_curious,
    emo_farty,
    emo_hellno,
    emo_laugh,
    emo_nooo,
    emo_party,
    emo_pitchy,
    emo_pitchy2,
    emo_pitchy3,
    emo_shit,
    emo_splatangry,
    emo_springboom,
}
public enum EmojiPositioning
{
    start, end, spitRelease
}
public enum ExpressionType
{
    happy, loving, sad, angry, shocked, idle
}
