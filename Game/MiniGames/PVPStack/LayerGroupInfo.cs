using System;
using UnityEngine;

namespace MiniGames.PVPStack {
/// <summary>
/// Editor setting for layer groups.
/// </summary>
[Serializable]
public class LayerGroupInfo {

    public Color    cakeColor;
    public Color    frostingColor;
    public LayerType type;
    public float    size;
    /// <summary>
    /// Number of layers in this group, each sized by size and sped up by speedMultiplier.
    /// </summary>
    public int      count;
    public float    speedMultiplier;
    
}
}
