/*
 * Moves a pooled gem from where it spawned to a UI counter and credits it when it arrives.
 * OnEnable picks a random material, caches the game, pool and cameras, and restarts any tweeners.
 * AnimateToUI then starts a timed flight that Update advances. When the timer runs out, the gem is
 * despawned and one gem is earned.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
	public class Gem : MonoBehaviour
	{
		public Material[]   colors;
		
		// animate to mover
		float _timer;
		Vector3 _startPosition;
		float _totalTime;
		AnimationCurve _animCurve;
		
		PhantomRunGameManager _game;
		GameObjectPoolManager _poolManager;
		
		Camera _gameCam;
		Camera _uiCam;
		Vector3 _uiViewportPos;
		
		Renderer    _renderer;

		private void OnEnable()
		{
			// A negative timer means no flight is running.
			_timer = -1.0f;
			
			if (_renderer == null)
			{
				_renderer = GetComponent<Renderer>();
			}
			if (_renderer)
			{
				_renderer.material = colors[Random.Range(0, colors.Length)];
			}
			
			
			//store basic stuff
			_game = MiniGameBase<PhantomRunGameManager, PhantomRunData>.instance;
			_poolManager = _game.poolManager;
			
			_gameCam = _game.gameCamera.GetComponent<Camera>();
			_uiCam = _game.uiManager.uiCamera;
			
			transform.localScale = Vector3.one;

			UITweener[] tweeners = GetComponents<UITweener>();
			foreach (UITweener _tweener in tweeners)
			{
				_tweener.ResetToBeginning();
				_tweener.PlayForward();
			}
		}
		
		private void Update()
		{
			if (_timer >= 0.0f)
			{
				//animate my position over to the counter
				_timer -= Time.deltaTime;
				
				//get current world position of the UI target
				Vector3 viewportPos = _gameCam.ViewportToWorldPoint( _uiViewportPos );
				
				// Example: a total of 1 with 0.25 left gives progress 0.75 before the curve is
				// applied.
				float progress = Mathf.Clamp01(1.0f - _timer / _totalTime);
				float interpolate = _animCurve.Evaluate(progress);
				
				transform.position = Vector3.Lerp(_startPosition, viewportPos, interpolate);
				
				if (_timer <= 0.0f)
				{
					OnAnimateToDone();
				}
			}
		}
		
		public void AnimateToUI(Transform inUIObject, float inTime, AnimationCurve inCurve)
		{
			_totalTime = inTime;
			_timer = inTime;
			_startPosition = transform.position;
			
			_uiViewportPos = _uiCam.WorldToViewportPoint( inUIObject.position );
			
			Vector3 midViewPoint = _gameCam.WorldToViewportPoint( _game.gameMover.transform.position );
			// Takes the game mover's depth from the game camera, so the UI point is placed at the
			// mover's depth in the world.
			_uiViewportPos.z = midViewPoint.z;
			
			_animCurve = inCurve;
			if (_animCurve == null)
			{
				_animCurve = AnimationCurve.Linear(0, 0, 1, 1);
			}
		}
		
		void OnAnimateToDone()
		{
			_poolManager.Despawn(gameObject);
			
			_game.EarnGems(1);
		}
	}
}
