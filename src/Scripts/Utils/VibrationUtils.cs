/*
 * Vibrates the device; each call is one Handheld.Vibrate, whatever the type.
 */
using UnityEngine;

public static class VibrationUtils
{
    public enum VibrationType
    {
        Medium
    }

    public static void Vibrate(VibrationType type)
    {
        Handheld.Vibrate();
    }
}
