/*
 * A falling pickup. While the game state is gameRunning it moves down in world space at moveSpeed
 * and spins about its y axis. Touching the paddle applies its effect through the game and level
 * managers. Touching the bottom wall just removes it. Every destruction, including a pickup, also
 * plays the destroy sound from OnDestroy.
 */
using UnityEngine;

namespace MiniGames.Breakout
{
    public class BreakoutPowerup : MonoBehaviour
    {
        /// <summary>
        /// The explicit 0 makes WIDEPADDLE the default value of PowerupType.
        /// </summary>
        public enum EPowerupType { WIDEPADDLE = 0, MULTIBALL, RESETBALLSPEED, EXTRALIFE, POWERBALL }
        public EPowerupType PowerupType { get; set; }
        public float moveSpeed = 10;
        public float rotateSpeed = 10;
        public MeshRenderer myRenderer;
        BreakoutGameManager _game;

        void Start()
        {
            _game = MiniGameBase<BreakoutGameManager, BreakoutGameData>.instance;
        }

        public void hitPaddle()
        {
            _game.powerupCaught();
            if (PowerupType == EPowerupType.WIDEPADDLE)
                _game.inputHandler.paddle.GoWide(true);
            else
            {
                // Any other powerup type ends a wide paddle before its own effect applies.
                _game.inputHandler.paddle.GoWide(false);
                switch (PowerupType)
                {
                    case EPowerupType.MULTIBALL: _game.levelManager.SpawnMultiBall(); break;
                    case EPowerupType.RESETBALLSPEED: _game.levelManager.ResetBallSpeed(); break;
                    case EPowerupType.EXTRALIFE: _game.ExtraLife(); break;
                    case EPowerupType.POWERBALL: _game.levelManager.PowerBall(); break;
                }
            }
            BreakoutAudio.PowerupPickup();
            // Destroying the pickup triggers OnDestroy, so the destroy sound follows the pickup
            // sound.
            Destroy(gameObject);
        }

        void Update()
        {
            if (_game.gameState != BreakoutGameManager.EgameState.gameRunning) return;
            transform.Translate(-Vector3.up * (Time.deltaTime * moveSpeed), Space.World);
            transform.Rotate(0, -Time.deltaTime * rotateSpeed, 0);
        }

        void OnDestroy()
        {
            BreakoutAudio.PowerupDestroy();
        }

        /// <summary>
        /// Only contacts with the paddle and the bottom wall act. Other collidable types pass
        /// through.
        /// </summary>
        void OnTriggerEnter2D(Collider2D inCollision)
        {
            var col = inCollision.GetComponent<BreakoutCollidableObject>();
            if (col.collidableType == BreakoutData.EBoardData.PADDLE)
                hitPaddle();
            else if (col.collidableType == BreakoutData.EBoardData.WALL_BOTTOM)
            {
                Destroy(gameObject);
                BreakoutAudio.PowerupStop();
            }
        }
    }
}
