/*
 * Builds the chain the player drags across the board. Each frame, UpdateChain finds the tile under
 * the held pointer; moving back onto the second-last tile removes the last one, and a new tile is
 * appended when CanChainTile allows it. _chainType holds the type being matched, set from the
 * first tile and from each non-power-up added, which lets Link tiles bridge between types. Every
 * change notifies the game board and redraws a Vectrosity line through the tile centres.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.Match3
{
	public class Chainer : MonoBehaviour
	{
		private Match3GameManager _game;
		private List<BoardTile> _chain;
		public List<BoardTile> chain { get { return _chain; } }
		private BoardTileType _chainType;

		private Vectrosity.VectorLine _chainLine;
		private List<Vector3> _chainLinePoints;

		private void Start()
		{
			_game = MiniGameBase<Match3GameManager, Match3Data>.instance;

			Vectrosity.VectorLine.SetCamera3D(_game.gameCamera);
			_chain = new List<BoardTile>();
			_chainType = BoardTileType.Empty;
			_chainLinePoints = new List<Vector3>();
			_chainLine = new Vectrosity.VectorLine("ChainLine",
			                                       _chainLinePoints,
			                                       _game.chainLineTex,
			                                       _game.chainLineWidth,
			                                       Vectrosity.LineType.Continuous,
			                                       Vectrosity.Joins.Fill);
			_chainLine.layer = LayerMask.NameToLayer("Default");
		}

		private void OnDestroy()
		{
			Vectrosity.VectorLine.Destroy(ref _chainLine);
		}

		public void UpdateChain()
		{
			BoardTile touchedTile = GetCurrentTouchedTile();
			BoardTile lastTile = null;

			if(_chain.Count > 0)
			{
				lastTile = _chain[_chain.Count - 1];
			}

			BoardTile lastLastTile = null;
			if(_chain.Count > 1)
			{
				lastLastTile = _chain[_chain.Count - 2];
			}

			if(touchedTile != null)
			{
				bool alreadyInChain = _chain.Contains(touchedTile);
				if(alreadyInChain)
				{
					// Returning to the second-last tile backs the chain up by one step. Other
					// tiles already in the chain are ignored.
					if(touchedTile == lastLastTile)
					{
						RemoveFromChain(lastTile);
					}
				}
				else
				{
					if(CanChainTile(lastTile, touchedTile))
					{
						if(_chain.Count <= 0)
						{
							_chainType = touchedTile.TileType;
						}

						AddToChain(touchedTile);
					}
				}
			}
		}

		public void AddToChain(BoardTile inTile)
		{			
			inTile.OnChained();
			_chain.Add(inTile);

			_game.gameBoard.OnTileChained(inTile);

			if(!inTile.IsPowerUpType())
			{
				_chainType = inTile.TileType;
			}

			UpdateChainLine();
		}

		public void RemoveFromChain(BoardTile inTile)
		{
			inTile.UnChained();
			_chain.Remove(inTile);

			_game.gameBoard.OnTileUnChained(inTile);

			// If the new last tile is a power-up, the type to match reverts to the tile before it.
			// For example, Red, Link, Blue with Blue removed leaves Red as the type.
			BoardTile newLastTile = _chain[_chain.Count - 1];
			if(newLastTile.IsPowerUpType() && _chain.Count > 1)
			{
				_chainType = _chain[_chain.Count - 2].TileType;
			}

			UpdateChainLine();

		}

		/// <summary>
		/// Unlike RemoveFromChain, this neither unchains the tile nor notifies the board.
		/// </summary>
		public void DestroyTileInChain(BoardTile inTile)
		{
			_chain.Remove(inTile);

			UpdateChainLine();
		}

		public void ClearChain()
		{
			for(int i = 0; i < _chain.Count; ++i)
			{
				_chain[i].UnChained();

				_game.gameBoard.OnTileUnChained(_chain[i]);
			}
			_chain.Clear();

			UpdateChainLine();
		}

		private BoardTile GetCurrentTouchedTile()
		{
			BoardTile touchedTile = null;

			// Tiles are found only while the left mouse button is held. The ray is cast onto the z
			// = 0 plane, and a miss leaves the test point at the origin.
			if(Input.GetMouseButton(0))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				Plane plane = new Plane(Vector3.forward, 0.0f);
				float intersection;
				Vector2 hitPos = Vector2.zero;
				if(plane.Raycast(ray, out intersection))
				{
					hitPos = ray.GetPoint(intersection);
				}

				// Check all tiles to see if mouse has moved over
				Collider2D hitCollider = Physics2D.OverlapPoint (hitPos);
				if(hitCollider)
				{
					touchedTile = hitCollider.gameObject.GetComponent<BoardTile>();
				}
			}

			return touchedTile;
		}

		private bool CanChainTile(BoardTile inLastTile, BoardTile inNextTile)
		{
			if(!inNextTile.Moveable)
			{
				return false;
			}

			bool canChain = false;
			
			// Always allow chaining the first tile!
			if(inLastTile == null)
			{
				canChain = true;
			}

			// A non-Link power-up ends the chain. A non-Link power-up is refused as the next tile.
			// Otherwise the next tile must match _chainType, except that a Link accepts any
			// non-power-up after it. For example, in Red, Link, Blue the Blue is allowed and
			// becomes the new type to match.
			if(inLastTile != null)
			{
				if(TilesAreNeighbors(inNextTile, inLastTile))
				{
					// Disallow anything chained after a powerUp unless that powerUp is a Link tile
					if(inLastTile.IsPowerUpType())
					{
						if(inLastTile.TileType == BoardTileType.Link)
						{
							// Can chain after a Link
						}
						else
						{
							return false;
						}
					}

					bool isPowerUp = inNextTile.IsPowerUpType();
					if(isPowerUp)
					{
						if(inNextTile.TileType == BoardTileType.Link)
						{
							// Allow Link with anything
							canChain = true;
						}
						else
						{
							canChain = false;
						}
					}

					if(_chainType == inNextTile.TileType)
					{
						canChain = true;
					}

					if(inLastTile.TileType == BoardTileType.Link)
					{
						if(!isPowerUp)
						{
							// Allow Link with anything (not power ups)
							canChain = true;
						}
					}
				}
			}

			return canChain;
		}

		private bool TilesAreNeighbors(BoardTile inA, BoardTile inB)
		{
			bool isNeighbor = false;
			if(inA == null || inB == null)
			{
				return false;
			}
			int aCol = inA.BoardPos.col;
			int bCol = inB.BoardPos.col; 
			int aRow = inA.BoardPos.row;
			int bRow = inB.BoardPos.row;
			// Diagonal tiles count as neighbours: both the column and the row may differ by at
			// most one.
			if(aCol >= bCol - 1 && aCol <= bCol + 1)
			{
				if(aRow >= bRow - 1 && aRow <= bRow + 1)
				{
					isNeighbor = true;
				}
			}

			return isNeighbor;
		}



		private void UpdateChainLine()
		{
			_chainLinePoints.Clear();
			// A line needs two points, so a shorter chain draws an empty line, which clears the
			// old one.
			if(_chain.Count > 1)
			{
				_chainLinePoints.Clear();
				for(int i = 0; i < _chain.Count; ++i)
				{
					_chainLinePoints.Add(_chain[i].Center + _game.chainLineOffset);
				}
			}

			_chainLine.Draw3D();
		}

	}
}
