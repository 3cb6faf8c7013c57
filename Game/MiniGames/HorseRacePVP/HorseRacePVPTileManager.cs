/*
 * Keeps a fixed pool of ground tiles created up front and lays them out along a scrolling texture
 * layer. Each heartbeat returns tiles that scrolled past the left edge to the inactive list, then
 * places inactive ones at _currentX until the next slot lies beyond the right edge. When a slot
 * reaches the track end, the finish tile is moved there and later tiles stay hidden. reset returns
 * every tile to the pool and randomizes the first offset.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace MiniGames.HorseRacePVP {
	// A class for managing the ground tiles
	public class HorseRacePVPTileManager {
		public List<HorseRacePVPGroundTile> _active;
		public List<HorseRacePVPGroundTile> _inactive;
		/// <summary>
		/// Gap between tiles is fixed width plus minimum spacing plus a random part below
		/// _varSpacing.
		/// </summary>
		public int _minSpacing;
		public int _varSpacing;
		public int _currentX;
		public int _fixedWidth;
		public HorseRacePVPGameManager _game;
		/// <summary>
		/// Set once the finish tile is placed, until the next reset.
		/// </summary>
		bool finished;

		public HorseRacePVPTileManager(HorseRacePVPGroundTile tile, int y, int max, int minSpacing, int varSpacing, int fixedWidth = 0) {
			_game = HorseRacePVPGameManager.instance;
			_minSpacing = minSpacing;
			_varSpacing = varSpacing;

			_fixedWidth = fixedWidth;
			
			_active = new List<HorseRacePVPGroundTile>(max);
			_inactive = new List<HorseRacePVPGroundTile>(max);

			for(int i = 0; i < max; i++) {
				HorseRacePVPGroundTile newTile = SharedUtils.Instance(tile) as HorseRacePVPGroundTile;
				_inactive.Add(newTile);
			}
		}

		public void reset() {
			_currentX = (int) (UnityEngine.Random.value * _varSpacing);
			finished = false;
			
			while(_active.Count > 0) {
				HorseRacePVPGroundTile tile = _active[0];
				CoreSharedUtils.SetActive(tile.gameObject, false);
				_active.Remove(tile);
				_inactive.Add(tile);
			}
		}
		
		public void heartbeat(GameObject textureLayer) {
			HorseRacePVPGroundTile groundTile;

			// Iterates backward because tiles are removed from _active inside the loop.
			for(int i = _active.Count - 1; i >= 0; i--) {
				groundTile = _active[i];
				if(groundTile.transform.localPosition.x + textureLayer.transform.localPosition.x < -40f) { // move offscreen
					CoreSharedUtils.SetActive(groundTile.gameObject, false);
					_active.Remove(groundTile);
					_inactive.Add(groundTile);
				}
			}

			// Offsets are in the layer's local units, shifted by the layer's scroll position.
			while(_inactive.Count > 0 && _currentX + textureLayer.transform.localPosition.x < 75f) {
				groundTile = _inactive[0];
				_inactive.Remove(groundTile);
				_active.Add(groundTile);
				groundTile.transform.parent = textureLayer.transform;
				Vector3 pos = groundTile.transform.localPosition;
				pos.x = _currentX;
				groundTile.transform.localPosition = pos; 
				if(_currentX == 0) {
					// nothing to do for the start tile
				} else if(!finished) {
					// The track length is scaled by 0.025 into local units. For example, length
					// 4000 and fixed width 10 put the finish at the first slot at 88 or more.
					if(_game._trackLength * 0.025f != 0.0f && _currentX >= _game._trackLength * 0.025f - _fixedWidth * 1.2) {
						_game.Tile_Finish.SetActive(true);
						pos = _game.Tile_Finish.transform.localPosition;
						pos.x = _currentX;
						_game.Tile_Finish.transform.localPosition = pos;
						finished = true;
					}
				}
				// After the finish, tiles are still moved into _active and positioned but stay
				// inactive.
				if(!finished) {
					CoreSharedUtils.SetActive(groundTile.gameObject, true);
					groundTile.OnPlaced();
				}
				
				_currentX += _fixedWidth + _minSpacing + (int) (UnityEngine.Random.value * _varSpacing);
			}
		}

		/// <summary>
		/// Destroys every pooled tile and empties both lists, so heartbeat places nothing
		/// afterward.
		/// </summary>
		public void DestroyTiles() {
			foreach(HorseRacePVPGroundTile groundTile in _active) {
				UnityEngine.Object.Destroy(groundTile.gameObject);
			}
			
			foreach(HorseRacePVPGroundTile groundTile in _inactive) {
				UnityEngine.Object.Destroy(groundTile.gameObject);
			}
			
			_active.Clear();
			_inactive.Clear();
		}
	}
}
