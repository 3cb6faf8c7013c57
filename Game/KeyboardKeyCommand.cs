using System;
using UnityEngine;

[Serializable]
public enum KeyboardKeyCommand
{
    /// <summary>
    /// The explicit values skip 3, so a stored 3 casts to no named command. Emote begins the range
    /// without the NOT USED mark, at 14.
    /// </summary>
    Letter      = 0,        //NOT USED
    Backspace   = 1,        //NOT USED
    Delete      = 2,        //NOT USED
    Return      = 4,        //NOT USED
    Tab         = 5,        //NOT USED
    PrevTab     = 6,        //NOT USED
    Shift       = 7,        //NOT USED
    Left        = 8,        //NOT USED
    Right       = 9,        //NOT USED
    Up          = 10,       //NOT USED
    Down        = 11,       //NOT USED
    Close       = 12,       //NOT USED
    InputField  = 13,       //NOT USED
    Emote       = 14,
    Action      = 15,
    RepostChat  = 16,
}
