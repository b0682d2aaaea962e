// Stand-in for Nice Vibrations' MoreMountains.NiceVibrations.MMVibrationManager and HapticTypes: a device's haptics, here one log line.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    /// <summary>
    /// The kinds of haptic feedback the game asks for.
    /// </summary>
    public enum HapticTypes
    {
        SoftImpact,
        MediumImpact,
        HeavyImpact
    }

    /// <summary>
    /// Triggers haptics; with no device it logs what it would have played.
    /// </summary>
    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false, bool alsoRumble = false, MonoBehaviour coroutineSupport = null, int controllerID = -1)
        {
            Debug.Log("Haptic: " + type);
        }
    }
}
