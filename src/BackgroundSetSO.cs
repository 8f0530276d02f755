/*
 * Asset holding one world's background sprites, in draw order.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "BackgroundSet", menuName = "SO/BackgroundSet")]
public class BackgroundSetSO : ScriptableObject
{
    public Sprite[] sprites;
}
