/*
 * Lays out the row of shore pieces beyond the grid's top edge and plays the gate animation.
 * SetStartTileLocation puts the water start piece in the given column and packs the shore tiles
 * into the remaining columns.
 */
using UnityEngine;

namespace MiniGames.Overflow
{
	public class OverflowShorelineManager : MonoBehaviour
	{
		public Vector2 placementOffset;
		public GameObject waterStartTile;
		public GameObject[] shoreTiles;

		public Animation gateAnimation;

		public void SetStartTileLocation(int col)
		{
			OverflowGameManager game = OverflowGameManager.instance;
			OverflowGrid grid = game.grid;

			bool foundLocation = false;
			// There are shoreTiles.Length + 1 slots; past col the shore index drops by one, so 3
			// shore tiles with col 1 fill slots 0, 2, 3 with tiles 0, 1, 2. col must lie in 0 to
			// shoreTiles.Length.
			for (int i = 0; i <= shoreTiles.Length; i++)
			{
				if (i == col)
				{
					waterStartTile.transform.position = new Vector3(col + placementOffset.x, 0, grid.height + placementOffset.y);
					foundLocation = true;
				}
				else
				{
					int idx = i;
					if (foundLocation)
					{
						idx--;
					}
					shoreTiles[idx].transform.position = new Vector3(i + placementOffset.x, 0, grid.height + placementOffset.y);
				}
			}
		}

		/// <summary>
		/// One unit beyond the start piece along +z and 0.18 lower.
		/// </summary>
		public Vector3 GetShoreLineStartPos()
		{
			Vector3 starPos = waterStartTile.transform.position;
			starPos.y -= 0.18f;
			starPos.z++;

			return starPos;
		}

		public void OpenGate()
		{
			if (gateAnimation)
			{
				gateAnimation.Play("Gate_Start");
			}
		}

		public void CloseGate()
		{
			if (gateAnimation)
			{
				gateAnimation.Play("Gate_Closed");
			}
		}
	}
}
