using UnityEngine;

namespace MiniGames.JourneysMineSweeper
{
	/// <summary>
	/// The play area's touch receiver (its Touchable passes the touch steps here): a tap asks the
	/// game to move there, a hold (once it has lasted HOLD_SECONDS; the touch manager passes the
	/// hold every frame) toggles a flag, a drag scrolls the board.
	/// </summary>
	public class JourneysMineSweeperCollider : MonoBehaviour
	{
		private const float HOLD_SECONDS = 0.5f;

		private JourneysMineSweeperGameManager _game;
		private int _holdFrame = -1;

		private void Start()
		{
			_game = MiniGameBase<JourneysMineSweeperGameManager, JourneysMineSweeperData>.instance;
		}

		public void TouchTap(Touchable inTouchable)
		{
			Vector3 point;
			if (_game != null && _game.CanTouchTap() && GroundPoint(inTouchable.startTouchPos, out point))
				_game.HandleTouchTap(point);
		}

		public void TouchHold(Touchable inTouchable)
		{
			Vector3 point;
			// The touch manager may pass the hold twice in a frame: the flag is toggled once.
			if (_game != null && _game.CanTouchTap() && inTouchable.downTime >= HOLD_SECONDS && inTouchable.downTime - Time.deltaTime < HOLD_SECONDS
				&& _holdFrame != Time.frameCount && GroundPoint(inTouchable.startTouchPos, out point))
			{
				_holdFrame = Time.frameCount;
				_game.HandleTouchTapHold(point);
			}
		}

		public void TouchDragStart(Touchable inTouchable)
		{
			if (_game != null)
				_game.StartDrag();
		}

		public void TouchDrag(Touchable inTouchable)
		{
			if (_game == null)
				return;
			// The board moves against the finger: one screen width scrolls the view by 9 cells.
			_game.HandleDrag(-inTouchable.deltaFromPreviousTouch.x * 9f / Mathf.Max(1, Screen.width));
		}

		public void TouchDragRelease(Touchable inTouchable)
		{
			if (_game != null)
				_game.EndDrag();
		}

		/// <summary>
		/// The point of the play area under the screen position, flattened onto the ground.
		/// </summary>
		private bool GroundPoint(Vector2 inScreenPos, out Vector3 outPoint)
		{
			outPoint = Vector3.zero;
			Ray ray = _game.gameCamera.ScreenPointToRay(inScreenPos);
			RaycastHit hit;
			if (!Physics.Raycast(ray, out hit, _game.gameCamera.farClipPlane))
				return false;
			outPoint = new Vector3(hit.point.x, 0f, hit.point.z);
			return true;
		}
	}
}
