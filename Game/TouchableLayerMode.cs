/*
 * Defines serializable list types for touchable layer modes, where each mode draws its nested list
 * of layer entries as a labelled sub-list.
 */
using UnityEngine;

[System.Serializable]
public class TouchableLayerModeLayerItem : FancyListItem
{
    /// <summary>
    /// Returning true makes each layer entry show only its header, with no body.
    /// </summary>
    public override bool ShowHeaderOnly() { return true; }
}

[System.Serializable]
public class TouchableLayerModeLayerList : FancyList<TouchableLayerModeLayerItem>
{
}

[System.Serializable]
public class TouchableLayerMode : FancyListItem
{
    public TouchableLayerModeLayerList layers;
    
    public override void OnGUI()
    {
        ListGUIFancyList<TouchableLayerModeLayerList>("Layers", layers);
    }
}

[System.Serializable]
public class TouchableLayerModeList : FancyList<TouchableLayerMode>
{
}
