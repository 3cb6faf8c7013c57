/*
 * Serializable shapes for whack-a-phantom level data. A Tile pairs a hole index with a phantom
 * type, a Tiles groups tiles, and a Game entry holds a delay and a tile index, with Games listing
 * those entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class WhackAPhantom_GameData : MonoBehaviour
{
	
    [System.Serializable]	
    public class Tile
    {
        public int holeIndex;
        public int phantomType;
    }
	
    [System.Serializable]	
    public class Tiles
    {
        public List<Tile> tile = new List<Tile>();
    }

    [System.Serializable]	
    public class Game
    {
        public float delay;
        public int tileIndex;
    }
	
    [System.Serializable]
    public class Games
    {
        public List<Game> game = new List<Game>();
    }
}
