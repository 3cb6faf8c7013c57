using UnityEngine;

namespace MiniGames.PVPStack {
/// <summary>
/// Used to pass movement info from the layer group to the moving layer.
/// </summary>
public struct LayerMovementInfo {
    
    /// <summary>
    /// Value type, so each moving layer receives its own copy of the settings.
    /// </summary>
    public float    layerSize;
    public float    layerSpeed;
    public Direction spawnSide;
    public LayerType layerType;
    public Color    cakeColor;
    public Color    frostingColor;
    
    // -------------------
    public LayerMovementInfo(float inSize, float inSpeed, Direction inSpawnSide, 
            LayerType inType, Color inCakeColor, Color inFrostingColor) {
        layerSize = inSize;
        layerSpeed = inSpeed;
        spawnSide = inSpawnSide;
        layerType = inType;
        cakeColor = inCakeColor;
        frostingColor = inFrostingColor;
    }
}
}
