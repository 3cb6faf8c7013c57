/*
 * Drives a target group's motion through an Animator. A Move trigger starts it, and setting the
 * animator speed to zero freezes it in place. A Reset trigger restores normal speed and rewinds
 * it. Each step runs before the base group's own handling.
 */
using UnityEngine;

namespace MiniGames.CarnivalDarts
{
	public class CarnivalDartsAnimatedTargetGroup : CarnivalDartsTargetGroup
	{
		#region Fields
		[SerializeField] private Animator _animator = null;

		private const string ANIMCONTROLLER_TRIGGER_RESET = "Reset";
		private const string ANIMCONTROLLER_TRIGGER_MOVE = "Move";
		#endregion

		#region CarnivalDartsTargetGourp Implementation
		protected override void StartMovement()
		{
			_animator.SetTrigger(ANIMCONTROLLER_TRIGGER_MOVE);
			_animator.speed = 1.0f;

			base.StartMovement();
		}

		protected override void StopMovement()
		{
			// Zero speed pauses the current animation pose rather than resetting it, so
			// StartMovement can resume or restart from the Move trigger.
			_animator.speed = 0;

			base.StopMovement();
		}

		protected override void Reset()
		{
			_animator.speed = 1.0f;
			_animator.SetTrigger(ANIMCONTROLLER_TRIGGER_RESET);

			base.Reset();
		}
		#endregion
	}
}
