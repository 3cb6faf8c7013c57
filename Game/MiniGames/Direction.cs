using UnityEngine;

namespace MiniGames
{
    /// <summary>
    /// Signs follow Unity's axes, where y grows upward, so Up means a positive y.
    /// </summary>
    public enum Direction
    {
        Left, 	//x<0
        Right, 	//x>0
        Up, 	//y>0
        Down,	//y<0
        None,
    }
}
