using UnityEngine;

namespace MiniGames.ClawMachine 
{
	/// <summary>
	/// Holds the left or right move flag on the claw manager for as long as this button stays
	/// pressed.
	/// </summary>
	public class ButtonHandler : MonoBehaviour 
	{
		/// <summary>
		/// Stores if the button is currently being pressed.
		/// </summary>
		bool _buttonDown;
		/// <summary>
		/// Stores if the game has started.
		/// </summary>
		bool _gameStart;
		/// <summary>
		/// Stores the game manager.
		/// </summary>
		ClawGameManager gameManager;
		/// <summary>
		/// Stores if this handler is for the right button.
		/// </summary>
		public bool isRight;
		
		/// <summary>
		/// Sets the buttons to know when they're clicked.
		/// </summary>
		/// <param name="isPressed">Whether or not the button is pressed.</param>
		void OnPress(bool isPressed)
		{
			if(isPressed)
			{	
				_buttonDown = true;
			}
			else
			{
				_buttonDown = false;
			}
		}
		
		/// <summary>
		/// Checks for if the button is being pressed every frame to move.
		/// </summary>
		void Update()
		{	
			// The manager is looked up every frame until ClawGameManager.instance exists, and
			// movement is ignored until then.
			if(_gameStart)
			{
				if(_buttonDown)
				{
					// Any held button cancels setToMove before setting its direction flag.
					gameManager.setToMove = false;
					
					if(isRight)
					{
						gameManager.moveRight = true;
					}
					else
					{
						gameManager.moveLeft = true;
					}
				}
				else
				{
					// Each handler clears only its own direction, so holding both buttons leaves
					// both flags set.
					if(isRight)
					{
						gameManager.moveRight = false;
					}
					else
					{
						gameManager.moveLeft = false;
					}
				}
			}
			else
			{
				gameManager = ClawGameManager.instance;
				if(gameManager != null)
				{
					_gameStart = true;
				}
			}
		}
	}
}
