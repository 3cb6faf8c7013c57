/*
 * Serializable performance grades; larger values are worse, from Good 0 to Terrible 20.
 */
using System;
using UnityEngine;

[Serializable]
public enum PerformanceLevel
{
    Good = 0,
    Decent = 10,
    Terrible = 20
}
