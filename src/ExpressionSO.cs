/*
 * An asset holding the sprites of one facial expression and whether its pupils are shown.
 */
using UnityEngine;

[ExecuteInEditMode]
[CreateAssetMenu(fileName = "Expression", menuName = "SO/ExpressionSO")]
public class ExpressionSO : ScriptableObject
{
    public Sprite eyeL, eyeR, pupilL, pupilR, browL, browR, mouth;
    public bool hasPupils;
}
