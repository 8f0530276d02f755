/*
 * Spawns a blueprint's tiles as pooled SBlock objects under this transform and tracks them for
 * reset, realignment, editing and despawning. Initialize starts a staged coroutine that spawns a
 * batch of tiles per frame, then runs MarkReady, then MarkReadyLate, then three realign passes,
 * one frame apart, before raising OnSectionLoaded. Edits keep the blueprint and the spawned list
 * in step and raise OnSectionChange. Despawning also spreads over frames and returns this object
 * to the pool at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelSection : MonoBehaviour
{
    [Header("Parameters")]
    public int spawnRate = 1;
    /// <summary>
    /// Blocks removed per frame while despawning.
    /// </summary>
    public int despawnRate = 1;

    public BlockPrefabDictionary prefabDictionary;
    public Text debugText;

    /// <summary>
    /// Every block this section spawned, in spawn order. All passes and despawning walk this list.
    /// </summary>
    List<SBlock> _spawnedObjects;

    public Blueprint blueprint { get; private set; }

    public static event Action OnSectionLoaded;
    public static event Action OnSectionChange;

    private void Awake()
    {
        _spawnedObjects = new List<SBlock>();
    }

    public Coroutine Initialize(Blueprint blueprint)
    {
        debugText.gameObject.SetActive(false);
        this.blueprint = blueprint;
        gameObject.name = "World " + blueprint.levelInfo.worldNum + " / Level " + blueprint.levelInfo.levelNum;
        return StartCoroutine(GenerateSectionCo());
    }

    IEnumerator GenerateSectionCo()
    {
        // Spawn all objects
        var tileDatas = blueprint.tileDataList;
        for (var i = 0; i < tileDatas.Count; i++)
        {
            Spawn(tileDatas[i], false);
            // Yields when i is a multiple of spawnRate. With spawnRate 3 it pauses after tiles 0,
            // 3 and 6, so the first frame holds one tile and later frames hold three.
            if (i % spawnRate == 0)
            {
                yield return null;
            }
        }

        // The frame between stages lets the engine run a frame on all spawned blocks before the
        // next stage starts.
        yield return null;

        // Mark all objects ready
        for (var i = 0; i < _spawnedObjects.Count; i++)
        {
            _spawnedObjects[i].MarkReady();
        }

        yield return null;

        // Mark all objects ready (late pass)
        for (var i = 0; i < _spawnedObjects.Count; i++)
        {
            _spawnedObjects[i].MarkReadyLate();
        }

        yield return null;

        // Realign all
        RealignSection();

        yield return null;

        if (OnSectionLoaded != null)
        {
            OnSectionLoaded();
        }
    }

    public void ResetSection()
    {
        for (var i = 0; i < _spawnedObjects.Count; i++)
        {
            _spawnedObjects[i].MarkReset();
        }
    }

    /// <summary>
    /// Each stage runs across every block before the next begins, so one block's MarkRealign runs
    /// only after all blocks' early pass.
    /// </summary>
    public void RealignSection()
    {
        for (var i = 0; i < _spawnedObjects.Count; i++)
        {
            _spawnedObjects[i].MarkRealignEarly();
        }
        for (var i = 0; i < _spawnedObjects.Count; i++)
        {
            _spawnedObjects[i].MarkRealign();
        }
        for (var i = 0; i < _spawnedObjects.Count; i++)
        {
            _spawnedObjects[i].MarkRealignLate();
        }
    }

    /// <summary>
    /// doInvert selects localPositionInverted instead of localPosition. Every call passes
    /// false.
    /// </summary>
    void Spawn(TileData tileData, bool doInvert)
    {
        if (tileData == null)
        {
            return;
        }
        GameObject go = null;

        Vector3 pos = doInvert ? tileData.localPositionInverted : tileData.localPosition;
        var prefabToSpawn = prefabDictionary.GetPrefab(tileData.blockType);
        // Positions are offsets from this section's world position, and the prefab's own rotation
        // is the starting rotation.
        go = SimplePool.Spawn(prefabToSpawn, transform.position + pos, prefabToSpawn.transform.rotation, false);

        if (go)
        {
            // Passing true keeps the spawn position while the block is parented under the section.
            go.transform.SetParent(transform, true);

            var sb = go.GetComponent<SBlock>();
            if (sb.acceptEditorRotation)
            {
                // The editor rotation, in degrees about z, is combined with the section's local
                // rotation.
                go.transform.localRotation = Quaternion.AngleAxis(tileData.localRotation, Vector3.forward) * transform.localRotation;
            }
            // The block keeps this TileData reference, which editing and Despawn(TileData) use to
            // find it.
            sb.Initialize(this, tileData);
            _spawnedObjects.Add(sb);
        }
    }

    public Coroutine DespawnSection()
    {
        return StartCoroutine(DespawnSectionCo());
    }

    IEnumerator DespawnSectionCo()
    {
        int despawnCounter = 0;
        while (_spawnedObjects.Count > 0)
        {
            despawnCounter++;
            // Always removes index 0 until the list is empty. For example, 10 blocks at
            // despawnRate 4 take three frames: 4, 4, then 2 blocks.
            DespawnAt(0);
            if (despawnCounter >= despawnRate)
            {
                yield return null;
                despawnCounter = 0;
            }
        }
        SimplePool.Despawn(gameObject);
    }

    void DespawnAt(int i)
    {
        // The block is returned to the pool only if it still exists under this section, but it
        // leaves the list in either case.
        if (_spawnedObjects[i] && _spawnedObjects[i].transform.IsChildOf(transform))
        {
            SimplePool.Despawn(_spawnedObjects[i].gameObject);
        }
        _spawnedObjects.RemoveAt(i);
    }

    void Despawn(SBlock sb)
    {
        if (sb.transform.IsChildOf(transform))
        {
            SimplePool.Despawn(sb.gameObject);
        }
        _spawnedObjects.Remove(sb);
    }

    /// <summary>
    /// Finds the first block holding this exact TileData reference, and does nothing if none
    /// matches.
    /// </summary>
    void Despawn(TileData td)
    {
        SBlock sb = null;
        foreach (var o in _spawnedObjects)
        {
            if (o.tileData == td)
            {
                sb = o;
                break;
            }
        }
        if (sb)
        {
            Despawn(sb);
        }
    }

    public void AddBlock(BlockType blockType, Vector2 position, float rotation)
    {
        // Stores the position relative to the section, the same form that Spawn adds back to the
        // section's position.
        var td = new TileData(blockType, position - (Vector2)transform.position, rotation);
        blueprint.AddTile(td);
        Spawn(td, false);

        if (OnSectionChange != null)
        {
            OnSectionChange();
        }
    }

    public void RemoveBlock(SBlock sb)
    {
        // The blueprint and the spawned list change together, so the saved layout and the scene
        // stay in step.
        blueprint.RemoveTile(sb.tileData);
        Despawn(sb);
        if (OnSectionChange != null)
        {
            OnSectionChange();
        }
    }

    public void RemoveBlock(TileData td)
    {
        blueprint.RemoveTile(td);
        Despawn(td);
        if (OnSectionChange != null)
        {
            OnSectionChange();
        }
    }
}
