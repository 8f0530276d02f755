/*
 * Instantiates one copy of prefab under parentTransform when this component awakes.
 */
using UnityEngine;

public class SinglePrefabSpawner : MonoBehaviour
{
  public Transform parentTransform;
  public GameObject prefab;
  
  private void Awake()
  {
    Instantiate(prefab, parentTransform);
  }
}
