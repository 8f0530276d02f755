/*
 * Supplies localization parameter values so translated strings can show the current level number
 * and the total progress. It also forces all localized text to refresh once registered.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class MyLocalizationManager : MonoBehaviour, ILocalizationParamsManager
{
    public void Awake()
    {
        // register this class as a parameter manager, it should be in all scenes
        LocalizationManager.ParamManagers.Add(this);
        // Refreshes immediately so text already on screen picks up these parameter values.
        LocalizationManager.LocalizeAll(true);
    }

    private void OnDestroy()
    {
        LocalizationManager.ParamManagers.Remove(this);
    }

    IEnumerator Start()
    {
        yield return null;
    }

    public virtual string GetParameterValue(string ParamName)
    {
        if (ParamName == "LEVEL_NUM")
        {
            // levelNum is zero-based, so level 0 is shown as 1.
            return (CurrentLevel.levelInfo.levelNum + 1).ToString();
        }
                
        if (ParamName == "PROGRESS")
        {
            // Converts the fraction to a whole percent: 0.456 becomes "46".
            return (100f*ProgressLoaderSaver.GetTotalProgress().totalPercentage).ToString("F0");
        }

        // Any other name returns null, leaving it to other parameter managers.
        return null;
    }
}
