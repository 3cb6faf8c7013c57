/*
 * Serializable keys for keyboard skin parts, running from KeyboardBackground 1 to RepostChat 11;
 * None is 0 and names no part.
 */
using System;
using UnityEngine;

[Serializable]
public enum KeyboardSkinID
{
    None                = 0,
    KeyboardBackground  = 1,
    KeyBackground       = 2,
    CloseIcon           = 3,
    ShiftIcon           = 4,
    EmoteIcon           = 5,
    ActionIcon          = 6,
    BackSpaceIcon       = 7,
    MenuCloseIcon       = 8,
    ReturnIcon          = 9,
    TextField           = 10,
    RepostChat          = 11,
}
