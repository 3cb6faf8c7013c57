/*
 * Turns mouse input into cube-holder rotation and cube taps. While the button is held, it adds to
 * the hold time and rotates cubeHolder by how far the mouse moved since the previous frame. On
 * release, a hold shorter than 0.2 seconds counts as a tap: it raycasts on the TouchCollision
 * layer and passes the hit object to handleCubeSelect. The game manager switches this component's
 * enabled flag to allow or block all of this.
 */
using UnityEngine;

namespace MiniGames.MatchingCube
{
	public class MatchingCubeInputHandler : MonoBehaviour
	{
		private MatchingCubeGameManager _game;
		private bool _isRotating = false;

		/// <summary>
		/// Degrees of rotation per pixel of mouse movement. For example, moving 10 pixels right
		/// gives (last.x - current.x) * 0.5 = -5 degrees about world Y.
		/// </summary>
		private float _rotationRate = 0.5f;
		private Vector3 _lastTouchPos;
		private Vector3 _currentTouchPos;
		private float _mouseDownTime;
		private float _rotationStopTime;

		public CubeHolder cubeHolder;

		void Start() 
		{
			_game = MiniGameBase<MatchingCubeGameManager, MatchingCubeData>.instance;
			_mouseDownTime = 0f;
		}

		void Update() 
		{
			// Mouse Controls

			bool isMouseDown = Input.GetMouseButtonDown(0);
			bool isMouseUp = Input.GetMouseButtonUp(0);
			
			if(isMouseDown || Input.GetMouseButton(0)) 
			{
				_mouseDownTime += Time.deltaTime;
				// The first held frame only records the position, so the cube does not jump by the
				// distance from an earlier touch.
				if(!_isRotating) 
				{
					_isRotating = true;
					_currentTouchPos = _lastTouchPos = Input.mousePosition;
				}
				else 
				{
					_lastTouchPos = _currentTouchPos;
					_currentTouchPos = Input.mousePosition;
					HandleMatchingCubeTouch();
				}
			} 
			else 
			{
				_isRotating = false;
				StopRotate();
			}

			if(isMouseUp)
			{
				// this was a tap
				// cubes are on the touchcollision layer
				if(_mouseDownTime < .2)
				{
					Ray ray = _game.gameCamera.ScreenPointToRay(_currentTouchPos);
					float dist = _game.gameCamera.farClipPlane;
					int toucheableLayer = LayerMask.GetMask("TouchCollision");

					RaycastHit hit;
			        if (Physics.Raycast(ray, out hit, dist, toucheableLayer))
			        {
						_game.handleCubeSelect(hit.transform.gameObject);
			        }
				}

				_mouseDownTime = 0f;
			}
		}
		
		private void HandleMatchingCubeTouch()
		{
			// The rotate sound restarts on each moving frame and stops once the mouse has been
			// still for more than 0.1 seconds.
			if(_currentTouchPos.x != _lastTouchPos.x || _currentTouchPos.y != _lastTouchPos.y) {
				// it's moving - update _rotationStopTime
				MatchingCubeAudio.PlayCubeRotate();
				_rotationStopTime = 0f;
			} else {
				_rotationStopTime += Time.deltaTime;
				
				if(_rotationStopTime > .1) {
					StopRotate();
				}
			}
			
			// rotate cube holder
			cubeHolder.transform.Rotate((_currentTouchPos.y - _lastTouchPos.y) * _rotationRate,
                                       (_lastTouchPos.x - _currentTouchPos.x) * _rotationRate, 0, Space.World);
		}

		void StopRotate() {
			_rotationStopTime = 0f;
			MatchingCubeAudio.StopCubeRotate();
		}

		/// <summary>
		/// Only stops the rotate sound. ExitGame calls it.
		/// </summary>
		public void Destroy()
		{
			StopRotate();
		}
	}
}
