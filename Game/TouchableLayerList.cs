/*
 * Holds a list entry that tracks the Touchables registered on one layer. Its GUI lists each
 * registered Touchable, or a placeholder label when there are none.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TouchableLayer : FancyListItem
{
    /// <summary>
    /// Filled at runtime and excluded from serialization, so a layer starts out with an empty list.
    /// </summary>
    [System.NonSerialized]
    public List<Touchable> registeredTouchables = new List<Touchable>();

    public override void OnGUI()
    {
        if (registeredTouchables.Count > 0)
        {
            ListGUILabel("Registered Touchables:");

            for (int i = 0; i < registeredTouchables.Count; i++)
            {
                Touchable touchable = registeredTouchables[i];
                // Passes a local copy by ref, so any object chosen in this field is not written
                // back into registeredTouchables.
                ListGUIObject("", ref touchable);
            }
        }
        else
        {
            ListGUILabel("No Registered Touchables");
        }
    }
}

[System.Serializable]
public class TouchableLayerList : FancyList<TouchableLayer>
{
}
