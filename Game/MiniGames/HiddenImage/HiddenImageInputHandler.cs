/*
 * Turns touch and mouse input into taps, camera drags and camera zooms for the hidden-image game,
 * and runs every frame in LateUpdate. A gesture starts in the clicking state. It becomes dragging
 * once it moves far enough, or zooming for two touches, two mouse buttons or the scroll wheel.
 * Releasing a gesture that is still a click raycasts it as a tap onto the game manager. Every
 * gesture end calls endClickAll, which starts CheckBounds to ease the camera back inside the soft
 * zoom and offset limits.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.HiddenImage
{
	public class HiddenImageInputHandler : MonoBehaviour
	{
		private enum inputState
		{
			none,
			clicking,
			dragging,
			zooming
		}

		public bool cheat;

		private HiddenImageGameManager _game;

		public Camera gameCamera;

		public float startCameraDistance = -70f;

		[Header("Zoom Controls")]
		public float zoomDamp = 50f;

		public float zoomDampOver = 7f;

		public float zoomDampUnder = 1f;

		[Tooltip("Once the 'soft' threshholds are passed, the zoom damping will fall from 'zoomDamp' to 0 the closer the camera gets to the 'hard' threshhold.")]
		public float minCameraDistance_soft = -15f;

		public float minCameraDistance_hard = -10f;

		public float maxCameraDistance_soft = -75f;

		public float maxCameraDistance_hard = -85f;

		[Header("Move Controls")]
		public float nearDragSpeed = 8f;

		public float farDragSpeed = 60f;

		[Tooltip("How far the camera can move to the sides at minCameraDistance_soft.")]
		public float minOffset_soft = 18f;

		public float minOffset_hard = 28f;

		[Tooltip("How far the camera can move to the sides at maxCameraDistance_soft.")]
		public float maxOffset_soft;

		public float maxOffset_hard = 10f;

		[Tooltip("Controls how fast the drag falloff occurs when past the soft bounds - going too low will cause flickering :(")]
		public float newMoveDamp = 0.65f;

		[Tooltip("Controls how long it takes to return the camera to in-bounds")]
		public float returnTime = 0.25f;

		/// <summary>
		/// Set when the last zoom step left the camera past a soft limit; pinches that push further
		/// past it then use the smaller zoomDampOver or zoomDampUnder factor.
		/// </summary>
		private bool _overZoom;

		private bool _underZoom;

		private float _cameraDistance;

		private float _lastZoom;

		private inputState state;

		private Vector3 _panOrigin;

		private Vector3 _panCurrent;

		/// <summary>
		/// Number of mouse buttons (left and right) currently held; the first press acts like one
		/// touch and the second like two.
		/// </summary>
		private int _mouseTouchCount;

		private int _touchCount;

		private Vector3 _t0;

		private Vector3 _t1;

		private int _oldTouchCount;

		private Vector3 _dir;

		private Vector3 _oldCamPosition;

		private float _camHeight;

		private float _newZoom;

		private Vector3 _zoomCenter;

		private float _clamp;

		private float _screenDragClamp;

		private void Start()
		{
			_game = MiniGameBase<HiddenImageGameManager, HiddenImageData>.instance;
			// With the defaults this is -75 - (-15) = -60, the span that getCameraClamp divides
			// by.
			_cameraDistance = maxCameraDistance_soft - minCameraDistance_soft;
		}

		public void InitCamera()
		{
			if ((bool)gameCamera)
			{
				gameCamera.transform.position = new Vector3(0f, 0f, startCameraDistance);
			}
		}

		private void LateUpdate()
		{
			// While an object is being handled, the game is not running, or a hint was clicked,
			// any active gesture is ended and input is ignored.
			if ((bool)_game.HitObject || _game.gameState != HiddenImageGameManager.EgameState.gameRunning || _game.hintClicked)
			{
				if (state == inputState.dragging || state == inputState.zooming || state == inputState.clicking)
				{
					endClickAll();
				}
				return;
			}
			_touchCount = Input.touchCount;
			if (_touchCount != 0)
			{
				_t0 = Input.GetTouch(0).position;
				switch (_touchCount)
				{
				case 1:
					if (_oldTouchCount == 0)
					{
						startClick1(_t0);
					}
					else if (_oldTouchCount == 2)
					{
						// Going from two touches to one resumes straight into dragging, so lifting
						// one pinch finger is not taken as a tap.
						startClick1(_t0);
						state = inputState.dragging;
					}
					_panCurrent = _t0;
					break;
				case 2:
					_t1 = Input.GetTouch(1).position;
					// A new second finger, or two touches while not zooming, starts a zoom from
					// the current midpoint.
					if (_oldTouchCount == 1 || state != inputState.zooming)
					{
						startClick2(_t1);
					}
					_panCurrent = (_zoomCenter = (_t1 + _t0) / 2f);
					break;
				}
			}
			else
			{
				if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
				{
					if (_mouseTouchCount++ == 0)
					{
						startClick1(Input.mousePosition);
					}
					else
					{
						startClick2(Input.mousePosition);
					}
				}
				if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
				{
					if (--_mouseTouchCount == 0)
					{
						// The last button released may count as a tap in endClick1; releasing one
						// of two only ends the zoom.
						endClick1();
					}
					else
					{
						endClick2();
					}
				}
				if (_mouseTouchCount == 1)
				{
					_panCurrent = Input.mousePosition;
				}
				else if (_mouseTouchCount == 2)
				{
					_panCurrent = (_zoomCenter = Input.mousePosition);
				}
				else if (Input.GetAxis("Mouse ScrollWheel") != 0f)
				{
					state = inputState.zooming;
					_panCurrent = (_zoomCenter = Input.mousePosition);
				}
			}
			// The finger lift has to be caught here, because _touchCount is already 0 and the
			// touch branch above did not run.
			if (_oldTouchCount == 1 && _touchCount == 0)
			{
				endClick1();
			}
			_oldTouchCount = _touchCount;
			if (_touchCount == 0 && _mouseTouchCount == 0 && Input.GetAxis("Mouse ScrollWheel") == 0f)
			{
				if (state != inputState.none)
				{
					endClickAll();
				}
			}
			else
			{
				if (state == inputState.none)
				{
					return;
				}
				switch (state)
				{
				case inputState.clicking:
					// The threshold is in squared screen pixels. Resetting the origin to the
					// current point lets the drag start from here without a jump.
					if (Vector3.SqrMagnitude(_panOrigin - _panCurrent) > MiniGameBase<HiddenImageGameManager, HiddenImageData>.data.dragAmmount)
					{
						state = inputState.dragging;
						_oldCamPosition = gameCamera.transform.position;
						_panOrigin = _panCurrent;
					}
					break;
				case inputState.dragging:
					gameCamera.transform.position = dragIt();
					break;
				case inputState.zooming:
					if (_touchCount != 2 && _mouseTouchCount != 2 && Input.GetAxis("Mouse ScrollWheel") == 0f)
					{
						endClickAll();
					}
					else
					{
						if (_touchCount != 0)
						{
							_newZoom = Vector3.Distance(_t0, _t1);
							if (_overZoom && _newZoom < _lastZoom)
							{
								// Pinch distance change in pixels, scaled by 0.001; for example,
								// spreading by 100 pixels with zoomDamp 50 moves the camera 5
								// units.
								_camHeight = (_newZoom - _lastZoom) * (zoomDampOver * 0.001f);
							}
							else if (_underZoom && _newZoom > _lastZoom)
							{
								_camHeight = (_newZoom - _lastZoom) * (zoomDampUnder * 0.001f);
							}
							else
							{
								_camHeight = (_newZoom - _lastZoom) * (zoomDamp * 0.001f);
							}
							_lastZoom = _newZoom;
						}
						else
						{
							_camHeight = Input.GetAxis("Mouse ScrollWheel") * 40f;
						}
						// Moves toward a point 5 units along the ray under the zoom center, so
						// zooming heads to what is under the fingers or cursor; a negative step
						// moves away.
						_dir = Vector3.MoveTowards(gameCamera.transform.position, Camera.main.ScreenPointToRay(_zoomCenter).GetPoint(5f), _camHeight);
						if (Input.GetAxis("Mouse ScrollWheel") != 0f)
						{
							// Scrolling stops at the soft limits, but pinching may reach the hard
							// limits and is pulled back later by CheckBounds.
							_dir.z = Mathf.Clamp(_dir.z, maxCameraDistance_soft, minCameraDistance_soft);
						}
						else
						{
							_dir.z = Mathf.Clamp(_dir.z, maxCameraDistance_hard, minCameraDistance_hard);
						}
						_overZoom = (_underZoom = false);
						if (_dir.z > minCameraDistance_soft)
						{
							_underZoom = true;
							if (_dir.z >= minCameraDistance_hard)
							{
								// At the hard near limit, x and y are held so that further
								// pinching cannot slide the camera sideways.
								_dir.x = gameCamera.transform.position.x;
								_dir.y = gameCamera.transform.position.y;
							}
						}
						else if (_dir.z < maxCameraDistance_soft)
						{
							_overZoom = true;
						}
						gameCamera.transform.position = _dir;
					}
					break;
				}
			}
		}

		private void startClick1(Vector3 inPos)
		{
			state = inputState.clicking;
			_oldCamPosition = gameCamera.transform.position;
			_panOrigin = inPos;
			StopCoroutine(CheckBounds());
		}

		private void startClick2(Vector3 inPos)
		{
			_oldCamPosition = gameCamera.transform.position;
			if (_touchCount != 0)
			{
				_panOrigin = (_t1 + _t0) / 2f;
				_lastZoom = Vector3.Distance(_t0, _t1);
			}
			else
			{
				_panOrigin = inPos;
			}
			state = inputState.zooming;
		}

		private void endClick1()
		{
			if (state == inputState.clicking)
			{
				// Only a gesture that never became a drag or a zoom counts as a tap, tested at its
				// starting screen point. A hit stores the parent selectable component, which may
				// be null.
				if (Physics.Raycast(gameCamera.ScreenPointToRay(_panOrigin), out var hitInfo))
				{
					_game.HitObject = hitInfo.transform.GetComponentInParent<HiddenImageSelectableObject>();
				}
				else
				{
					Ray ray = gameCamera.ScreenPointToRay(_panOrigin);
					// The miss point is |camera z| - 3 along the ray; from z = -70 that is 67
					// units, which lands roughly on the z = -3 plane.
					_game.setbad(true, ray.GetPoint(Mathf.Abs(gameCamera.transform.position.z) - 3f), string.Empty);
				}
			}
			endClickAll();
		}

		private void endClick2()
		{
			endClickAll();
		}

		public void endClickAll()
		{
			state = inputState.none;
			_touchCount = (_mouseTouchCount = 0);
			StartCoroutine(CheckBounds());
		}

		private IEnumerator CheckBounds()
		{
			_overZoom = (_underZoom = false);
			Vector3 start = new Vector3(gameCamera.transform.position.x, gameCamera.transform.position.y, gameCamera.transform.position.z);
			_clamp = getCameraClamp();
			float offsetClamp = Mathf.Lerp(minOffset_soft, maxOffset_soft, _clamp);
			// For example, at z = -45 the clamp fraction is 0.5, giving offsetClamp = Lerp(18, 0,
			// 0.5) = 9 with the default offsets.
			Vector3 end = new Vector3(Mathf.Clamp(start.x, 0f - offsetClamp, offsetClamp), Mathf.Clamp(start.y, 0f - offsetClamp, offsetClamp), Mathf.Clamp(start.z, maxCameraDistance_soft, minCameraDistance_soft));
			// Already in bounds: the coroutine waits one frame and ends without moving the camera.
			if (start.x == end.x && start.y == end.y && start.z == end.z)
			{
				yield return null;
				yield break;
			}
			// Each step cuts f by deltaTime / returnTime of its current value, so the camera
			// closes in on the bound gradually. Any new gesture changes state and stops the
			// return.
			for (float f = 1f; state == inputState.none && f >= 0f; f -= Time.deltaTime / (returnTime / f))
			{
				gameCamera.transform.position = Vector3.Slerp(end, start, f);
				yield return null;
			}
			if (state == inputState.none)
			{
				gameCamera.transform.position = end;
			}
		}

		private Vector3 dragIt()
		{
			float zoomFraction = getCameraClamp();
			_clamp = Mathf.Lerp(minOffset_soft, maxOffset_soft, zoomFraction);
			_screenDragClamp = Mathf.Lerp(minOffset_hard, maxOffset_hard, zoomFraction);
			float dragSpeed = Mathf.Lerp(nearDragSpeed, farDragSpeed, zoomFraction);
			// Fraction of the way from the soft to the hard side offset. For example, at zoom
			// fraction 0 (soft 18, hard 28), x = 23 gives 0.5.
			float overshootX = (Mathf.Abs(gameCamera.transform.position.x) - _clamp) / (_screenDragClamp - _clamp);
			float overshootY = (Mathf.Abs(gameCamera.transform.position.y) - _clamp) / (_screenDragClamp - _clamp);
			// Mathf.Lerp clamps to [0, 1], so inside the soft bounds the full speed applies; past
			// them it drops toward dragSpeed * newMoveDamp (8 to 5.2 up close). The viewport delta
			// is subtracted, so the image follows the finger.
			_dir = _oldCamPosition - gameCamera.ScreenToViewportPoint(_panCurrent - _panOrigin) * Mathf.Lerp(dragSpeed, dragSpeed * newMoveDamp, (overshootX > overshootY) ? overshootX : overshootY);
			return new Vector3(Mathf.Clamp(_dir.x, 0f - _screenDragClamp, _screenDragClamp), Mathf.Clamp(_dir.y, 0f - _screenDragClamp, _screenDragClamp), gameCamera.transform.position.z);
		}

		private float getCameraClamp()
		{
			// Maps z to 0 at minCameraDistance_soft and 1 at maxCameraDistance_soft; for example,
			// -15 gives 0, -75 gives 1 and -45 gives 0.5. Values past the soft limits fall outside
			// that range.
			return (gameCamera.transform.position.z - minCameraDistance_soft) / _cameraDistance;
		}
	}
}
