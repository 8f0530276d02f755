// Stand-ins for Sirenix Odin Inspector (editor attributes: no effect at run time) and for the haptics
// call of MoreMountains Nice Vibrations (a device: it only records what was played).
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class PreviewFieldAttribute : Attribute { }
}

namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        // Host-facing: the last type played and how many were played since the last Host.Reset.
        public static HapticTypes lastHaptic = HapticTypes.None;
        public static int hapticCount;

        static MMVibrationManager() { Host.onReset += () => { lastHaptic = HapticTypes.None; hapticCount = 0; }; }

        public static void Haptic(HapticTypes type)
        {
            if (type == HapticTypes.None) return;
            lastHaptic = type;
            hapticCount++;
        }
    }
}
