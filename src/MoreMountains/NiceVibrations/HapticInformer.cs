/*
 * A global haptic enum and a NiceVibrations one list identical names in identical order, so
 * matching names share int values.
 */
using MoreMountains.NiceVibrations;
using UnityEngine;

public enum MyHapticTypes
{
    Selection,
    Success,
    Warning,
    Failure,
    LightImpact,
    MediumImpact,
    HeavyImpact,
    None
}

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Selection,
        Success,
        Warning,
        Failure,
        LightImpact,
        MediumImpact,
        HeavyImpact,
        None
    }
}
