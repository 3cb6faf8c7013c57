/*
 * Tags a scene object with its board type and caches the game manager in Start for subclasses.
 */
using UnityEngine;

namespace MiniGames.Breakout
{
    public class BreakoutCollidableObject : MonoBehaviour
    {
        public BreakoutData.EBoardData collidableType;

        protected BreakoutGameManager _game;
        public virtual void Start()
        {
            _game = BreakoutGameManager.instance;
        }
    }
}
