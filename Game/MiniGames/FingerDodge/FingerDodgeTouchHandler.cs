/*
 * Moves the player to the pointer's world position, with x clamped to the data's limits. Update
 * waits until the game manager instance exists. After that, while the game runs, it moves the
 * player each frame if the screen is held or on a standalone build. Press and drag events from the
 * UI system record the touch state and forward presses to the game manager.
 */
namespace MiniGames.FingerDodge {
using UnityEngine;

public class FingerDodgeTouchHandler : MonoBehaviour
{
	private FingerDodgeGameManager gameManager;
	public bool _gameStart;
	public bool buttonDown;
	public float holdTime;
	public bool isDragging;
	public Transform player;
	public Camera playerCam;
	public Camera uiCam;
	public Vector3 currentTouchPos;
	
	private void OnPress(bool isPressed)
	{
		if(_gameStart)
		{
			currentTouchPos = UICamera.currentTouch.pos;
			buttonDown = isPressed;

			// Presses are always forwarded; releases are forwarded only on non-standalone builds.
			if(isPressed || !CorePlatformUtils.IsStandalone)
			{
				gameManager.ScreenPressed(isPressed);
			}
		}
		
	}

	void OnDrag(Vector2 delta)
	{
		currentTouchPos = UICamera.currentTouch.pos;
		isDragging = true;
		SetPlayerPosition();
		
		
		

	}

	private void OnDragEnd()
	{
		isDragging = false;
		holdTime = 0;

	}

	private void SetPlayerPosition()
	{
		// Uses the mouse position, not currentTouchPos. The negated camera z is the depth, which
		// puts the point on the z = 0 plane when the camera faces along +z.
		var screenCoords = Input.mousePosition;
		screenCoords.z = -playerCam.transform.position.z;
		Vector3 playerWorldPos = playerCam.ScreenToWorldPoint(screenCoords); 
		// Only x is clamped; the player's z is left unchanged.
		player.position = new Vector3(Mathf.Clamp(playerWorldPos.x, MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.data.minPlayerXPos, MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.data.maxPlayerXPos), playerWorldPos.y, player.position.z);
	}

	void Update()
	{
		
		if(_gameStart){//Duct taped this bool
			if(gameManager.GameStart)
			{
				if(buttonDown)
				{
					holdTime += Time.deltaTime;
				}

				if(buttonDown || CorePlatformUtils.IsStandalone)
                {
					if(gameManager.GameStart)
					{
						SetPlayerPosition();
					}
				}
			}
		}
        else
        {
            gameManager = MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance;
            if (gameManager != null)
            {
                _gameStart = true;
            }
        }

	}
}
}
