/*
 * Serializable platforms; WIN32 is 0, the others step by 10, and Unknown is 100.
 */
using System;
using UnityEngine;

[Serializable]
public enum SimplePlatform
{
    iOS         = 10,
    Android     = 20,
    WIN32       = 0,
    OSX         = 30,
    WEBGL       = 40,
    Unknown     = 100
}
