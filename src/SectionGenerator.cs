/*
 * Spawns an empty section from the pool without activating it, parents it under sectionParent and
 * passes it the blueprint. The section comes back through the out parameter straight away,
 * alongside the coroutine that LevelSection.Initialize returns.
 */
using UnityEngine;

public class SectionGenerator : MonoBehaviour
{
    [Header("Assets")]
    public GameObject emptySectionPrefab;
    [Header("References")]
    public Transform sectionParent;
    
    public Coroutine GenerateSection(Vector2 position, Blueprint blueprint, out LevelSection section)
    {
        section = SimplePool.Spawn(emptySectionPrefab, position, Quaternion.identity, false).GetComponent<LevelSection>();
        section.transform.SetParent(sectionParent);

        return section.Initialize(blueprint);
    }

    public void DespawnSection(GameObject section)
    {
        // Despawning is delegated to the section's own LevelSection component.
        section.GetComponent<LevelSection>().DespawnSection();
    }
}
