using UnityEngine;

namespace MiniGames.Match3
{
	/// <summary>
	/// Marks a tile sprite as clipped by the board's mask: enabled while the tile sits on the
	/// board, disabled while it falls in from above (BoardTile.IsTileOnBoard reads it).
	/// </summary>
	public class SpriteMaskable : MonoBehaviour
	{
	}
}
