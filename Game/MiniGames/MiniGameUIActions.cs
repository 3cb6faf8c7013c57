/*
 * GridPos is a plain row/column pair that defaults to 0,0. MiniGameUIActions provides popup button
 * handlers as empty virtual methods, each given the popup type, for subclasses to override.
 */
using UnityEngine;

namespace MiniGames
{
	public class GridPos
	{
		public int row;
		public int col;

		public GridPos()
		{
			this.row = 0;
			this.col = 0;
		}

		public GridPos( int r, int c )
		{
			this.row = r;
			this.col = c;
		}
	}

	public class MiniGameUIActions:MonoBehaviour
	{
		public virtual void ButtonGreen( MiniGamePopupType inType ){}
		public virtual void ButtonRed( MiniGamePopupType inType ){}
		public virtual void ButtonBlue( MiniGamePopupType inType ){}
		public virtual void ButtonX( MiniGamePopupType inType ){}
	}

}
