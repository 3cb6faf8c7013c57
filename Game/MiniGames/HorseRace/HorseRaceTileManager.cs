/*
 * Keeps a fixed pool of tile objects scrolling across a moving layer, so tiles are reused instead
 * of created during a race. The constructor fills the inactive list once, reset sends every active
 * tile back to it and picks a random starting x, and heartbeat is called with the layer on each
 * step. Tiles whose position plus the layer offset passes -40 are recycled, and new ones are laid
 * out at _currentX while that position plus the offset is under 75. Once _currentX nears the end
 * of the track, the finish tile is placed there and later tiles are no longer switched on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.HorseRace
{
    public class HorseRaceTileManager
	{		
		public List<GameObject> _active;
		public List<GameObject> _inactive;
		public int _minSpacing;
		public int _varSpacing;
		public int _currentX;
		public int _fixedWidth;
	    public HorseRaceGameManager _theGame;

	    private bool finished;

		public HorseRaceTileManager(GameObject tile, int y, int max, int minSpacing, int varSpacing, int fixedWidth = 0)
		{
			_theGame = MiniGameBase<HorseRaceGameManager, HorseDerbyData>.instance;
			
			_minSpacing = minSpacing;
			_varSpacing = varSpacing;
			_fixedWidth = fixedWidth;
				
			_active = new List<GameObject>(max);
			_inactive = new List<GameObject>(max);
			
			//set up pool
			for(int i = 0; i < max; i++)
			{
				//spawn tiles and add to pool
				var spawnedTile = SharedUtils.Instance(tile) as GameObject;
				_inactive.Add(spawnedTile);
			}
	   }

		public void reset()
		{
			// The start is truncated to a whole number in [0, _varSpacing); for example,
			// _varSpacing 10 with Random.value 0.37 gives 3.
			_currentX = (int)(UnityEngine.Random.value*_varSpacing);

			finished = false;

			//remove all active
			while(_active.Count > 0)
			{
				GameObject tileMountain = _active[0];
				
				CoreSharedUtils.SetActive(tileMountain, false);
				
				_active.Remove(tileMountain);
				_inactive.Add(tileMountain);
			}
		}
		
		public void heartbeat(GameObject textureLayer)
		{
			int i;
			GameObject tile;
			
			//remove any inactive tiles
			for(i = _active.Count - 1; i >= 0; i--)
			{
				// The loop walks backwards so that removing a tile does not shift an entry that
				// has not been checked yet.
				tile = _active[i];
				
				if(tile.transform.localPosition.x + textureLayer.transform.localPosition.x < -40)
				{
					CoreSharedUtils.SetActive(tile, false);
					
					_active.Remove(tile);
					_inactive.Add(tile);
				}
			}
			
			//spawn new as required
			while(_inactive.Count > 0 && _currentX + textureLayer.transform.localPosition.x < 75)
			{
				//setup the first one in the pool
				tile = _inactive[0];
				// Tiles are taken from the front of the inactive list, which is where reset and
				// the recycling loop above put them back, and are parented to the layer before
				// being positioned.
				_inactive.Remove(tile);
				_active.Add(tile);
				tile.transform.parent = textureLayer.transform;
				
				Vector3 local = tile.transform.localPosition;
				local.x = _currentX;
				tile.transform.localPosition = local;

			    // A tile at x 0 never triggers the finish. With _trackLength 4000 and _fixedWidth
			    // 10 the threshold is 100 - 12 = 88, and the first tile placed at 88 or beyond
			    // positions Tile_Finish, after which finished stays true until reset.
			    if (_currentX == 0)
			    {
                    
                }
                else if (!finished && _theGame._trackLength*0.025f != 0 && _currentX >= (_theGame._trackLength * 0.025f) - _fixedWidth * 1.2)
				{   
					_theGame.Tile_Finish.SetActive(true);
					local = _theGame.Tile_Finish.transform.localPosition;
					local.x = _currentX;
					_theGame.Tile_Finish.transform.localPosition = local;
					finished = true;
				}
				else
				{
					
				}
				
                if (!finished)
                {
                    CoreSharedUtils.SetActive(tile, true);
                }
				
				// With _fixedWidth 10, _minSpacing 5, _varSpacing 4 and Random.value 0.6,
				// _currentX advances by 10 + 5 + 2 = 17.
				if(_fixedWidth > 0)
				{
					_currentX += _fixedWidth + _minSpacing + (int)(UnityEngine.Random.value * _varSpacing);
				}
				else
				{
					_currentX += _minSpacing + (int)(UnityEngine.Random.value * _varSpacing);
				}
			}
		}	
	}
}
