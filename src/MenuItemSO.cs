/*
 * Data asset for one menu wheel entry: its icon, whether it is clickable, an optional panel prefab
 * and an optional scene to load.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MenuItem", menuName = "SO/MenuItemSO")]
public class MenuItemSO : ScriptableObject
{
    public Sprite itemSprite;
    public bool isInteractable = true;
    public GameObject echelonPrefab;
    public SceneSO associatedScene;
}
