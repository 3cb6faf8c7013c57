/*
 * Turns mouse, touch or horizontal-axis input into move targets for the local player through the
 * game manager's MoveLocalPlayer. Input is ignored while the game is paused or the close button is
 * not idle. A held mouse button takes priority over the axis. Targets are limited to plus or minus
 * spawnWidth, which is read once in Start.
 */
using UnityEngine;

namespace MiniGames.FallingPhantoms
{
public class FallingPhantomsInputHandler : MonoBehaviour
{
	private FallingPhantomsGameManager _game = null;
	private float _minX = 0f;
	private float _maxX = 0f;

	/// <summary>
	/// Lets one more axis update run after the key is released, so the player stops where it
	/// stands.
	/// </summary>
	private bool _wasMovingLastFrame = false;

	void Start()
	{
		_game = FallingPhantomsGameManager.instance;

		_maxX = _game.spawnWidth;
		_minX = -_maxX;
	}

	void Update()
	{
		if(_game.IsPaused()) {
			return;
		}

		if(_game.uiManager.closeButton.state != UIButtonState.Idle) {
			// they're currently pressing the "new game" button - so don't move around
			return;
		}

		if(Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
		{
			Vector3 touchPosition = Input.mousePosition;
			HandleFallingPhantomsTouch(touchPosition);
		}
		else if (Input.GetAxisRaw("Horizontal") != 0f || _wasMovingLastFrame)	// PC: left/right keys or A/D, Mobile: joystick
		{
			float dir = Input.GetAxisRaw("Horizontal");

			if(dir < 0f) {
				_game.MoveLocalPlayer(new Vector3(_minX, 0f, 0f));
			} else if (dir > 0f) {
				_game.MoveLocalPlayer(new Vector3(_maxX, 0f, 0f));
			} else {
				// Targeting the player's own current x stops further movement.
				_game.MoveLocalPlayer(new Vector3(_game.Player.transform.position.x, 0f, 0f));
			}

			_wasMovingLastFrame = (dir != 0f);
		}
	}

	private void HandleFallingPhantomsTouch(Vector3 inTouchPos)
	{
		Ray ray = _game.gameCamera.ScreenPointToRay(inTouchPos);
		float dist = _game.gameCamera.farClipPlane;
		// Only colliders on the TouchCollision layer are hit. A miss leaves the previous move
		// target in place.
		int mask = LayerMask.GetMask("TouchCollision");		// for other colliders

		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, dist, mask)) {
			Vector3 movePos = Vector3.zero;
			movePos.x = Mathf.Clamp(hit.point.x, _minX, _maxX);
			movePos.y = 0;
			movePos.z = 0;

			_game.MoveLocalPlayer(movePos);
		}
	}
}
}
