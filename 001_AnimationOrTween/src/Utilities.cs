/*
 * Classifies the device by its memory to decide whether the game should run.
 */
using UnityEngine;

public static class Utilities
{
    public enum DeviceBehaviourRecommendation
    {
        WillNotRun,
        DisableFeatures,
        PoorPerformance,
        StandardPerformance,
        HighPerformance
    }

    public static DeviceBehaviourRecommendation GetDeviceBehaviourRecommendation()
    {
            // systemMemorySize is in megabytes. 256 MB or less gives WillNotRun, and anything more
            // returns HighPerformance; no other value is returned.
            if (SystemInfo.systemMemorySize <= 256)
            {
                return DeviceBehaviourRecommendation.WillNotRun;
            }
        return DeviceBehaviourRecommendation.HighPerformance;
    }
}
