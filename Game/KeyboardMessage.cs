/*
 * Tells listeners whether the on-screen keyboard opened and its height, both fixed at
 * construction.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyboardMessage : Message
{
    public KeyboardMessage(bool inValue, int inKeyboardHeight)
    {
        opened = inValue;
        keyboardH = inKeyboardHeight;
    }

    public bool opened
    {
        get;
        private set;
    }

    public int keyboardH
    {
        get;
        private set;
    }
}
