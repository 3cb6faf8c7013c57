/*
 * Central sound board for the Breakout mini-game. Each game event has its own CoreAudioSource
 * field, assigned in the scene. Other Breakout code, such as the ball, plays them through static
 * wrappers and needs no reference to this component. Each wrapper goes through the shared instance
 * from MiniGameAudio and does nothing when that instance is absent. Most wrappers route through
 * PlaySound, which also ignores unassigned sources. A few wrappers stop the power-up fall or flame
 * source instead of playing a sound.
 */
using UnityEngine;

namespace MiniGames.Breakout
{
    public class BreakoutAudio : MiniGameAudio<BreakoutAudio>
    {
        public CoreAudioSource exitButton;
        public CoreAudioSource exitMenu;
        public CoreAudioSource returnToMenu;

        public CoreAudioSource ballFell;
        public CoreAudioSource ballHitPaddle;
        public CoreAudioSource ballHitWall;

        public CoreAudioSource blockDestroyed;
        public CoreAudioSource enemyDestroyed;

        public CoreAudioSource paddleGrow;
        public CoreAudioSource paddleShrink;

        public CoreAudioSource powerUpFall;
        public CoreAudioSource powerUpFlame;
        public CoreAudioSource powerUpPickup;
        public CoreAudioSource pickupStop;
        public CoreAudioSource phntmCollision;

        public CoreAudioSource brickGreyCrack;
        public CoreAudioSource brickGreyShatter;

        public CoreAudioSource enterProto;
        public CoreAudioSource enterSquid;
        public CoreAudioSource enterBat;

        public CoreAudioSource brickMetal;
        public CoreAudioSource text321;
        public CoreAudioSource textGo;

        public CoreAudioSource brickDrop;

        public CoreAudioSource selectLevelEnter;
        public CoreAudioSource textExit;
        /// <summary>
        /// TextExit passes this value as the delay argument to CoreAudioSource.Play. No other
        /// wrapper here uses a delay.
        /// </summary>
        public float textExitDelay = 0.5f;
        public CoreAudioSource playButtonClicked;
        public CoreAudioSource levelSelected;

        public CoreAudioSource howToPlayPopUp;


        /// <summary>
        /// Each wrapper below checks the shared instance first, so callers can use them even when
        /// no Breakout audio object is present.
        /// </summary>
        public static void ExitButtonClicked()
        {
            if (instance) instance.PlaySound(instance.exitButton);
        }
        public static void PlayExit()
        {
            if (instance) instance.PlaySound(instance.exitMenu);
        }
        public static void PlayReturnToMenu()
        {
            if (instance) instance.PlaySound(instance.returnToMenu);
        }


        public static void BallFell()
        {
            if (instance) instance.PlaySound(instance.ballFell);
        }
        public static void BallHitPaddle()
        {
            if (instance) instance.PlaySound(instance.ballHitPaddle);
        }
        public static void BallHitWall()
        {
            if (instance) instance.PlaySound(instance.ballHitWall);
        }


        public static void BlockDestroyed()
        {
            if (instance) instance.PlaySound(instance.blockDestroyed);
        }
        public static void EnemyDestroyed()
        {
            if (instance) instance.PlaySound(instance.enemyDestroyed);
        }


        public static void PaddleGrow()
        {
            if (instance) instance.PlaySound(instance.paddleGrow);
        }
        public static void PaddleShrink()
        {
            if (instance) instance.PlaySound(instance.paddleShrink);
        }


        public static void PowerupFall()
        {
            if (instance) instance.PlaySound(instance.powerUpFall);
        }
        /// <summary>
        /// Stops the fall source that PowerupFall started, instead of playing a sound.
        /// </summary>
        public static void PowerupDestroy()
        {
            if (instance) instance.powerUpFall.Stop();
        }
        public static void PowerupFlame()
        {
            if (instance) instance.PlaySound(instance.powerUpFlame);
        }
        public static void PowerupPickup()
        {
            if (instance) instance.PlaySound(instance.powerUpPickup);
        }
        /// <summary>
        /// Plays pickupStop. BreakoutBall calls it together with PowerupFlameDestroy when the
        /// power-ball timer runs out.
        /// </summary>
        public static void PowerupStop()
        {
            if (instance) instance.PlaySound(instance.pickupStop);
        }
        /// <summary>
        /// Stops the flame source that PowerupFlame started. The ball also calls it when the ball
        /// drops below the paddle's top edge.
        /// </summary>
        public static void PowerupFlameDestroy()
        {
            if (instance) instance.powerUpFlame.Stop();
        }
        public static void PhantomCollision()
        {
            if (instance) instance.PlaySound(instance.phntmCollision);
        }


        public static void BrickGreyCrack()
        {
            if (instance) instance.PlaySound(instance.brickGreyCrack);
        }
        public static void BrickGreyShatter()
        {
            if (instance) instance.PlaySound(instance.brickGreyShatter);
        }


        public static void EnterProto()
        {
            if (instance) instance.PlaySound(instance.enterProto);
        }
        public static void EnterSquid()
        {
            if (instance) instance.PlaySound(instance.enterSquid);
        }
        public static void EnterBat()
        {
            if (instance) instance.PlaySound(instance.enterBat);
        }

        public static void BrickMetal()
        {
            if (instance) instance.PlaySound(instance.brickMetal);
        }

        public static void Text321()
        {
            if (instance) instance.PlaySound(instance.text321);
        }
        public static void TextGo()
        {
            if (instance) instance.PlaySound(instance.textGo);
        }
        
        public static void BrickDrop()
        {
            if (instance) instance.PlaySound(instance.brickDrop);
        }
        
        public static void SelectLevelEnter()
        {
            if (instance) instance.PlaySound(instance.selectLevelEnter);
        }
        public static void TextExit()
        {
            if (instance) instance.PlaySound(instance.textExit, instance.textExitDelay);
        }
        
        public static void PlayButtonClicked()
        {
            if (instance) instance.PlaySound(instance.playButtonClicked);
        }
        public static void LevelSelected()
        {
            if (instance) instance.PlaySound(instance.levelSelected);
        }


        public static void HowToPlayPopUp()
        {
            if (instance) instance.PlaySound(instance.howToPlayPopUp);
        }

        /// <summary>
        /// Stops both the fall and flame sources, skipping either one that is not assigned.
        /// </summary>
        public static void StopLoopingAudio()
        {
            if (instance)
            {
                if (instance.powerUpFall != null) instance.powerUpFall.Stop();
                if (instance.powerUpFlame != null) instance.powerUpFlame.Stop();
            }
        }



        /// <summary>
        /// Shared by every wrapper that plays a sound. An unassigned source is ignored, and the
        /// delay defaults to 0.
        /// </summary>
        void PlaySound(CoreAudioSource src, float delay = 0f)
        {
            if (src != null) src.Play(delay);
        }
    }
}
