/*
 * Serializable Return key behavior: Submit is 0 and NewLine is 1.
 */
using System;
using UnityEngine;

[Serializable]
public enum KeyboardReturnType
{
    Submit          = 0,    
    NewLine         = 1     
}
