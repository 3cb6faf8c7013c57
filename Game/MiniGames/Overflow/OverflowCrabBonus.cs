/*
 * Shows a clickable crab for a limited time and awards bonus gems when it is clicked. ShowCrab
 * starts a countdown from duration. Update counts it down, raycasts mouse clicks against this
 * object to reach OnClick, and starts hiding once one second remains. HideCrab starts the hide
 * coroutine only once per showing, guarded by _hiding, and the coroutine ends the cycle by setting
 * the timer negative, which leaves Update idle.
 */
using System.Collections;

using UnityEngine;

namespace MiniGames.Overflow
{
	public class OverflowCrabBonus : MonoBehaviour
	{
		public Animation crabAnimation;
		public ParticleSystem crabShowFX;
		public ParticleSystem gemBonusFX;

		public float duration = 5f;

		float _timer = 0f;
		bool _clicked = false;

		OverflowGameManager _game;
		bool _hiding = false;

		void Start()
		{
			_game = OverflowGameManager.instance;
		}

		void Update()
		{
			if ( _timer > 0 )
			{
				_timer -= Time.deltaTime;

				// At 1 second left the hide begins, so the final second covers the disappear
				// animation before the coroutine clears the timer.
				if( _timer <= 1.0f && !_hiding )
				{
					HideCrab();
				}
				else if ( _game && !_game.IsPaused() && Input.GetMouseButtonDown( 0 ) )
				{
					// Detect and hit
					Ray r = _game.gameCamera.ScreenPointToRay( Input.mousePosition );
					RaycastHit hit;
					
					// Only colliders on the MiniGame layer are tested, and the hit counts only if
					// it is this object's own collider.
					int layerMask = LayerMask.GetMask("MiniGame");

					if (Physics.Raycast(r, out hit, 1000.0f, layerMask)) 
					{ 
						if (hit.collider.gameObject == gameObject)
						{
							OnClick();
						}
					}
				}
			}
		}

		public void Reset()
		{
			// Stops a pending hide so its delayed collider change and sound cannot fire after this
			// reset.
			this.StopAllCoroutines();

			if ( crabAnimation )
			{
				crabAnimation.Play( "Idle_Below" );
			}

			_hiding = false;
			_clicked = false;
			_timer = -1;
		}

		public void ShowCrab()
		{
			_timer = duration;

			// Make sure we can click on crab
			if ( GetComponent<Collider>() )
			{
				GetComponent<Collider>().enabled = true;
			}

			if ( crabAnimation )
			{
				crabAnimation.CrossFade( "Appear" );
				crabAnimation.CrossFadeQueued( "Idle_Above" );
			}

			if ( crabShowFX )
			{
				crabShowFX.Play();
			}
			OverflowAudio.PlayBucketCrabApp();

			_hiding = false;
			_clicked = false;
		}

		void HideCrab()
		{
            // After a click the collider is switched off at once, so the raycast cannot hit it
            // again and award gems twice during the hide animation.
            if (_clicked && GetComponent<Collider>() != null)
            {
                GetComponent<Collider>().enabled = false;
            }

			if( !_hiding )
			{
				_hiding = true;
				StartCoroutine( HideCrabInternal() );
			}
		}

		IEnumerator HideCrabInternal()
		{
			if ( crabAnimation )
			{
				crabAnimation.CrossFade( "Disappear" );
				crabAnimation.CrossFadeQueued( "Idle_Below" );
			}

			yield return new WaitForSeconds( 1 );

			if ( GetComponent<Collider>() )
			{
				GetComponent<Collider>().enabled = false;
			}
			// The disappear sound plays only on timeout; a clicked crab has already played the gem
			// sound.
			if( !_clicked )
			{
				OverflowAudio.PlayBucketCrabDisapp();
			}

			_timer = -1f;
		}

		void OnClick()
		{
			if ( _timer > 0 )
			{
				if ( gemBonusFX )
				{
					gemBonusFX.Play();
				}
				OverflowAudio.PlayBucketCrabGems();

				int bonusGems = 0;

				// The bonus amount comes from a balance lookup and stays 0 when no entry is found.
				MiniGameBalanceDef balanceDef = MiniGameBalanceChartData.GetDefWithDefID( "21149", true );

				if ( balanceDef != null )
				{
					bonusGems = balanceDef.Int;
				}

				if ( _game )
				{
					_game.AwardBonusGems( bonusGems );
				}
				_clicked = true;

				HideCrab();
			}
		}
	}
}
