namespace MiniGames.Match3
{
	/// <summary>
	/// One cell of the Match3 board grid ([column, row], row 0 at the bottom) and the tile it
	/// holds (null while empty).
	/// </summary>
	public class GameBoardCell
	{
		public readonly int col;
		public readonly int row;
		public BoardTile tile;

		public GameBoardCell(int inCol, int inRow, BoardTile inTile)
		{
			col = inCol;
			row = inRow;
			tile = inTile;
		}
	}
}
