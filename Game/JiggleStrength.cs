/*
 * Serializable jiggle settings; lower values are stronger, from High 0 to Off 100.
 */
using System;
using UnityEngine;

[Serializable]
public enum JiggleStrength
{
    High    = 0,
    Medium  = 10,
    Low     = 20,
    Off     = 100
}
