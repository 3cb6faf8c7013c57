/*
 * Keyboard layouts: Qwerty, Chat, Email and JAG, numbered 0 to 3.
 */
using UnityEngine;

public enum KeyboardType
{
    Qwerty      = 0,        
    Chat        = 1,
    Email       = 2,
    JAG         = 3
}
