/*
 * Serializable device quality tiers; from Lowest 5 to Highest 40, larger values mean higher
 * quality.
 */
using System;
using UnityEngine;

[Serializable]
public enum DeviceQualityLevel
{
    Default     = 0,
    Unsupported = 1, //RTAM-999 Section B - 15
    Lowest      = 5,
    Low         = 10,
    Medium      = 20,
    High        = 30,
    Highest     = 40
}
