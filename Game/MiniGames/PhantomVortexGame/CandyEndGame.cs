/*
 * Declares an empty component with no fields or behavior.
 */
using UnityEngine;

namespace MiniGames.PhantomVortexGame
{
    public class CandyEndGame : MonoBehaviour
    {
    
    }
}
