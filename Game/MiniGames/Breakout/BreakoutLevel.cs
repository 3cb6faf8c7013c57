/*
 * Empty component with no fields or methods of its own.
 */
using UnityEngine;

namespace MiniGames.Breakout
{
    public class BreakoutLevel : MonoBehaviour
    {
    
    }
}
