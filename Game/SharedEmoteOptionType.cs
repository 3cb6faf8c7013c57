/*
 * Serializable shared emote options: None 0, Tray 1 and Single 2.
 */
using System;
using UnityEngine;

[Serializable]
public enum SharedEmoteOptionType
{
    None = 0,
    Tray = 1,
    Single = 2
}
