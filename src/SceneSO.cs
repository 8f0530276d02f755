/*
 * Asset naming one scene by its build name, with a root flag and transition, unload and sub-scene
 * strategies.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Scene", menuName = "SO/SceneSO")]
public class SceneSO : ScriptableObject
{
    public string buildName;
    public bool isRootScene;
    public TransitionType transition;
    public UnloadStrategy unloadStrategy;
    public SubsceneStrategy subsceneStrategy;
}
