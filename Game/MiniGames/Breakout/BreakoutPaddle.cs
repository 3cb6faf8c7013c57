/*
 * A paddle that resizes smoothly when a wide-paddle powerup starts or ends, and that reports enemy
 * contacts to the game manager. GoWide starts a coroutine that lerps the x scale from the current
 * width toward wideWidth or startWidth over scaleTime seconds. Each frame it updates CurrentWidth
 * and counter-scales a ball seated on the paddle. It also recomputes the input handler's travel
 * limit with the same formula the level manager uses.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.Breakout
{
    public class BreakoutPaddle : BreakoutCollidableObject
    {
        public Animator paddleAnimator;
        public float startWidth = 5;
        public float wideWidth = 10;
        public float startPositionY = -16;
        public float CurrentWidth { get; set; }

        private Vector3 _startScale;
        private Vector3 _endScale;
        private bool _isWide;
        public float scaleTime = .5f;

        public void GoWide(bool inWide)
        {
            // Repeated requests are ignored, so catching a second wide powerup while wide doesn't
            // restart the animation.
            if (inWide == _isWide) return;
            _isWide = inWide;
            // Stops a resize in progress so two ScaleIt coroutines never fight. The new lerp
            // starts from the current, partly scaled width.
            StopAllCoroutines();
            _startScale = transform.localScale;
            _endScale = new Vector3(inWide ? wideWidth : startWidth, 1, 1);
            StartCoroutine(ScaleIt());
            if (inWide) BreakoutAudio.PaddleGrow();
            else if ((int)transform.localScale.x > (int)startWidth) BreakoutAudio.PaddleShrink();
        }

        IEnumerator ScaleIt()
        {
            // f grows by deltaTime / scaleTime. With scaleTime 0.5 at 60 frames per second, that
            // is about 30 frames.
            for (float f = 0f; f < 1f; f += Time.deltaTime / scaleTime)
            {
                transform.localScale = Vector3.Lerp(_startScale, _endScale, f);
                CurrentWidth = transform.localScale.x;
                var ball = GetComponentInChildren<BreakoutBall>();
                if (ball)
                    ball.transform.localScale = new Vector2(1 / CurrentWidth, 1);
                CurrentWidth = transform.localScale.x;
                _game.inputHandler.MaxLeftRightPaddle = (_game.levelManager.levelRight.transform.position.x - _game.levelManager.levelRight.transform.localScale.x / 2) - (CurrentWidth / 2) + 0.5f;
                yield return null;
            }
        }

        /// <summary>
        /// Only the three enemy types are forwarded. Any other contact is ignored.
        /// </summary>
        void OnCollisionEnter2D(Collision2D inCollision)
        {
            var col = inCollision.gameObject.GetComponent<BreakoutCollidableObject>();
            if (col.collidableType == BreakoutData.EBoardData.ENEMY_BLOCKDROPPER
             || col.collidableType == BreakoutData.EBoardData.ENEMY_BOUNCY
             || col.collidableType == BreakoutData.EBoardData.ENEMY_FLOATY)
                _game.enemyHit(inCollision.transform);

        }
    }
}
