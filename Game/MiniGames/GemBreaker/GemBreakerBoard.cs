using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace MiniGames.GemBreaker
{
	/// <summary>
	/// Owns the settle cycle after a gem lands: pop matches, drop hanging gems, then possibly chain
	/// dropped gems back into new matches. The board counts as settled only when no drop is pending
	/// and no chain is in flight.
	/// </summary>
	public class GemBreakerBoard : MonoBehaviour
	{
		public GemBreakerGrid grid;
		public GameObject gemMask;

		public static event System.Action onMatchPoppedComplete;
		public static event System.Action<Vector3> onChainCombo;

		private List<GemBreakerGridCell> _alreadyMatchedInChainCells;
		private List<GemBreakerGem> _droppedGems;
		private bool _waitingToDrop = false;
		private int _chainGemCount = 0;

		void Start()
		{
			if (gemMask)
			{
				gemMask.SetActive(true);
			}
		}

		public void Init()
		{
			// Any drop or chain coroutine left running would write into the freshly built grid, so
			// they are stopped before it is rebuilt.
			StopAllCoroutines();

			_waitingToDrop = false;
			_chainGemCount = 0;

			grid.Clear();
			grid.SetupGrid();

			// Dropped gems are no longer held by any cell, so grid.Clear cannot reach them and
			// they are destroyed here.
			if (_droppedGems!=null)
			{
				foreach (GemBreakerGem gem in _droppedGems)
				{
					if (gem != null) Destroy(gem.gameObject);
				}
			}
		}

		/// <summary>
		/// Allocates on first use, so callers can pass a field that may still be null.
		/// </summary>
		private void ClearList<T>(ref List<T> inList)
		{
			if (inList==null)
			{
				inList = new List<T>();
			}
			else
			{
				inList.Clear();
			}
		}

		public void CheckGameBoard(GemBreakerGem inGem, bool biasTowardsRowAbove)
		{
			float gemPopWaitTime = 0f;

			GemBreakerGridCell lastMostHitCell = null;
			if (grid != null)
			{
				lastMostHitCell = grid.HandleGemGridCollision(inGem, biasTowardsRowAbove);
			}						
			
			if (lastMostHitCell != null)
			{
				gemPopWaitTime = PopMatchingCells(lastMostHitCell, true);
			}

			// A zero wait means nothing popped, so no drop pass runs and the board stays settled.
			if (gemPopWaitTime>0)
			{
				// Set before the coroutine starts so IsGameBoardSettled reports false through the
				// whole pop delay.
				_waitingToDrop = true;
				StartCoroutine(DropHangingGems(gemPopWaitTime));
			}
		}

		public bool IsGameBoardSettled()
		{
			if (_chainGemCount > 0 || _waitingToDrop)
			{
				return false;
			}
			return true;
		}

		public bool CheckGemsBelowDeathLine()
		{
			return grid.HasGemsBelowPlayableRows();
		}

		public bool CheckCeilingBounce(GemBreakerGem inGem)
		{
			bool didBounce = false;

			// Only the top row is searched. A bounce needs both side cells of the best slot
			// filled, and a slot at either edge has a missing side and never bounces.
			GemBreakerGridCell lastMostHitCell = grid.FindBestGridCell(inGem, grid.Rows-1);

			if (lastMostHitCell)
			{
				//check to see if the cells to the left and right are both occupied
				var leftCell = grid.GetCell(lastMostHitCell.CellPos.row, lastMostHitCell.CellPos.col-1);
				var rightCell = grid.GetCell(lastMostHitCell.CellPos.row, lastMostHitCell.CellPos.col+1);
				if (leftCell!=null && rightCell!=null && leftCell.Gem!=null && rightCell.Gem!=null)
				{
					didBounce = true;
				}
			}

			return didBounce;
		}

		/// <summary>
		/// Flood fill from inCell over same-coloured gems. Differently coloured breakable gems
		/// touching the group are collected as hit neighbours. Returns true only for a group of 3
		/// or more. inCell.Gem must be non-null.
		/// </summary>
		private bool CheckForMatch(GemBreakerGridCell inCell, ref List<GemBreakerGridCell> outMatchingCells, ref List<GemBreakerGridCell> outHitNeighbors, bool includeIncomingRows)
		{
			bool hasMatch = false;

			//If the passed in list is null, error. Can't do anything without it
			if (grid == null || outMatchingCells == null) return false;


			List<GemBreakerGridCell> neighbors = new List<GemBreakerGridCell>();
			Queue<GemBreakerGridCell> queue = new Queue<GemBreakerGridCell>();
			List<GemBreakerGridCell> cachedCells = new List<GemBreakerGridCell>();
			outMatchingCells.Clear();
			if (outHitNeighbors!=null)
			{
				outHitNeighbors.Clear();
			}

			queue.Enqueue(inCell);
			GemBreakerGridCell currentCell;
			while (queue.Count > 0)
			{
				currentCell = queue.Dequeue();
				// Only same-colour cells are ever queued, so the cache branch is reached just for
				// a start cell that differs from itself, which cannot happen.
				if (currentCell.Gem.gemColor==inCell.Gem.gemColor)
				{
					outMatchingCells.Add(currentCell);
				}
				else
				{
					cachedCells.Add(currentCell);
				}
				grid.GetNeighborCells(currentCell.CellPos, ref neighbors, includeIncomingRows);
				for( int i = 0; i < neighbors.Count; i++ )
				{
					// The three membership checks keep a cell from being queued twice. Without
					// them the fill would revisit cells endlessly in a closed loop of gems.
					if (queue.Contains(neighbors[i]) || cachedCells.Contains(neighbors[i]) || outMatchingCells.Contains(neighbors[i]))
						continue;
						
					if (neighbors[i].Gem!=null)
					{
						if (neighbors[i].Gem.gemColor==inCell.Gem.gemColor)
						{
							queue.Enqueue(neighbors[i]);
						}
						else if (neighbors[i].Gem.IsBreakable && outHitNeighbors != null && !outHitNeighbors.Contains(neighbors[i]))
						{
							outHitNeighbors.Add(neighbors[i]);
						}
					}						
				}				
			}
			
			// Two touching gems are not a match, and nothing pops at count 2.
			if(outMatchingCells.Count >= 3)
			{
				hasMatch = true;
			}

			return hasMatch;
		}

		public bool CheckForGemsUnderDeathLine()
		{
			bool hasGemBelowDeathLine = false;

			return hasGemBelowDeathLine;
		}

		public bool CheckForAllGemsCleared()
		{
			return !grid.HasGems();
		}

		/// <summary>
		/// Returns the latest scheduled pop time in seconds, or 0 when nothing matched. Callers use
		/// it as the wait before dropping hanging gems.
		/// </summary>
		private float PopMatchingCells(GemBreakerGridCell inCell, bool includeIncomingRows, bool noBaseDelay = false)
		{
			if (grid==null) return 0f;
			
			float lastGemPopTime = 0f;			

			List<GemBreakerGridCell> matchedCells = new List<GemBreakerGridCell>();
			//This is a list of neighbors that ARE NOT the correct color, but are removed because of powerups
			List<GemBreakerGridCell> hitNeighbors = new List<GemBreakerGridCell>();

			if (CheckForMatch(inCell, ref matchedCells, ref hitNeighbors, includeIncomingRows))
			{		
				// 5 or more gems play the combo sound, 3 or 4 play the normal points sound.
				if( matchedCells.Count > 4 )
					GemBreakerAudio.PlayCombo();
				else
					GemBreakerAudio.PlayPoints();				
				
				Vector3 popCenter = inCell.Gem.transform.position;
				float gemRadius = inCell.Gem.Radius;
				float baseDelay = noBaseDelay ? 0 : MiniGameBase<GemBreakerGame, GemBreakerData>.data.gemPopBaseDelay;
				for( int i = 0; i < matchedCells.Count; i++ )
				{
					// Delay grows with distance measured in gem radii, giving a ripple outward
					// from the hit gem. Example: a gem 3 radii away pops at 0.15 + 3 × 0.02 = 0.21
					// s with default data.
					float delayTime = baseDelay + Vector3.Distance(matchedCells[i].Gem.transform.position, popCenter )/gemRadius * MiniGameBase<GemBreakerGame, GemBreakerData>.data.gemPopDelay;
					lastGemPopTime = Mathf.Max(lastGemPopTime, delayTime);

					matchedCells[i].Gem.Pop(delayTime);
					// The cell is emptied at once while the gem animates, so the drop scan sees it
					// as free.
					matchedCells[i].Gem = null;
				}
				
				StartCoroutine(PlayGemPopSfx(lastGemPopTime));

				GemColors activeColor = GemColors.Empty;
				// Count is re-read on every pass because bombs and rainbows append to hitNeighbors
				// while it is being walked, and the added cells are processed in this same loop.
				for( int i = 0; i < hitNeighbors.Count; i++ )
				{
					var cell = hitNeighbors[i];
					if (cell.Gem != null)
					{
						float delayTime = baseDelay + Vector3.Distance(cell.Gem.transform.position, popCenter )/gemRadius * MiniGameBase<GemBreakerGame, GemBreakerData>.data.gemPopDelay;
						bool changeToColors = false;

						if (cell.Gem.gemColor == GemColors.Bomb)
						{
							List<GemBreakerGridCell> neighbors = new List<GemBreakerGridCell>();

							grid.GetNeighborCells(cell.CellPos, ref neighbors, true);							

							foreach (var neighbor in neighbors)
							{
								if (neighbor.Gem!=null)
								{
									// Only breakable neighbours are queued for breaking, but every
									// neighbour with a gem gets the bomb effect.
									if (neighbor.Gem.CanBreak && !hitNeighbors.Contains(neighbor))
									{
										hitNeighbors.Add(neighbor);
									}

									neighbor.Gem.BombPop(delayTime);
									// Bomb-hit gems share the bomb's own delay, so the drop wait
									// is extended to cover them.
									lastGemPopTime = Mathf.Max(lastGemPopTime, delayTime);
								}
							}
							GemBreakerAudio.PlayPowerupBomb();
						}
						else if (cell.Gem.gemColor == GemColors.Rainbow)
						{
							changeToColors = true;
						}							

						cell.Gem.Break(delayTime);

						//This needs to come after the gem's break happens. Otherwise, the last popped bomb will be the only one that spawns
						if (changeToColors)
						{
							GemBreakerAudio.PlayPowerupColor();

							// The first rainbow read after Break fixes the colour every later
							// rainbow in this pop uses.
							if (activeColor == GemColors.Empty)
							{
								activeColor = cell.Gem.gemColor;
							}

							List<GemBreakerGridCell> neighbors = new List<GemBreakerGridCell>();

							grid.GetNeighborCells(cell.CellPos, ref neighbors, true);
							foreach (var neighbor in neighbors)
							{
								if (neighbor.Gem!=null)
								{
									if (neighbor.Gem.gemColor == GemColors.Rainbow)
									{
										//If we hit a rainbow gem that isn't already on the list for popping, we need to change its color and add it
										if (!hitNeighbors.Contains(neighbor))
										{
											// The chained rainbow is recoloured before it is
											// queued, so it spreads the same activeColor when its
											// turn comes.
											neighbor.Gem.ForceChangeColor(activeColor);
											hitNeighbors.Add(neighbor);
										}
									}
									else if (!neighbor.Gem.CanBreak && neighbor.Gem.gemColor!=GemColors.Phantom)
									{
										neighbor.Gem.ColorChange(activeColor, delayTime);
									}
								}
							}
						}

						//old bombs were catching the cell added by old bombs when bomb added new bombs. So they
						//were getting set to null twice
						if (cell.Gem.IsPopping) cell.Gem = null;
					}					
				}
			}

			// Scheduling the drop by this value covers both matched and hit gems.
			return lastGemPopTime;
		}

		private IEnumerator PlayGemPopSfx(float inDelay)
		{
			yield return new WaitForSeconds(inDelay);
			GemBreakerAudio.PlayGemPopped();
		}

		/// <summary>
		/// Unanchored search: a flood fill from every gem in the top row marks anchored cells. Any
		/// gem below the top row not marked is dropped. Can then start chain coroutines for dropped
		/// gems.
		/// </summary>
		private IEnumerator DropHangingGems(float inDelay)
		{
			if (inDelay > 0)
			{
				yield return new WaitForSeconds(inDelay);
			}
			// The extra frame lets pops scheduled at exactly inDelay run before the grid is
			// scanned.
			yield return null;

			List<GemBreakerGridCell> _neighbors = new List<GemBreakerGridCell>();
			List<GemBreakerGridCell> _cachedAnchoredCells = new List<GemBreakerGridCell>();
			List<GemBreakerGridCell> _cachedHangingCells = new List<GemBreakerGridCell>();
			Queue<GemBreakerGridCell> _cachedCellQueue = new Queue<GemBreakerGridCell>();

			//Find the first non-empty cell on the top row
			//The row variables is basically the top row 0-count
			//the length variable is needed because odd rows are 1 shorter than the normal colunmn count.
			int row = grid.Rows-1;
			// The top row's length follows its parity: columns-1 on even rows, full columns on odd
			// ones.
			int length = row%2==0 ? grid.columns-1 : grid.columns;
			for (int i = 0; i < length; i++)
			{
				GemBreakerGridCell cell = grid.GetCell(row, i);
				if (cell!=null && cell.Gem!=null)
				{
					_cachedCellQueue.Enqueue(cell);
				}
			}

			while (_cachedCellQueue.Count > 0)
			{
				//Find a gem that is touching the top row. If we find at least one, we have an anchored group
				GemBreakerGridCell currentCell = _cachedCellQueue.Dequeue();
				bool isAnchored = false;
				grid.GetNeighborCells(currentCell.CellPos, ref _neighbors, false);

				// Top-row cells are always anchored. Others are anchored only through a neighbour
				// already confirmed.
				if (currentCell.CellPos.row == row)
				{
					isAnchored = true;
				}
				else
				{
					for (int i = 0; i < _neighbors.Count; i++)
					{
						if (_cachedAnchoredCells.Contains(_neighbors[i]))
						{
							isAnchored = true;
						}
					}
				}				

				if (isAnchored)
				{
					_cachedAnchoredCells.Add(currentCell);
					//add its neighbors to the queue for checking
					for (int i = 0; i < _neighbors.Count; i++)
					{
						//Before adding a neighbor to the queue, make sure it hasn't been checked and isn't already a known anchored or hanging cell
						if (_cachedCellQueue.Contains(_neighbors[i]) || _cachedAnchoredCells.Contains(_neighbors[i]) || _cachedHangingCells.Contains(_neighbors[i]))
							continue;
						else if (_neighbors[i].Gem != null)
						{
							_cachedCellQueue.Enqueue(_neighbors[i]);
						}
					}
				}
				else
				{
					//this cell has had all neighbors added so it can be safely added as a hanging cell
					_cachedHangingCells.Add(currentCell);
				}
			}

			//Now that we have all the anchored and unanchored cells, set the unanchered cells to drop
			ClearList(ref _droppedGems);
			List<GemBreakerGridCell> droppedCells = new List<GemBreakerGridCell>();

			// Starts below the top row. Top-row gems are all anchored, so the scan skips them.
			for (int rowIndex = row-1; rowIndex >= 0; rowIndex--)
			{
				length = rowIndex%2==0 ? grid.columns-1 : grid.columns;
				for (int i = 0; i < length; i++)
				{
					GemBreakerGridCell cell = grid.GetCell(rowIndex, i);
					if (cell.Gem!=null && !_cachedAnchoredCells.Contains(cell))
					{
						droppedCells.Add(cell);
						// droppedCells and _droppedGems grow together, so index i pairs a gem with
						// the cell it fell from.
						_droppedGems.Add(cell.Gem);

						cell.Gem.Drop();
						cell.Gem = null;
					}
				}
			}

			if (_droppedGems.Count>0)
			{
				GemBreakerAudio.PlayGemFall();
			}

			// Resets each drop pass, so chain targets only avoid matches claimed in this pass.
			if (_alreadyMatchedInChainCells==null)
			{
				_alreadyMatchedInChainCells = new List<GemBreakerGridCell>();
			}
			_alreadyMatchedInChainCells.Clear();

			List<GemBreakerGridCell> chainedCells = new List<GemBreakerGridCell>();
			bool chainedThisDrop = false;
			Vector3 chainGemPos = Vector3.zero;
			for (int i = 0; i < _droppedGems.Count; i++)
			{
				GemBreakerGridCell foundCell = null;
				GemBreakerGridCell droppedCell = droppedCells[i];
				GemBreakerGem dropGem = _droppedGems[i];

				//we found an available chain pos, but don't want to chain until dropping has completed
				if (dropGem.CanChain && FindAvailableChainPos(droppedCell, dropGem, out foundCell) && !chainedCells.Contains(foundCell))
				{
					StartCoroutine(ChainGem(dropGem, foundCell, 0.5f));
					chainedCells.Add(foundCell);
					chainedThisDrop = true;
					chainGemPos = dropGem.transform.position;
				}
			}
			
			_waitingToDrop = false;
			//Due to chains happening later, after drops have settled, this event is being called early
			if (onMatchPoppedComplete != null)
			{
				onMatchPoppedComplete();
			}

			if (chainedThisDrop && onChainCombo != null)
			{
				onChainCombo(chainGemPos);
			}
		}

		/// <summary>
		/// Wraps the column into the range 0 to columns-2. Example with 8 columns: col 6 with
		/// spacing 3 gives (6+3)%7 = 2, and col 0 with spacing -2 gives -2, then +7 = 5.
		/// </summary>
		private int GetStartingChainColumnFromCell(int inSpacing, GemBreakerGridCell inCell)
		{
			int lowestColumn = Mathf.Min(inCell.CellPos.col, grid.columns-2);
			int startColumn = (lowestColumn + inSpacing)%(grid.columns-1);
			return startColumn < 0 ? startColumn + (grid.columns-1) : startColumn;
		}

		private bool MatchesAlreadyChained(List<GemBreakerGridCell> inMatchList, List<GemBreakerGridCell> inMasterMatchList)
		{
			//if any of the cells in the inMatchList is also in the inMasterMatchList, return true
			//otherwise, return false to indicate we can chain at that position
			bool hitMatch = false;
			for (int i = 0; i < inMatchList.Count && !hitMatch; i++)
			{
				if (inMasterMatchList.Contains(inMatchList[i]))
				{
					hitMatch = true;
				}
			}
			return hitMatch;
		}
/*
		The following functions are helping me find an open slot to put a floater gem if it makes a match
*/
		//Determine where to put floater gems.		
		//Floater gems are not allowed to be within one cell distance (horizontally) of another floater. However,
		// They can be only one vertical line apart. (The pattern repeats. Col 1 is not allowed, but col 2 and 0)
		// Col 3 is allowed again)
		//Start by adjusting the start position by being one cell above the popped (useful if it were a piece over top of two other floaters
		//rawing a horizontal line of floaters). Then, search from the center starting position and work out to the three positions,
		//tuning into three cell board			
		//	[++_++_]
		//	[+_+_+_]
		//  [_+_+_+]
		//Where + or - indicated a potential position and _ is a spacer. The numbers around the center that
		//give this behavior are: 0, -1, 1, -2, 2 (essentially 0, -1, -1, -2, -2). I thought simply
		//removings -1 and -2, but due to the nature of wrapping, the starting position is still off, so a -1 offset
		//is still necessary to hit the right positions. There is a 3 in there to hedge away from accidentally
		//hitting a potential match.

		//If it does, pop the floater.
		//something will always pop unless there are like 6 floater gems in a rate that left just one location
		//NOTE: If a player is doing a long chain and goes to deep into negative numbers, the chain might have to
		//go off screen to find an open place.
		public bool FindAvailableChainPos(GemBreakerGridCell fromCell, GemBreakerGem withGem, out GemBreakerGridCell foundCell)
		{
			foundCell = null;
			bool hasPos = false;

			if (fromCell == null || withGem == null || grid==null) return false;

			List<GemBreakerGridCell> matchedCells = new List<GemBreakerGridCell>();

			// Candidates are tried in this order: the centre column, then alternately further
			// right and left, with +3 last.
			int[] possibleColumns = new int[] {GetStartingChainColumnFromCell(0, fromCell), GetStartingChainColumnFromCell(1, fromCell), GetStartingChainColumnFromCell(-1, fromCell), GetStartingChainColumnFromCell(2, fromCell), GetStartingChainColumnFromCell(-2, fromCell), GetStartingChainColumnFromCell(3, fromCell)};
			for (int c = 0; c < possibleColumns.Length && !hasPos; c++)
			{
				int column = possibleColumns[c];

				//if two cells in a row with the same column have a gem, no chaining can happen there
				bool hasGemInPlay = false;
				bool hasGemInNeighbor = false;
				// Scans bottom to top, trying the column on even rows and also col+1 on odd rows.
				// It stops at the first empty slot that would match without reusing cells already
				// claimed by another chain this pass.
				for (int rowIndex = 0; rowIndex < grid.Rows; rowIndex++)
				{
					bool isOddRow = rowIndex%2!=0;
					GemBreakerGridCell cell = grid.GetCell(rowIndex, column);
					GemBreakerGridCell neighborCell = null;
					if (cell.Gem!=null)
					{
						hasGemInPlay = true;
						if (!isOddRow)
						{
							hasGemInNeighbor = true;
						}
					}

					if (isOddRow)
					{
						neighborCell = grid.GetCell(rowIndex, column+1);
						if (neighborCell.Gem!=null)
						{
							hasGemInNeighbor = true;
						}
					}

					//if we already found a gem at this position, give up, this isn't a valid column
					if (hasGemInPlay && hasGemInNeighbor) break;

					List<GemBreakerGridCell> alreadyHitBreakables = null;
					//Only do this check if the cell can actually have a gem added there.
					//Also, if there was no gem in the already in play check, we can skip this part
					//and just check the neighbor cell
					if (!isOddRow || (isOddRow && !hasGemInPlay))
					{
						// The gem is placed only long enough for CheckForMatch to test it. Every
						// path clears the cell again, so the grid is unchanged on return.
						cell.Gem = withGem;
						if (CheckForMatch(cell, ref matchedCells, ref alreadyHitBreakables, false) && !MatchesAlreadyChained(matchedCells, _alreadyMatchedInChainCells))
						{
							cell.Gem = null;	//reset because we don't want to leave a gem here
							// Claiming the matched cells keeps a later dropped gem from chaining
							// into the same group.
							_alreadyMatchedInChainCells.AddRange(matchedCells);
							foundCell = cell;
							hasPos = true;
							break;
						}
						cell.Gem = null;	//unsuccessful match, set back to null
					}

					if (isOddRow && !hasGemInNeighbor)
					{
						neighborCell.Gem	= withGem;
						if (CheckForMatch(neighborCell, ref matchedCells, ref alreadyHitBreakables, false) && !MatchesAlreadyChained(matchedCells, _alreadyMatchedInChainCells))
						{
							neighborCell.Gem = null;	//reset because we don't want to leave a gem here
							_alreadyMatchedInChainCells.AddRange(matchedCells);
							foundCell = neighborCell;
							hasPos = true;
							break;
						}
						neighborCell.Gem = null;	//unsuccessful match, set back to null
					}
				}
			}

			return hasPos;
		}

		private IEnumerator ChainGem(GemBreakerGem inGem, GemBreakerGridCell inChainCell, float inDelay)
		{	
			// Raised for the whole flight, so the board reads unsettled until the chained pop and
			// drop have been scheduled.
			_chainGemCount++;
			inGem.transform.DOKill(false);

			bool chainInProgress = true;
			Vector3 gemPos = inGem.transform.position;
			Vector3 cellPos = inChainCell.Center;

			inGem.Chain();

			var halfMovePos = Vector3.Lerp(gemPos, cellPos, 0.5f);
			var path = new Vector3[2];
			path[0] = inGem.transform.position;
			// The first waypoint sits at least 4 units below the lower of the gem and target, but
			// no lower than y -1.5, so the gem dips before rising into place. Its x moves at most
			// 1 unit toward the halfway point.
			path[0].y = Mathf.Max(Mathf.Min(path[0].y, inChainCell.Center.y) - 4, -1.5f);
			path[0].x = Mathf.MoveTowards(inGem.transform.position.x, halfMovePos.x, 1f);
			path[1] = inChainCell.Center;

			for (int i = 0; i < path.Length; i++)
			{
				// DOLocalPath takes local coordinates, so the world points are converted into grid
				// space.
				path[i] = grid.transform.InverseTransformPoint(path[i]);
			}

			inGem.transform.DOLocalPath(path, 1.1f, PathType.CatmullRom).SetEase(Ease.InQuad).OnComplete(() => {
				inChainCell.Gem = inGem;
				// noBaseDelay makes a chained match ripple at once, without the usual base delay.
				float gemPopWaitTime = PopMatchingCells(inChainCell, false, true);
				if (gemPopWaitTime > 0)
				{
					_waitingToDrop = true;
					StartCoroutine(DropHangingGems(gemPopWaitTime));
				}
				else
				{
					// A drop pass still runs when the chain made no match, so the matched-chain
					// bookkeeping resets and the settle events fire.
					StartCoroutine(DropHangingGems(0));
				}
				chainInProgress = false;
			});

			yield return new WaitWhile(() => {
				return chainInProgress == true;
			});

			yield return null;			
			_chainGemCount--;

			yield return null;
		}
	}
}
