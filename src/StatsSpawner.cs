/*
 * Rebuilds the stats cards. Each Draw destroys the previous cards, then creates one StatsCard per
 * tracked world inside the current level slice whose completed levels reach its level count. Draw
 * runs whenever InSceneMenu becomes visible and, while enabled, on each save-file change.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatsSpawner : MonoBehaviour
{
  [Header("Assets")]
  public GameObject statsCardPrefab;
  
  [Header("References")]
  public Transform parentTransform;
  public GameObject lockCard;
  
  private List<StatsCard> _statsCards = new List<StatsCard>();

  private void Awake()
  {
    InSceneMenu.OnSetVisible += Draw;
  }

  private void OnEnable()
  {
    ProgressLoaderSaver.OnChangeSaveFile += Draw;
  }

  private void OnDisable()
  {
    ProgressLoaderSaver.OnChangeSaveFile -= Draw;
  }

  private void Draw()
  {
    foreach (var statsCard in _statsCards)
    {
      Destroy(statsCard.gameObject);
    }
    _statsCards.Clear();

    foreach (var worldInfo in BlueprintHolder.loadedWorlds)
    {
      if (worldInfo.trackStats && CurrentLevel.levelSlice.IsWithinSlice(worldInfo))
      {
        ProgressLoaderSaver.WorldProgress worldProgress = ProgressLoaderSaver.GetWorldProgress(worldInfo.worldNum);
        // levelCount is indexed by worldNum, so only worlds with all their levels completed get a
        // card.
        if (worldProgress.levelsCompleted >= BlueprintHolder.levelCount[worldInfo.worldNum])
        {
          var statsCard = Instantiate(statsCardPrefab, parentTransform).GetComponent<StatsCard>();
          statsCard.Init(worldProgress);
          _statsCards.Add(statsCard);
        }
      }
    }

    // The lock card is shown only when no world qualified.
    lockCard.SetActive(_statsCards.Count == 0);
  }
}
