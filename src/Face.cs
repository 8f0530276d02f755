/*
 * Applies an expression asset's sprites to the face's renderers. SetIdleExpression stores the
 * expression that is used for idle and for unlisted types, so it should run before MakeExpression
 * asks for those.
 */
using UnityEngine;

public class Face : MonoBehaviour
{
    [Header("Assets")]
    public ExpressionSO happyExpression;
    public ExpressionSO lovingExpression;
    public ExpressionSO sadExpression;
    public ExpressionSO angryExpression;
    public ExpressionSO shockedExpression;

    [Header("References")]
    public SpriteRenderer eyeL;
    public SpriteRenderer eyeR;
    public SpriteRenderer pupilL;
    public SpriteRenderer pupilR;
    public SpriteRenderer browL;
    public SpriteRenderer browR;
    public SpriteRenderer mouth;

    /// <summary>
    /// Null until SetIdleExpression is called.
    /// </summary>
    ExpressionSO _defaultExpression;

    public void SetIdleExpression(ExpressionType idleExpressionType)
    {
        _defaultExpression = GetExpression(idleExpressionType);
    }

    public void MakeExpression(ExpressionType expressionType)
    {
        ExpressionSO expressionData = GetExpression(expressionType);
        // Eye and pupil sprites are replaced only when the expression supplies one, so an
        // expression without them keeps the previous sprites.
        if (expressionData.eyeL)
        {
            eyeL.sprite = expressionData.eyeL;
        }
        if (expressionData.eyeR)
        {
            eyeR.sprite = expressionData.eyeR;
        }
        // Brow renderers are optional. A brow the expression lacks is cleared rather than kept.
        if (expressionData.browL && browL)
        {
            browL.sprite = expressionData.browL;
        }
        else if (browL)
        {
            browL.sprite = null;
        }
        if (expressionData.browR && browR)
        {
            browR.sprite = expressionData.browR;
        }
        else if (browR)
        {
            browR.sprite = null;
        }
        if (expressionData.pupilL && pupilL)
        {
            pupilL.sprite = expressionData.pupilL;
        }
        if (expressionData.pupilR && pupilR)
        {
            pupilR.sprite = expressionData.pupilR;
        }
        // The mouth is always overwritten, even with an empty sprite.
        mouth.sprite = expressionData.mouth;
        // Pupil objects are shown or hidden by hasPupils, whether or not pupil sprites were
        // supplied.
        if (pupilL)
        {
            pupilL.gameObject.SetActive(expressionData.hasPupils);
        }
        if (pupilR)
        {
            pupilR.gameObject.SetActive(expressionData.hasPupils);
        }
    }

    /// <summary>
    /// Returns the asset field matching the enum value. Idle and any value not listed return the
    /// stored default.
    /// </summary>
    ExpressionSO GetExpression(ExpressionType expressionType)
    {
        ExpressionSO returnval = null;
        switch (expressionType)
        {
            case ExpressionType.happy:
                returnval = happyExpression;
                break;
            case ExpressionType.loving:
                returnval = lovingExpression;
                break;
            case ExpressionType.sad:
                returnval = sadExpression;
                break;
            case ExpressionType.angry:
                returnval = angryExpression;
                break;
            case ExpressionType.shocked:
                returnval = shockedExpression;
                break;
            case ExpressionType.idle:
                returnval = _defaultExpression;
                break;
            default:
                returnval = _defaultExpression;
                break;
        }
        return returnval;
    }
}
