using UnityEngine;


namespace MiniGames.Bowling
{
    /// <summary>
    /// Sits on the gutter walls and reports ball contact as a gutter hit.
    /// </summary>
    public class BowlingWallBody : MonoBehaviour
    {
        public BowlingWallBody()
        {
        }

        void OnCollisionEnter(Collision col) {
            // if the ball has hit this wall, report a gutter collision to the game
            if (col.gameObject.name == "BallBody") {
                var bowlingGameManager = MiniGameBase<BowlingGameManager, BowlingData>.instance;
                bowlingGameManager.GutterCollision(col);
            }
        }
    }

}   // namespace MiniGames.Bowling
