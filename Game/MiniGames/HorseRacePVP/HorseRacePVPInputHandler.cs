/*
 * Turns a tap, click, Space, Up Arrow or Return into a jump for the local horse, and has the game
 * manager send the jump when the horse actually jumps.
 */
using UnityEngine;
using MiniGames.HorseRacePVP;

namespace MiniGames.HorseRacePVP
{
	public class HorseRacePVPInputHandler : MonoBehaviour
	{
		#region references
		private HorseRacePVPGameManager _game;

		#endregion		
		#region mono behaviors
		
		void Start () 
		{
			_game = HorseRacePVPGameManager.instance;
		}
		
		void Update () 
		{
			bool pressed = 	(Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began) ||
							Input.GetMouseButtonDown(0) ||
							Input.GetKeyDown(KeyCode.Space) ||
							Input.GetKeyDown(KeyCode.UpArrow) ||
							Input.GetKeyDown(KeyCode.Return);
			if(pressed)
			{
				// On mobile a tap counts only when no UI object is under it, so tapping buttons
				// doesn't also jump; on other platforms every press counts.
				if(UICamera.hoveredObject == UICamera.fallThrough || !CorePlatformUtils.IsMobile)
				{
					HandleHorseRaceTouch();
				}
			}
		}
		
		#endregion
		#region input handling
		
		//handle input events
		void HandleHorseRaceTouch()
		{
			//Allow it to work before we're actually racing
			if(_game.Player != null)
			{
				switch(_game.State)
				{
					case HorseRacePVPGameManager.GameState.WAITING_FOR_START:
					case HorseRacePVPGameManager.GameState.RACE_INTRO:
					case HorseRacePVPGameManager.GameState.WAITING_FOR_INTRO_COMPLETE:
					case HorseRacePVPGameManager.GameState.RACING:
						// Only a true result from jump sends the jump message to the opponent; the
						// intro states are included so a jump also works before the race begins.
						if(_game.Player.jump(false))
						{
							_game.OnPlayerJump();
						}
						break;
				}
			}
		}
		
		#endregion
	}
}
