/*
 * Asset holding whack-a-phantom tile sets and game sequences as serialized lists, editable in the
 * Unity inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class WhackAPhantom_GameData_Scriptable : ScriptableObject
{
    public List<WhackAPhantom_GameData.Tiles> tiles = new List<WhackAPhantom_GameData.Tiles>();
    public List<WhackAPhantom_GameData.Games> games = new List<WhackAPhantom_GameData.Games>();
    
}
