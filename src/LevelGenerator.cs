/*
 * Owns the single active section. Building looks up the current level's blueprint, draws the
 * background and has SectionGenerator spawn the section; removing clears the background and
 * despawns the section. Both return the coroutine doing the staged work so callers can yield on
 * it, and static events announce new, removed and unloaded sections.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelGenerator : MonoBehaviour
{
    static readonly bool DEBUG = false;
    public Vector2 spawnPosition;
    public static event Action<Blueprint> OnUnloadLevelGenerator;
    public static event Action<LevelSection> OnNewSection;
    public static event Action OnRemoveSection;
    public LevelSection currentSection { get; private set; }
    SectionGenerator _sectionGenerator;

    private void Awake() {
        _sectionGenerator = GetComponent<SectionGenerator>();
    }

    [ContextMenu("Remove Current Section")]
    public Coroutine RemoveCurrentSection() {
        Background.instance.Clear();
        Coroutine c = null;
        if (currentSection) {
            c = currentSection.DespawnSection();
        }
        currentSection = null;
        if (OnRemoveSection != null) {
            OnRemoveSection();
        }
        return c;
    }

    [ContextMenu("Build Current Section")]
    public Coroutine BuildCurrentSection() {
        return BuildSection(CurrentLevel.levelInfo.worldNum, CurrentLevel.levelInfo.levelNum);
    }

    private Coroutine BuildSection(int worldNum, int levelNum) {
        // Building over an existing section removes it first, without waiting for its despawn to
        // finish.
        if (currentSection) {
            Debug.LogWarning("There was already a current section.");
            RemoveCurrentSection();
        }
        var blueprint = BlueprintHolder.GetBlueprint(new LevelInfo() { worldNum = worldNum, levelNum = levelNum });
        if (blueprint == null) {
            Debug.LogError("Should have loaded a blueprint");
        }
        Background.instance.GenerateBackground(blueprint);
        // SectionGenerator returns the spawning coroutine and reports the section through its out
        // parameter; that coroutine becomes the return value.
        var c = _sectionGenerator.GenerateSection(spawnPosition, blueprint, out var newLevelSection);
        currentSection = newLevelSection;
        if (OnNewSection != null) {
            OnNewSection(currentSection);
        }
        return c;
    }

    private void OnDestroy() {
        if (DEBUG) {
            Debug.Log("Unloading LevelGenerator");
        }
        if (OnUnloadLevelGenerator != null) {
            // Subscribers receive the current section's blueprint, or null when there is no
            // section, when this generator is destroyed.
            OnUnloadLevelGenerator(currentSection ? currentSection.blueprint : null);
        }
    }
}
