/*
 * Raises an eye as the runner approaches and lowers it after the runner has passed it by
 * activateDistance. While the eye is up, each poke plays a poked animation and emits gems at the
 * poke point. Update picks which check to run from _canBePoked, which ActivateEye sets and
 * DeactivateEye clears.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
	public class EyePopper : MonoBehaviour
	{
		public float activateDistance = 10.0f;
        private float _activateDistanceShift = 2.0f;

		public GemEmitter   gemEmitter;
		private int gemReward = 1;

		public Animation eyeAnimation;
		public AnimationClip eyeIdleDown;
		public AnimationClip eyePopup;
		public AnimationClip eyeIdleUp;
		public AnimationClip eyePoked;

		private PhantomRunGameManager _game;
		private bool _canBePoked;
		
		private void OnEnable()
		{
			if (eyeAnimation)
			{
				eyeAnimation.Play(eyeIdleDown.name);
			}

			_canBePoked = false;
		}

        private void Start()
        {
            _game = MiniGameBase<PhantomRunGameManager, PhantomRunData>.instance;
            // The gem reward comes from a balance chart entry and stays 1 when none is found.
            var gemValue = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("20419", true);
            
            if (gemValue != null)
                gemReward = gemValue.Int;
        }

        private void Update()
        {
            if (_game && !_game.IsPaused())
            {
                float eyePosition = transform.position.x;
                float playerPosition = _game.gameMover.transform.position.x;
                // The mover's speed replaces the shift every frame, so faster runs raise the eye
                // earlier.
                _activateDistanceShift = _game.gameMover.speed;

                //the eye pops up... then you pass it
                if (!_canBePoked)
                {
                    // Example: with activateDistance 10, speed 8 and the eye at x 50, the eye
                    // rises once the mover reaches x 32 and lowers once the mover reaches x 60.
                    float newPosition = eyePosition - _activateDistanceShift - playerPosition;
                    if (eyePosition > playerPosition && newPosition <= activateDistance)
                    {
                        ActivateEye();
                    }
                }
                else // the eye pushes down when you reach it
                {
                    float distance = playerPosition - eyePosition;

                    if (playerPosition >= eyePosition && distance >= activateDistance)
                    {
                        DeactivateEye();
                    }
                }
            }
        }
		
		public void EyePoked(Vector3 inPokePosition)
		{
			if (!_canBePoked || !eyeAnimation)
				return;
			
			eyeAnimation.CrossFade(eyePoked.name);
			eyeAnimation.CrossFadeQueued(eyeIdleUp.name);
			
			gemEmitter.transform.position = inPokePosition;
			// A zero rate and delay emit one gem per frame until gemReward gems are out; each poke
			// restarts the count.
			gemEmitter.StartEmitter(gemReward, 0.0f, 0.0f, true);
			
			PhantomRunAudio.PlayEyePopperPoked();
		}
		
		void ActivateEye()
		{
			if (eyeAnimation)
			{
				eyeAnimation[eyePopup.name].speed = 1.0f;
				eyeAnimation[eyePopup.name].time = 0.0f;
				eyeAnimation.CrossFade(eyePopup.name);
				eyeAnimation.CrossFadeQueued(eyeIdleUp.name);
				
				_canBePoked = true;
				
				PhantomRunAudio.PlayEyePopperRise();
				PhantomRunAudio.StartEyePopperLoop(transform.position, 0.5f);
			}
		}
		
		void    DeactivateEye()
		{
			if (eyeAnimation)
			{
				// Playing the pop-up clip backwards from its end lowers the eye along the same
				// motion.
				eyeAnimation[eyePopup.name].speed = -1.0f;
				eyeAnimation[eyePopup.name].time = eyeAnimation[eyePopup.name].length;
				eyeAnimation.CrossFade(eyePopup.name);
				eyeAnimation.CrossFadeQueued(eyeIdleDown.name);
				
				_canBePoked = false;
				
				PhantomRunAudio.StopEyePopperLoop();
				PhantomRunAudio.PlayEyePopperLower();
			}
		}
	}
}
