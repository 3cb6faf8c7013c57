/*
 * Builds and manages a hexagonally packed grid of cells that gems are held in by spring joints.
 * Even rows have columns-1 cells shifted half a cell, and odd rows have columns cells. Rows sit
 * sqrt(3)/2 of a cell apart, with row 0 at local y 0 and new rows appended above it. Rows added
 * after setup count as incoming (unAvailableRowCount) until MoveGridDown slides the grid down and
 * makes them playable. Rows, DeathLineRow and the neighbour lookup depend on that count. SetupGrid
 * creates the row lists that most other members read, and Clear sets them back to null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using DG.Tweening;

namespace MiniGames.GemBreaker
{
	[System.Serializable]
	public struct GridPos
	{
		public int row;
		public int col;

		public GridPos(int inRow, int inCol)
		{
			row = inRow;
			col = inCol;
		}

		public static GridPos Zero
		{
			get { return new GridPos(0, 0); }
		}
	}

	public class GemBreakerGrid : MonoBehaviour
	{
		[FormerlySerializedAs("startingRows")]
		public int playableRows = 12;
		public int gutterRows = 2;
		public int columns = 8;

		public BoxCollider2D leftWall;
		public BoxCollider2D rightWall;
		public BoxCollider2D ceiling;

		public GemBreakerGridCell gridCellPrefab;

		float _rowHeight;
		List<List<GemBreakerGridCell>> _grid;

		/// <summary>
		/// Counts rows appended since the last SetupGrid or MoveGridDown; those rows are not yet
		/// part of the playable area.
		/// </summary>
		int unAvailableRowCount = 0;
		public int Rows
		{
			get { return (_grid != null) ? (_grid.Count - unAvailableRowCount) : 0; }
		}

		/// <summary>
		/// Highest row index that lies below the playable rows. With 14 rows, none incoming and 12
		/// playable, it is 1; right after setup with 12 rows it is -1.
		/// </summary>
		public int DeathLineRow
		{
			get { return _grid.Count - unAvailableRowCount - playableRows - 1; }
		}

		public bool HasIncomingRows
		{
			get { return unAvailableRowCount > 0; }
		}

		public void SetupGrid()
		{
			transform.DOKill();
			transform.localPosition = Vector3.zero;

			// Vertical spacing for tightly packed circles: with a cell size of 1, rows are 0.866
			// apart.
			_rowHeight = Mathf.Sqrt(3) * 0.5f * gridCellPrefab.size;
			_grid = new List<List<GemBreakerGridCell>>(playableRows*2);

			for (int row = 0; row < playableRows; ++row)
			{
				AddRowToGrid();
			}
			// AddRowToGrid counted the starting rows as incoming, so they are made playable here.
			unAvailableRowCount = 0;

			// The ceiling sits one cell above the top row's base. For 12 rows of size 1, that is
			// 11 × 0.866 + 1 ≈ 10.53.
			float height = (_grid.Count - 1) * _rowHeight + gridCellPrefab.size; 

			Vector3 wallPos = Vector3.zero;
			if (leftWall)
			{
				leftWall.transform.localPosition = wallPos;
			}

			wallPos.x = columns * gridCellPrefab.size;
			if (rightWall)
			{
				rightWall.transform.localPosition = wallPos;
			}

			wallPos.x *= 0.5f;
			wallPos.y = height;
			if (ceiling)
			{
				ceiling.transform.localPosition = wallPos;
			}
		}

		public void AddRowToGrid()
		{
			if (gridCellPrefab == null || _grid == null)
			{
				return;
			}

			List<GemBreakerGridCell> rowList = new List<GemBreakerGridCell>();

			int rowIndex = _grid.Count;
			// With 8 columns, row 0 gets 7 cells starting at x 0.5, and row 1 gets 8 cells
			// starting at x 0.
			int numCells = (rowIndex % 2 == 0) ? (columns - 1) : columns;

			Vector3 nextCellPos = Vector3.zero;
			nextCellPos.x = (rowIndex % 2 == 0) ? 0.5f : 0;
			nextCellPos.y = _rowHeight * rowIndex;

			for (int nextCell = 0; nextCell < numCells; ++nextCell)
			{
				GemBreakerGridCell newCell = Instantiate<GemBreakerGridCell>(gridCellPrefab);
				if (newCell)
				{
					newCell.transform.parent = transform;
					newCell.transform.localPosition = nextCellPos;

					newCell.name = string.Format("Cell ({0},{1})", rowIndex, nextCell);
					newCell.CellPos = new GridPos(rowIndex, nextCell);
				}

				rowList.Add(newCell);

				nextCellPos.x += gridCellPrefab.size;
			}

			_grid.Add(rowList);

			unAvailableRowCount++;

			AdjustCeilingHeight();
		}

		void AdjustCeilingHeight()
		{
			float ceilingHeight = (_grid.Count - 1) * _rowHeight + gridCellPrefab.size;
			Vector3 cPos = ceiling.transform.localPosition;
			cPos.y = ceilingHeight;

			if (ceiling)
			{
				ceiling.transform.localPosition = cPos;

				ceiling.transform.DOKill();
				ceiling.transform.DOLocalMoveY(cPos.y + 0.5f, 1).From();
			}
		}

		/// <summary>
		/// endHeight is an absolute position, not an offset. With 14 rows and 12 playable, the grid
		/// slides to -2 row heights, keeping the top 12 rows in the playfield.
		/// </summary>
		public void MoveGridDown()
		{
			if (_grid.Count > playableRows)
			{
				int rowsToMove = Mathf.Max(_grid.Count - playableRows, 0);
				float endHeight = -rowsToMove * _rowHeight;

				transform.DOLocalMoveY(endHeight, 1).SetEase(Ease.OutBounce);

				unAvailableRowCount = 0;

				GemBreakerAudio.PlayAddGemRow();
			}
		}

		/// <summary>
		/// inGems is indexed by cell and must have at least as many entries as the new row, and
		/// null entries leave their cells empty. Each gem starts 0.5 above its cell so its spring
		/// pulls it down into place.
		/// </summary>
		public void AddFullRowOfGems(List<GemBreakerGem> inGems)
		{
			AddRowToGrid();

			int lastRow = _grid.Count - 1;
			for (int cell = 0; cell < _grid[lastRow].Count; ++ cell)
			{
				GemBreakerGem gem = inGems[cell];

				if (gem == null)
				{
					continue;
				}

				GemBreakerGridCell gridCell = _grid[lastRow][cell];

				gem.transform.localRotation = Quaternion.identity;
				gem.transform.position = gridCell.Center;
				AssignGemToCell(gridCell, gem);

				Vector3 newGemPos = gem.transform.position;
				newGemPos.y += 0.5f;
				gem.transform.position = newGemPos;
			}
		}

		public void AddFullRowOfGems(GemBreakerGem inGemPrefab)
		{
			AddRowToGrid();

			int lastRow = _grid.Count - 1;
			float phantomChance = 0.1f;
			float obstacleChance = 0.05f;
			for (int cell = 0; cell < _grid[lastRow].Count; ++cell)
			{
				GemBreakerGridCell gridCell = _grid[lastRow][cell];
				GemBreakerGem gem = Instantiate<GemBreakerGem>(inGemPrefab);
				gem.SetRandomColorForGrid(phantomChance, obstacleChance);
				// After the first Phantom, Rock or other value at or above Rainbow, the rest of
				// the row rolls only plain colors.
				if (gem.gemColor >= GemColors.Rainbow)
				{
					phantomChance = 0;
					obstacleChance = 0;
				}

				gem.transform.localRotation = Quaternion.identity;
				gem.transform.position = gridCell.Center;
				AssignGemToCell(gridCell, gem);

				Vector3 newGemPos = gem.transform.position;
				newGemPos.y += 0.5f;
				gem.transform.position = newGemPos;
			}
		}

		/// <summary>
		/// Among empty cells on the WorldCollision layer that overlap the gem, it returns the
		/// nearest one in the target row. If there is none it returns the nearest one overall, and
		/// null if none overlap.
		/// </summary>
		public GemBreakerGridCell FindBestGridCell(GemBreakerGem inGem, int inTargetRow)
		{
			GemBreakerGridCell bestCell = null;
			GemBreakerGridCell bestInRowCell = null;

			Collider2D[] collisions = Physics2D.OverlapCircleAll(inGem.Center, inGem.Radius, LayerMask.GetMask("WorldCollision"));
			float shortestDist = -1.0f;
			float shortestDistInRow = -1.0f;
			for (int col = 0; col < collisions.Length; ++col)
			{
				GemBreakerGridCell cell = collisions[col].gameObject.GetComponent<GemBreakerGridCell>();
				if (cell != null && cell.Gem == null)
				{
					float dist = Vector3.Distance(collisions[col].bounds.center, inGem.transform.position);
					if (shortestDist < 0 || dist < shortestDist)
					{
						shortestDist = dist;
						bestCell = cell;
					}

					if (cell.CellPos.row == inTargetRow)
					{
						if (shortestDistInRow < 0 || dist < shortestDistInRow)
						{
							shortestDistInRow = dist;
							bestInRowCell = cell;
						}
					}
				}
			}

			return (bestInRowCell) ? bestInRowCell : bestCell;
		}

		/// <summary>
		/// Example with a row height of 0.866 and a bias of 0.3: a local height of 1.7 gives
		/// floor((1.7 + 0.26) / 0.866) = row 2, while no bias gives row 1.
		/// </summary>
		int GetRowFromHeight(float inWorldHeight, bool inDoBiasTowardsRowAbove)
		{
			float localHeight = inWorldHeight - transform.position.y;
			float bias = (inDoBiasTowardsRowAbove) ? MiniGameBase<GemBreakerGame, GemBreakerData>.data.collisionRowAboveBias : 0.0f;
			int targetRow = Mathf.FloorToInt((localHeight + _rowHeight * bias) / _rowHeight);

			return targetRow;
		}

		public GemBreakerGridCell HandleGemGridCollision(GemBreakerGem inGem, bool inDoBiasTowardsRowAbove)
		{
			int targetRow = GetRowFromHeight(inGem.Center.y, inDoBiasTowardsRowAbove);

			GemBreakerGridCell cell = FindBestGridCell(inGem, targetRow);
			if (cell != null)
			{
				// A gem landing in the newest, topmost row is slowed by half before being
				// redirected.
				if (cell.CellPos.row == _grid.Count - 1)
				{
					inGem.Velocity = inGem.Velocity*0.5f;
				}

				// Keeps the gem's speed but points it at the chosen cell's center.
				Vector2 newVelocity = (Vector2)cell.Center - inGem.Center;
				newVelocity = newVelocity.normalized*inGem.Velocity.magnitude;

				inGem.Velocity = newVelocity;
				AssignGemToCell(cell, inGem);
			}

			return cell;
		}

		/// <summary>
		/// Parents the gem to the grid and joins it with a spring of length 0 to the cell center,
		/// stored in grid-local space so it moves with the grid. A damping ratio of 1 stops it from
		/// oscillating, and the frequency is 4.
		/// </summary>
		public void AssignGemToCell(GemBreakerGridCell inCell, GemBreakerGem inGem)
		{
			inGem.transform.parent = transform;

			inCell.Gem = inGem;

			SpringJoint2D joint = inGem.gameObject.AddComponent<SpringJoint2D>();
			joint.connectedBody = GetComponent<Rigidbody2D>();
			joint.autoConfigureDistance = false;
			joint.connectedAnchor = transform.InverseTransformPoint(inCell.Center);
			joint.distance = 0;
			joint.dampingRatio = 1;
			joint.frequency = 4;
			joint.enableCollision = true;

			inGem.SetAttached(true);
		}

		public GemBreakerGridCell GetCell(GridPos inPos)
		{
			return GetCell(inPos.row, inPos.col);
		}
		public GemBreakerGridCell GetCell(int inRow, int inCol)
		{
			if (inRow < 0 || inRow >= _grid.Count)
			{
				return null;
			}

			if (inCol < 0 || inCol >= _grid[inRow].Count)
			{
				return null;
			}

			return _grid[inRow][inCol];
		}

		/// <summary>
		/// On an invalid position, outCells is returned untouched rather than cleared. Row-1 and
		/// row+1 neighbours depend on whether this row is full. A full row's neighbours are col-1
		/// and col, bounded at the edges. A short row's neighbours are col and col+1, which always
		/// exist in a full row.
		/// </summary>
		public void GetNeighborCells(GridPos inPos, ref List<GemBreakerGridCell> outCells, bool includeIncomingRows)
		{
			if (inPos.row < 0 || inPos.row >= _grid.Count)
			{
				return;
			}

			int cellsInRow = (inPos.row % 2 == 0) ? columns - 1 : columns;

			if (inPos.col < 0 || inPos.col >= cellsInRow)
			{
				return;
			}

			outCells.Clear();

			if (inPos.col > 0)
			{
				outCells.Add(_grid[inPos.row][inPos.col - 1]);
			}

			if (inPos.col < cellsInRow - 1)
			{
				outCells.Add(_grid[inPos.row][inPos.col + 1]);
			}

			if (inPos.row > 0)
			{
				if (cellsInRow == columns)
				{
					if (inPos.col < cellsInRow - 1)
					{
						outCells.Add(_grid[inPos.row - 1][inPos.col]);
					}
					if (inPos.col > 0)
					{
						outCells.Add(_grid[inPos.row - 1][inPos.col - 1]);
					}
				}
				else
				{
					outCells.Add(_grid[inPos.row - 1][inPos.col]);
					outCells.Add(_grid[inPos.row - 1][inPos.col + 1]);
				}
			}

			// Unless includeIncomingRows is set, neighbours in the row above are skipped when that
			// row is still incoming.
			int rowsToCheck = (includeIncomingRows) ? 0 : unAvailableRowCount;
			if (inPos.row < _grid.Count - 1 - rowsToCheck)
			{
				if (cellsInRow == columns)
				{
					if (inPos.col < cellsInRow - 1)
					{
						outCells.Add(_grid[inPos.row + 1][inPos.col]);
					}
					if (inPos.col > 0)
					{
						outCells.Add(_grid[inPos.row + 1][inPos.col - 1]);
					}
				}
				else
				{
					outCells.Add(_grid[inPos.row + 1][inPos.col]);
					outCells.Add(_grid[inPos.row + 1][inPos.col + 1]);
				}
			}
		}

		/// <summary>
		/// Destroys every gem and cell and drops the row lists, so SetupGrid must run again before
		/// further use.
		/// </summary>
		public void Clear()
		{
			if (_grid != null)
			{
				foreach (var rows in _grid)
				{
					foreach (var cell in rows)
					{
						if (cell.Gem)
						{
							Destroy(cell.Gem.gameObject);
						}

						Destroy(cell.gameObject);
					}
				}
			}

			_grid = null;

			transform.localPosition = Vector3.zero;
		}

		public bool HasGems()
		{
			foreach (var rows in _grid)
			{
				foreach (var cell in rows)
				{
					if (cell.Gem != null)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Fills the list with each distinct chainable color present, in the order first found.
		/// </summary>
		public void GemColorList(ref List<GemColors> inColors)
		{
			if (inColors == null)
			{
				return;
			}

			inColors.Clear();

			foreach (var rows in _grid)
			{
				foreach (var cell in rows)
				{
					if (cell.Gem != null && cell.Gem.CanChain && !inColors.Contains(cell.Gem.gemColor))
					{
						inColors.Add(cell.Gem.gemColor);
					}
				}
			}
		}

		/// <summary>
		/// Scans upward from the death line (or row 0) and returns the first row that holds a gem,
		/// or -1 if none does.
		/// </summary>
		public int FindLowestRowWithGem()
		{
			for (int row = Mathf.Max(DeathLineRow, 0); row < _grid.Count; ++ row)
			{
				for (int col = 0; col < _grid[row].Count; ++col)
				{
					if (_grid[row][col].Gem != null)
					{
						return row;
					}
				}
			}

			return -1;
		}

		public bool HasGemsBelowPlayableRows()
		{
			bool result = false;

			// Scans from the death line down to row 0. When DeathLineRow is negative the loop
			// never runs and the result is false.
			for (int row = DeathLineRow; row >= 0; --row)
			{
				for (int col = 0; col < _grid[row].Count; ++col)
				{
					if (_grid[row][col].Gem != null)
					{
						result = true;
					}
				}
			}

			return result;
		}
	}
}
