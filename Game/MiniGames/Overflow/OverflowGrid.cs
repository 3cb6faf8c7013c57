/*
 * Builds a random pipe-puzzle level on a row-major grid of tiles, then traces water through it
 * during play. CreateLevel or GenerateGrid clears every child tile and starts two coroutines side
 * by side. FindPath runs a randomized depth-first search with backtracking from a goal tile in row
 * 0 up to the top row, then grows extra decoy cells. SetupGridWhenPathFound waits on the shared
 * _pathFound flag, turns the shared _path and _extraTiles into tile types, random rotations,
 * decorations and an optional bonus tile, then fires the stored callback once. CreateWaterPath and
 * FindNextTileForWaterPath follow the flow from the start tile using each tile's type and
 * rotation.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;

namespace MiniGames.Overflow
{
	public class OverflowGrid : MonoBehaviour
	{
		/// <summary>
		/// Column and row counts; every tile index in this class is row * width + col, so on a
		/// 9-wide grid (2,4) is index 22.
		/// </summary>
		public int width;
		public int height;
		public GameObject tilePrefab;

		/// <summary>
		/// The goal tiles below are the row-0 cells water must reach; FindPath styles the first and
		/// last as sides and the rest as middles.
		/// </summary>
		[Space(16)]
		public OverflowTile[] goalTiles;
		[Space(16)]
		public int solutionLength;
		/// <summary>
		/// Maximum number of crossings in the path; while _loopCount is below it, cells already on
		/// the path count as open neighbors.
		/// </summary>
		public int allowedLoopCount = 0;
		/// <summary>
		/// How many decoy cells FindPath tries to add beside the path or earlier decoys; fewer are
		/// added when no free cell remains.
		/// </summary>
		public int extraPathTileCount;

		/// <summary>
		/// Once this many empty tiles are decorated, the decoration scan stops.
		/// </summary>
		public int maxDecorations = 10;
		/// <summary>
		/// Base chance per empty tile, lowered near decorated tiles by
		/// GetTileDecorationProbability.
		/// </summary>
		public float decorationProbability = 0.15f;

		// Actual Tiles in scene
		[SerializeField]
		private OverflowTile[] _tiles;
		/// <summary>
		/// Set during setup to the top-row end of the generated path; CreateWaterPath starts from
		/// it.
		/// </summary>
		[SerializeField]
		private OverflowTile _startTile;

		public float startWaterOffset;

		/// <summary>
		/// Crossings on the current search path: raised when a crossing is pushed, lowered when
		/// FindPath backs out of one, and read by GetNeighbors.
		/// </summary>
		private int _loopCount;
		/// <summary>
		/// Empty tiles collected by the last setup; the bonus tile is preferably drawn from it.
		/// </summary>
		private List<OverflowTile> _cachedEmptyTiles;
		private OverflowTile _bonusTile;
		/// <summary>
		/// Invoked once when the level is ready, then cleared.
		/// </summary>
		private Action _createLevelCallback;

		#region Path Gen Variables

		/// <summary>
		/// Set by FindPath when search and decoy growth are done; SetupGridWhenPathFound polls it
		/// every frame.
		/// </summary>
		private bool _pathFound;
		private Grid _grid;
		/// <summary>
		/// Bottom is the goal cell and top the newest cell; a crossing cell appears twice.
		/// </summary>
		private Stack<Location> _path;
		private List<Location> _extraTiles;
		/// <summary>
		/// Reused by FindOpenNeighborForExtraTile and cleared on every call.
		/// </summary>
		private List<Location> _cachedOpenNeighborsList;
		#endregion

		#region Properties
		public OverflowTile[] Tiles
		{
			get { return _tiles; }
			set{_tiles = value;}
		}

		public OverflowTile StartTile
		{
			get { return _startTile; }
		}

		public OverflowTile BonusTile
		{
			get { return _bonusTile; }
		}
		#endregion

		/// <summary>
		/// Stores the level parameters and callback, then regenerates.
		/// </summary>
		public void CreateLevel(int inSolutionLength, int inAllowedLoops, int inExtraTiles, float inTileDecorationProbability, Action doneCallback)
		{
			solutionLength = inSolutionLength;
			allowedLoopCount = inAllowedLoops;
			extraPathTileCount = inExtraTiles;
			decorationProbability = inTileDecorationProbability;

			_createLevelCallback = doneCallback;

			GenerateGrid();
		}

		/// Main portion of coroutine
		private IEnumerator FindPath()
		{

			_pathFound = false;

			// A fresh Grid per call means every walked count starts at 0.
			_grid = new Grid(height, width);

			_path = new Stack<Location>();

			// Runs parallel to _path: its top holds the untried neighbors of the top path cell,
			// and both stacks are pushed and popped together.
			Stack<List<Location>> neighborStack = new Stack<List<Location>>();

			_loopCount = 0;

			// Setup the cross location and recording walk-backs:
			Location start = _grid.GetLocation(goalTiles[UnityEngine.Random.Range(0, goalTiles.Length)]);

			// The search begins at a random goal tile; all goal tiles are restyled, unrotated and
			// made non-interactive each time.
			for (int i = 0; i < goalTiles.Length; i++)
			{
				if (i == 0 || i == goalTiles.Length - 1)
				{
					goalTiles[i].type = OverflowTile.TileType.GoalSide;
				}
				else
				{
					goalTiles[i].type = OverflowTile.TileType.GoalMiddle;
				}
				goalTiles[i].UpdateTypeGfx();
				goalTiles[i].gameObject.transform.rotation = Quaternion.identity;

				goalTiles[i].SetInteractive(false);
			}

			// Marking the goal cell walked keeps branches from re-entering it.
			_path.Push(start);
			neighborStack.Push(GetNeighbors(start, _grid));
			start.walked++;

			int loopCount = 0;
			while (_path.Count > 0)
			{
				loopCount++;
				// Yielding every 50000 iterations spreads a long search over several frames.
				if (loopCount % 50000 == 0)
				{
					yield return null;
				}

				// Check to see if we've reached our goal and we have the right length path, or we are done
				Location current = _path.Peek();
				List<Location> openNeighbors = neighborStack.Peek();

				OverflowTile currentTile = _tiles[current.row * width + current.col];
				bool isGoalTile = IsGoalTile(currentTile);
				bool isStartTile = IsStartTile(currentTile);

				bool goBack = false;
				// Last digging attempts didn't work out!
				if (current.walked == 2)
				{
					// A crossing pushes its middle cell a second time (walked 2) plus the cell
					// beyond it; when the cell beyond is abandoned the middle cell surfaces with
					// walked 2, so the whole crossing is undone and its loop budget returned.
					_loopCount--;
					goBack = true;
				}

				// check if distance to end is greater than maze length remaining
				// if so, turn around:
				if (Mathf.Abs((height - 1) - current.row) > (solutionLength + 1) - _path.Count)
				{
					// Rows still to climb must fit in the steps left: at height 8 on row 2 there
					// are 5 rows to go, and with solutionLength 10 and 7 cells on the path only 11
					// - 7 = 4 remain, so 5 > 4 forces a backtrack.
					goBack = true;
				}

				if (!goBack)
				{
					// Full length reached: success only on a top-row cell, otherwise this branch
					// is dead.
					if (_path.Count >= solutionLength + 1)
					{
						if (isStartTile)
						{
							break;
						}

						goBack = true;
					}
					else if (isGoalTile && current != start)
					{
						// The path may not pass through another goal tile.
						goBack = true;
					}
				}

				if (!goBack)
				{
					if (openNeighbors.Count > 0)
					{
						// Neighbors are drawn at random and removed, so each is tried at most once
						// from this cell.
						int randomIndex = UnityEngine.Random.Range(0, openNeighbors.Count);
						Location randomNeighbor = (openNeighbors[randomIndex]);
						openNeighbors.RemoveAt(randomIndex);

						// A walked-1 neighbor only appears while loops are allowed; it becomes a
						// crossing only if the cell straight beyond it is free, e.g. from (3,2)
						// into used (3,3) needs (3,4) at walked 0, and both cells are pushed in
						// one step.
						if (randomNeighbor.walked == 1)
						{
							if (_loopCount < allowedLoopCount)
							{
								Location nextNeighbor = null;
								if (current.row == randomNeighbor.row)
								{
									nextNeighbor = _grid.GetLocation(randomNeighbor.row, randomNeighbor.col + (randomNeighbor.col - current.col));
								}
								else if (current.col == randomNeighbor.col)
								{
									nextNeighbor = _grid.GetLocation(randomNeighbor.row + (randomNeighbor.row - current.row), randomNeighbor.col);
								}

								if (nextNeighbor != null && _grid.LocationOpen(nextNeighbor, false))
								{
									_path.Push(randomNeighbor);
									List<Location> nextNeighborList = GetNeighbors(randomNeighbor, _grid);
									nextNeighborList.Remove(current);
									neighborStack.Push(nextNeighborList);
									randomNeighbor.walked++;

									_path.Push(nextNeighbor);
									List<Location> nextNextNeighborList = GetNeighbors(nextNeighbor, _grid);
									nextNeighborList.Remove(randomNeighbor);
									neighborStack.Push(nextNextNeighborList);
									nextNeighbor.walked++;

									_loopCount++;
								}
							}
						}
						else
						{
							_path.Push(randomNeighbor);
							List<Location> nextNeighborList = GetNeighbors(randomNeighbor, _grid);
							nextNeighborList.Remove(current);
							neighborStack.Push(nextNeighborList);
							randomNeighbor.walked++;
						}
					}
					else
					{
						// No untried neighbors left, so this cell is abandoned.
						goBack = true;
					}
				}

				if (goBack)
				{
					// Backing out frees the cell, or drops a crossing cell back to walked 1. If
					// the stack empties, every branch has failed and the loop ends with no path.
					current.walked--;
					_path.Pop();
					neighborStack.Pop();
				}
			}

			_extraTiles = new List<Location>();
			// create the needed empty tiles so the path we made looks like more than a line

			Location[] pathArray = _path.ToArray();
			// Stack.ToArray lists cells in pop order, so index 0 is the top-row end and the last
			// index is the goal; the reverse scan below looks near the goal first.
			bool found = true;
			// Ends when enough decoys exist or a whole pass finds no free cell.
			while (found && _extraTiles.Count < extraPathTileCount)
			{
				Location found_loc = null;
				found = false;

				// On a coin flip decoys first grow from earlier decoys, which clusters them;
				// otherwise, or if that fails, they grow from the path.
				if (UnityEngine.Random.Range(0, 2) % 2 == 0)
				{
					// try the first order adding to the extra tiles
					for (int i = 0; i < _extraTiles.Count; i++)
					{
						found_loc = FindOpenNeighborForExtraTile(_grid, _extraTiles[i]);

						if (found_loc != null)
						{
							found = true;
							break;
						}
					}
				}

				// try in reverse order searching the main path list
				if (!found)
				{
					for (int j = pathArray.Length - 1; j >= 0; j--)
					{
						found_loc = FindOpenNeighborForExtraTile(_grid, pathArray[j]);

						if (found_loc != null)
						{
							found = true;
							break;
						}
					}
				}

				if (found)
				{
					// Marking it walked stops the same cell from being picked again.
					found_loc.walked++;
					_extraTiles.Add(found_loc);
				}
			}

			// _path and _extraTiles must be complete before this flag is set.
			_pathFound = true;

			yield return null;
		}

		/// <summary>
		/// Waits for FindPath, then converts the path into tile types and rotations, styles decoys,
		/// decorates empty tiles, picks an optional bonus tile and fires the level callback.
		/// </summary>
		IEnumerator SetupGridWhenPathFound()
		{
			float timer = 0f;
			while (!_pathFound)
			{
				timer += Time.deltaTime;

				// After a third of a second of waiting, the generating UI is shown for at least
				// half a second; the timer is then pushed to -100 so it is not shown again during
				// this wait.
				if (timer > 0.333f)
				{
					ShowGeneratingLevelUI();

					yield return new WaitForSeconds(0.5f);
					timer = -100f;

				}
				yield return null;
			}

			HideGeneratingLevelUI();

			// setup the grid
			Location cur = null;
			Location prev = null;
			Location next = null;
			// Popping runs from the top-row start cell down to the goal; prev is the cell popped
			// before and next the one popped after.
			while (_path.Count > 0)
			{
				cur = _path.Pop();
				next = _path.Count > 0 ? _path.Peek() : null;

				OverflowTile tile = _tiles[cur.row * width + cur.col];

				//end tile is done
				if (next == null)
				{

				}
				//start tile
				else if (prev == null)
				{
					// Water enters the top-row cell from the north, so a next cell beside it needs
					// a Turn and one below needs a Straight.
					_startTile = tile;

					if (cur.walked == 2)
					{
						tile.type = OverflowTile.TileType.Cross;
					}
					else
					{
						if (cur.row == next.row)
						{
							tile.type = OverflowTile.TileType.Turn;
						}
						else if (cur.col == next.col)
						{
							tile.type = OverflowTile.TileType.Straight;
						}

					}
				}
				else
				{
					// When prev and next share a row or a column, water passes straight through,
					// otherwise it turns; a walked-2 cell is a Cross on both of its visits.
					if (cur.walked == 2)
					{
						tile.type = OverflowTile.TileType.Cross;
					}
					else if (next.row == prev.row || next.col == prev.col)
					{
						tile.type = OverflowTile.TileType.Straight;
					}
					else
					{
						tile.type = OverflowTile.TileType.Turn;
					}
				}

				tile.UpdateTypeGfx();

				// Every path tile except the goal gets a random angle of 0, 90, 180 or 270, which
				// the player must correct.
				if (next != null)
				{
					Vector3 angles = tile.TileEulerAngles;
					angles.y = (UnityEngine.Random.Range(0, 4) * 90);
					tile.TileEulerAngles = angles;
				}

				prev = cur;
			}

			// Decoys get a random Straight or Turn with random rotation, so they look like path
			// pieces.
			for (int i = 0; i < _extraTiles.Count; i++)
			{
				OverflowTile tile = _tiles[_extraTiles[i].row * width + _extraTiles[i].col];
				tile.type = (UnityEngine.Random.Range(0, 2) == 0 ? OverflowTile.TileType.Straight : OverflowTile.TileType.Turn);
				tile.UpdateTypeGfx();

				Vector3 angles = tile.TileEulerAngles;
				angles.y = (UnityEngine.Random.Range(0, 4) * 90);
				tile.TileEulerAngles = angles;
			}

			if (_cachedEmptyTiles == null)
			{
				_cachedEmptyTiles = new List<OverflowTile>();
			}
			else
			{
				_cachedEmptyTiles.Clear();
			}

			int decorationCount = 0;
			// Only empty tiles are collected, locked and maybe decorated; once maxDecorations is
			// reached the scan stops, so tiles at later indices are not added to
			// _cachedEmptyTiles.
			for (int i = 0; i < _tiles.Length; i++)
			{
				if (_tiles[i].type == OverflowTile.TileType.Empty)
				{
					_cachedEmptyTiles.Add(_tiles[i]);
					_tiles[i].SetInteractive(false);

					// ClearGrid hid all decorations first and tiles are scanned in index order, so
					// only lower-indexed neighbors can lower this chance.
					float decorationChance = GetTileDecorationProbability(_grid, _tiles[i]);

					if (RandomSuccess(decorationChance) == true)
					{
						_tiles[i].SetRandomDecoration();
						decorationCount++;
					}
				}

				if (decorationCount >= maxDecorations)
				{
					break;
				}
			}

			// Bonus candidates are the collected empty tiles plus the decoys.
			int totalBonusTiles = _cachedEmptyTiles.Count + _extraTiles.Count;
			float bonusChance = 0f;
			// If the balance entry is missing the chance stays 0, and a chance of 0 never
			// succeeds.
			MiniGameBalanceDef bonusChanceDef = MiniGameBalanceChartData.GetDefWithDefID("21150", true);
			if (bonusChanceDef != null)
			{
				bonusChance = bonusChanceDef.Float;
			}

			// Determine if bonus tile should be added to level
			if (RandomSuccess(bonusChance) && totalBonusTiles > 0)
			{
				// Empty tiles are preferred; a decoy is used only when no empty tile was
				// collected, and SetBonusDecoration turns the chosen tile Empty either way.
				_bonusTile = null;
				// Determine if bonus tile should be in an empty tile or in an extra tile:
				if (_cachedEmptyTiles.Count > 0)
				{
					_bonusTile = _cachedEmptyTiles[UnityEngine.Random.Range(0, _cachedEmptyTiles.Count)];
				}
				else
				{
					Location cur_loc = _extraTiles[UnityEngine.Random.Range(0, _extraTiles.Count)];
					_bonusTile = _tiles[cur_loc.row * width + cur_loc.col];
				}

				if (_bonusTile)
				{
					_bonusTile.SetBonusDecoration();
				}
			}
			else
			{
				_bonusTile = null;
			}

			// Cleared after the call so it fires once per level.
			if (_createLevelCallback != null)
			{
				_createLevelCallback();
				_createLevelCallback = null;
			}
		}

		/// <summary>
		/// StartCoroutine runs each coroutine until its first yield, so when the search ends within
		/// 50000 iterations the whole level, callback included, is set up before this returns.
		/// </summary>
		public void GenerateGrid()
		{
			ClearGrid();

			StartCoroutine(FindPath());
			StartCoroutine(SetupGridWhenPathFound());
		}

		/// <summary>
		/// Draws a value from 0 to 1 and succeeds when it is below inPercentage, so 0.15 succeeds
		/// about 15% of the time.
		/// </summary>
		private bool RandomSuccess(float inPercentage)
		{
			float rand = UnityEngine.Random.Range(0.0f, 1.0f);

			return (rand < inPercentage);
		}

		/// <summary>
		/// Starts from decorationProbability and multiplies by 0.333 for each decorated tile among
		/// the up to eight surrounding cells; base 0.15 with two decorated neighbors gives 0.15 *
		/// 0.333 * 0.333, about 0.017.
		/// </summary>
		private float GetTileDecorationProbability(Grid inGrid, OverflowTile inTile)
		{
			Location tileLoc = inGrid.GetLocation(inTile);

			float decorationChance = this.decorationProbability;

			for (int r = tileLoc.row - 1; r <= tileLoc.row + 1; r++)
			{
				// are we outside the vertical range
				if (r < 0 || r >= this.height) { continue; }

				for (int c = tileLoc.col - 1; c <= tileLoc.col + 1; c++)
				{
					// are we outside of the horizontal range
					if (c < 0 || c >= this.width) { continue; }

					// Is this the same tile we're checking for
					if (c == tileLoc.col && r == tileLoc.row) { continue; }

					OverflowTile tile = _tiles[r * width + c];

					if (tile.HasDecoration == true)
					{
						// If there is at least one decorated tile next to this one, the new chance
						// is less:
						decorationChance *= 0.333f;
					}
				}
			}

			return decorationChance;
		}

		/// <summary>
		/// Gathers the surrounding cells, diagonals included, that are in bounds, walked 0 and not
		/// goal tiles, and returns one at random, or null when there is none.
		/// </summary>
		private Location FindOpenNeighborForExtraTile(Grid inGrid, Location findNearLoc)
		{
			int loc_row = findNearLoc.row;
			int loc_col = findNearLoc.col;

			if (_cachedOpenNeighborsList == null)
			{
				_cachedOpenNeighborsList = new List<Location>();
			}
			else
			{
				_cachedOpenNeighborsList.Clear();
			}

			for (int r = -1; r <= 1; r++)
			{
				for (int c = -1; c <= 1; c++)
				{
					if (r == 0 && c == 0)
					{
						continue;
					}

					int row = loc_row + r;
					int col = loc_col + c;
					if (row < 0 || row >= height)
					{
						continue;
					}
					if (col < 0 || col >= width)
					{
						continue;
					}

					if (inGrid.LocationOpen(row, col, false) && !IsGoalTile(row, col))
					{
						Location cur_loc = inGrid.GetLocation(row, col);
						_cachedOpenNeighborsList.Add(cur_loc);
					}
				}
			}

			// pick a random open neighbor, if there is any
			if (_cachedOpenNeighborsList.Count > 0)
			{
				int rand_id = UnityEngine.Random.Range(0, _cachedOpenNeighborsList.Count);
				return _cachedOpenNeighborsList[rand_id];
			}

			return null;
		}

		/// <summary>
		/// Returns the in-bounds orthogonal neighbors (up, down, right, left) that are free, or
		/// walked once while loop budget remains; FindPath then removes the cell it came from.
		/// </summary>
		private List<Location> GetNeighbors(Location inLoc, Grid inGrid)
		{
			List<Location> possiblePath = new List<Location>();

			bool canLoop = (_loopCount < allowedLoopCount);

			if (inLoc.row < height - 1 && inGrid.LocationOpen((inLoc.row + 1), inLoc.col, canLoop))
			{
				possiblePath.Add(inGrid.GetLocation(inLoc.row + 1, inLoc.col));
			}
			if (inLoc.row > 0 && inGrid.LocationOpen((inLoc.row - 1), inLoc.col, canLoop))
			{
				possiblePath.Add(inGrid.GetLocation(inLoc.row - 1, inLoc.col));
			}
			if (inLoc.col < width - 1 && inGrid.LocationOpen(inLoc.row, (inLoc.col + 1), canLoop))
			{
				possiblePath.Add(inGrid.GetLocation(inLoc.row, inLoc.col + 1));
			}
			if (inLoc.col > 0 && inGrid.LocationOpen(inLoc.row, (inLoc.col - 1), canLoop))
			{
				possiblePath.Add(inGrid.GetLocation(inLoc.row, inLoc.col - 1));
			}

			return possiblePath;
		}

		/// <summary>
		/// Makes every OverflowTile under this object, goal tiles included, an undecorated
		/// interactive Empty tile; FindPath restyles the goals afterward.
		/// </summary>
		public void ClearGrid()
		{
			OverflowTile[] allTiles = GetComponentsInChildren<OverflowTile>();
			for (int i = 0; i < allTiles.Length; i++)
			{
				allTiles[i].type = OverflowTile.TileType.Empty;
				allTiles[i].UpdateTypeGfx();
				allTiles[i].HideDecorations();

				allTiles[i].SetInteractive(true);
			}
		}

		/// <summary>
		/// Rescrambles the current level without regenerating it: goals are skipped, an Empty tile
		/// whose bonus object is active has it reset, and every non-empty tile is made interactive
		/// and given a new random rotation.
		/// </summary>
		public void ResetGrid()
		{
			// Swap out the bonus tile for the crab prefab and rotate the 
			// remaining tiles:
			OverflowTile[] allTiles = GetComponentsInChildren<OverflowTile>();
			for (int i = 0; i < allTiles.Length; i++)
			{
				if (IsGoalTile(allTiles[i]))
				{
					continue;
				}

				if (allTiles[i].type == OverflowTile.TileType.Empty)
				{
					if (allTiles[i].bonusDecoration.gameObject.activeSelf)
					{
						// This is the bonus tile, swap it back to the crab:
						allTiles[i].bonusDecoration.Reset();
					}
				}
				else
				{
					allTiles[i].SetInteractive(true);

					Vector3 angles = allTiles[i].TileEulerAngles;
					angles.y = (UnityEngine.Random.Range(0, 4) * 90);
					allTiles[i].TileEulerAngles = angles;
				}
			}
		}

		/// <summary>
		/// Does nothing if width or height is 0 or no prefab is set. Old tiles are destroyed; the
		/// first inPrefabs.Length slots use the given objects as they are, the rest are new
		/// instances parented here. Tile (row, col) sits at world x = col, z = row.
		/// </summary>
		public void UpdateGridDimensions(GameObject[] inPrefabs)
		{
			if (width == 0 || height == 0 || tilePrefab == null)
			{
				return;
			}

			if (Tiles != null)
			{
				foreach (OverflowTile t in Tiles)
				{
					DestroyImmediate(t.gameObject);
				}
			}

			_tiles = new OverflowTile[width * height];
			for (int i = 0; i < _tiles.Length; i++)
			{
				GameObject tileGO = null;

				if (inPrefabs != null && i < inPrefabs.Length)
				{
					tileGO = inPrefabs[i];
				}
				else
				{
					tileGO = Instantiate(tilePrefab);
					tileGO.transform.parent = transform;
				}

				int col = i % width;
				// i is below width * height, so the modulo leaves i / width unchanged; width 9 and
				// i 22 give row 2, col 4.
				int row = (i / width) % height;

				tileGO.transform.position = new Vector3(col, 0, row);
				tileGO.name = tilePrefab.name + " (" + row + "," + col + ")";
				OverflowTile tile = tileGO.GetComponent<OverflowTile>();

				_tiles[i] = tile;
				_tiles[i].row = i / width;
				_tiles[i].col = i % width;
			}

			// Make sure goals are in the middle of the board
			goalTiles = new OverflowTile[3];
			// GetTile returns null outside the grid, so these are real tiles only when width is at
			// least 6.
			goalTiles[0] = GetTile(0, 3);
			goalTiles[1] = GetTile(0, 4);
			goalTiles[2] = GetTile(0, 5);
		}

		#region Helpers
		public bool IsGoalTile(int inRow, int inCol)
		{
			return IsGoalTile(GetTile(inRow, inCol));
		}

		/// <summary>
		/// Matches by reference against goalTiles; null is never a goal.
		/// </summary>
		public bool IsGoalTile(OverflowTile inTile)
		{
			if (inTile == null)
			{
				return false;
			}

			for (int i = 0; i < goalTiles.Length; i++)
			{
				if (inTile == goalTiles[i])
				{
					return true;
				}
			}

			return false;
		}

		public bool IsStartTile(int inRow, int inCol)
		{
			return IsStartTile(GetTile(inRow, inCol));
		}

		/// <summary>
		/// Any top-row tile counts as a start; FindPath must end its path on one.
		/// </summary>
		public bool IsStartTile(OverflowTile inTile)
		{
			if (inTile.row == height - 1)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns null outside the grid, which ends water tracing at the edges.
		/// </summary>
		public OverflowTile GetTile(int row, int col)
		{
			if (row < 0 || row >= height)
			{
				return null;
			}
			if (col < 0 || col >= width)
			{
				return null;
			}

			return _tiles[row * width + col];
		}

		/// <summary>
		/// Linear search; leaves -1, -1 when the tile is not in _tiles.
		/// </summary>
		public void GetTileLocation(OverflowTile inTile, out int row, out int col)
		{
			row = -1;
			col = -1;

			for (int i = 0; i < _tiles.Length; i++)
			{
				if (_tiles[i] == inTile)
				{
					row = i / width;
					col = i % width;
					break;
				}
			}
		}

		/// <summary>
		/// Maps the direction water moves when entering a tile to the direction it leaves, using
		/// the type and the rounded Y rotation; any mismatch, and every goal type, gives Blocked.
		/// Example: a Turn at 180 entered flowing South sends water West.
		/// </summary>
		private GridDirection GetTileOutDirection(GridDirection inFlowDir, OverflowTile inTile)
		{
			int angle = Mathf.RoundToInt(inTile.TileEulerAngles.y);
			GridDirection outDir = GridDirection.Blocked;

			switch (inTile.type)
			{
				// Straights carry north-south flow at 0 or 180 and east-west flow at 90 or 270.
				case OverflowTile.TileType.Straight:
					{
						if (inFlowDir == GridDirection.North)
						{
							if (angle == 0 || angle == 180)
							{
								outDir = GridDirection.North;
							}
						}
						else if (inFlowDir == GridDirection.South)
						{
							if (angle == 0 || angle == 180)
							{
								outDir = GridDirection.South;
							}
						}
						else if (inFlowDir == GridDirection.West)
						{
							if (angle == 90 || angle == 270)
							{
								outDir = GridDirection.West;
							}
						}
						else if (inFlowDir == GridDirection.East)
						{
							if (angle == 90 || angle == 270)
							{
								outDir = GridDirection.East;
							}
						}
					}
					break;
				case OverflowTile.TileType.Turn:
					{
						if (inFlowDir == GridDirection.South)
						{
							if (angle == 180)
							{
								outDir = GridDirection.West;
							}
							else if (angle == 270)
							{
								outDir = GridDirection.East;
							}
						}
						else if (inFlowDir == GridDirection.West)
						{
							if (angle == 0)
							{
								outDir = GridDirection.South;
							}
							else if (angle == 270)
							{
								outDir = GridDirection.North;
							}
						}
						else if (inFlowDir == GridDirection.North)
						{
							if (angle == 0)
							{
								outDir = GridDirection.East;
							}
							else if (angle == 90)
							{
								outDir = GridDirection.West;
							}
						}
						else if (inFlowDir == GridDirection.East)
						{
							if (angle == 90)
							{
								outDir = GridDirection.South;
							}
							else if (angle == 180)
							{
								outDir = GridDirection.North;
							}
						}
					}
					break;
				// Crosses pass every direction through unchanged, which lets the path cross
				// itself.
				case OverflowTile.TileType.Cross:
					{
						outDir = inFlowDir;
					}
					break;
				case OverflowTile.TileType.Empty:
					{
						outDir = GridDirection.Blocked;
					}
					break;
			}

			return outDir;
		}

		/// <summary>
		/// North is +1 row and East +1 column; returns null when the step leaves the grid.
		/// </summary>
		private OverflowTile GetNextTile(OverflowTile inTile, GridDirection inFlowDir)
		{
			// Get the tile we are exiting
			int exitRow = 0;
			int exitCol = 0;
			GetTileLocation(inTile, out exitRow, out exitCol);

			// Get the next tile we are entering
			if (inFlowDir == GridDirection.North)
			{
				exitRow++; // Up to the next tile
			}
			else if (inFlowDir == GridDirection.South)
			{
				exitRow--; // Down to the next tile
			}
			else if (inFlowDir == GridDirection.East)
			{
				exitCol++; // To the next tile right
			}
			else if (inFlowDir == GridDirection.West)
			{
				exitCol--; // To the next tile left
			}

			return GetTile(exitRow, exitCol);
		}
		#endregion

		/// <summary>
		/// Overwrites the caller's direction with the exit direction, then returns the adjacent
		/// tile, or null when blocked or off the grid.
		/// </summary>
		public OverflowTile FindNextTileForWaterPath(OverflowTile inTile, ref GridDirection inOutWaterDir)
		{
			OverflowTile foundTile = null;

			// Get the water Dir we are exiting inTile with
			inOutWaterDir = GetTileOutDirection(inOutWaterDir, inTile);

			if (inOutWaterDir != GridDirection.Blocked)
			{
				foundTile = GetNextTile(inTile, inOutWaterDir);
			}

			return foundTile;
		}

		/// <summary>
		/// Follows the flow from _startTile, entering it moving South, and collects each tile
		/// passed through, a crossing twice. It stops at the edge or at a blocking tile, which is
		/// added only if it is a goal, so the list ends with a goal tile only when water reached
		/// one.
		/// </summary>
		public List<OverflowTile> CreateWaterPath()
		{
			List<OverflowTile> foundTilePath = new List<OverflowTile>();
			OverflowTile current = _startTile;
			var dir = GridDirection.South;
			while (current != null)
			{
				dir = GetTileOutDirection(dir, current);

				if (dir == GridDirection.Blocked)
				{
					if (IsGoalTile(current))
					{
						foundTilePath.Add(current);
					}
					current = null;
				}
				else
				{
					foundTilePath.Add(current);
					current = GetNextTile(current, dir);
				}
			}

			return foundTilePath;
		}

		#region Helper classes for path gen
		/// <summary>
		/// Search-only mirror of the tile grid indexed [row, col], one Location per cell.
		/// </summary>
		private class Grid
		{
			private Location[,] locations;

			public Grid(int row, int col)
			{
				locations = new Location[row, col];

				for (int r = 0; r < row; r++)
				{
					for (int c = 0; c < col; c++)
					{
						locations[r, c] = new Location(r, c);
					}
				}
			}

			/// <summary>
			/// Returns null for out-of-range cells, which FindPath uses to reject crossings at the
			/// edge.
			/// </summary>
			public Location GetLocation(int row, int col)
			{
				if (row < 0 || row >= (locations.GetLength(0)))
				{
					return null;
				}
				if (col < 0 || col >= (locations.GetLength(1)))
				{
					return null;
				}

				return locations[row, col];
			}

			public Location GetLocation(OverflowTile inTile)
			{
				return GetLocation(inTile.row, inTile.col);
			}

			public bool LocationOpen(Location inLoc, bool allowLoops)
			{
				return LocationOpen(inLoc.row, inLoc.col, allowLoops);
			}

			// if allow loops, allow the walked = 1
			public bool LocationOpen(int row, int col, bool allowLoops)
			{
				// Coordinates are not bounds-checked here; callers check them first. Walked 0 is
				// always open and walked 2 never is.
				if (allowLoops && locations[row, col].walked == 1)
				{
					return true;
				}
				else if (locations[row, col].walked == 0)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// walked is 0 for a free cell, 1 for a path or decoy cell, 2 for a crossing on the path.
		/// </summary>
		public class Location
		{
			public int row, col;
			public uint walked;

			public Location()
			{
				this.row = 0;
				this.col = 0;
				this.walked = 0;
			}

			public Location(int inRow, int inCol)
			{
				this.row = inRow;
				this.col = inCol;
				this.walked = 0;
			}
		};
		#endregion

		#region UI Helpers
		/// <summary>
		/// Both UI helpers do nothing when no game manager instance exists.
		/// </summary>
		private void ShowGeneratingLevelUI()
		{
			OverflowGameManager game = OverflowGameManager.instance;
			if (game)
			{
				game.uiManager.ShowGeneratingLevelUI();
			}
		}

		private void HideGeneratingLevelUI()
		{
			OverflowGameManager game = OverflowGameManager.instance;
			if (game)
			{
				game.uiManager.HideGeneratingLevelUI();
			}
		}
		#endregion

		/// <summary>
		/// North is +row and East is +col; Blocked means the water stops.
		/// </summary>
		public enum GridDirection
		{
			North,
			East,
			South,
			West,
			Blocked,
		}

	}
}
