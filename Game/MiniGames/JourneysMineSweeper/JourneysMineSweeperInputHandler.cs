/*
 * Turns a screen touch into a board-space point. A ray from the game camera is cast against the
 * TouchCollision layer up to the far clip plane, and the hit is flattened to y = 0 and passed to
 * the manager's HandleTouchDown.
 */
using UnityEngine;


namespace MiniGames.JourneysMineSweeper
{
	public class JourneysMineSweeperInputHandler : MonoBehaviour
	{
		private JourneysMineSweeperGameManager _game;

		private void Start()
		{
			this._game = JourneysMineSweeperGameManager.instance;
		}

		private void HandleJourneysMineSweeperTouch(bool inTouchDown, Vector3 inTouchPos)
		{
			UnityEngine.Ray ray = this._game.gameCamera.ScreenPointToRay(inTouchPos);
			float cameraClipDistance = this._game.gameCamera.farClipPlane;

			int layerMask = LayerMask.GetMask(new string[] { "TouchCollision" });
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, cameraClipDistance, layerMask))
			{
				UnityEngine.Vector3 pos = Vector3.zero;
				pos.x = hit.point.x;
				pos.y = 0f;
				pos.z = hit.point.z;

				this._game.HandleTouchDown(pos);
			}
		}
	}
}
