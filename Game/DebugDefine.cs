/*
 * Serializable build kind with three values: DEBUG, PLAYTEST and RELEASE.
 */
using System;
using UnityEngine;

[Serializable]
public enum DebugDefine
{
    DEBUG,
    PLAYTEST,
    RELEASE
}
