// ------------------------------------------------------------------------
// ClawJoystickHandler.cs
// ------------------------------------------------------------------------
using MiniGames;

namespace MiniGames.ClawMachine
{
	public class ClawJoystickHandler : MiniGameObject
	{
		// Private.
		private Claw3DGameManager gameManager;

		// Public.
		public UIJoystick joystick;

		/// <summary>
		/// Caches the Claw3DGameManager singleton and the UIJoystick on this object, replacing any
		/// inspector-assigned joystick.
		/// </summary>
		public override void MAwake()
		{
			base.MAwake();
			gameManager = Claw3DGameManager.instance;

			joystick = GetComponent<UIJoystick>();
		}

		public override void MUpdate()
		{
			base.MUpdate();

			// Copies the joystick position into the manager every update, for the manager to read.
			gameManager.joystickPos = joystick.position;
		}
	}
}
