/*
 * Turns a released touch into a ground-plane point for the treasure hunt game: it raycasts from
 * the game camera through the touch and, on a hit, passes the point to HandleTouchTap.
 */
using MiniGames.TreasureHunt;
using UnityEngine;

namespace MiniGames.TreasureHunt
{
	public class TreasureHuntsCollider : MonoBehaviour 
	{
		private TreasureHuntsGameManager _game;
		
		private Vector2 _lastDragPosition;
		

		private void Start() 
		{
			_game = MiniGameBase<TreasureHuntsGameManager, TreasureHuntData>.instance;
		}

		#region TOUCH INPUT
		public void TouchRelease(Touchable inTouchable)
		{
			if(_game.CanTouchTap())
			{
				// Create a ray from the camera going through the location clicked.
				Ray ray = _game.gameCamera.ScreenPointToRay(inTouchable.startTouchPos);
				float maxDist = _game.gameCamera.farClipPlane;
				int layerMask = GetLayer.PlayerInteract();
				
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, maxDist, layerMask)) 
				{
					Vector3 point = Vector3.zero;
					point.x = hit.point.x;
					// Height is flattened to zero so the game gets only the x/z position of the
					// hit.
					point.y = 0.0f;
					point.z = hit.point.z;
					_game.HandleTouchTap(point);
				}
			}
		}	
		#endregion

		
	}
}
