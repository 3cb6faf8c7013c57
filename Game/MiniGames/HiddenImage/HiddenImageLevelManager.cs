/*
 * Builds a hidden-object level. Start gathers the selectable objects under selectableObjects,
 * drops any without a shared mesh on both their MeshFilter and MeshCollider, and caps how many
 * unique objects a level may draw from. SetupLevel picks, per game mode, how many objects to seek
 * and how many of each size, then draws a random subset of unique objects and calls PlaceObjects,
 * which fills the current template's spawn locations with sought objects first and decoys after.
 * placeObject consumes the shared size budgets and _spawnLocationsA. Start must have run, and
 * currentLevelIndex must be set, before SetupLevel is called.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.HiddenImage
{
	public class HiddenImageLevelManager : MonoBehaviour
	{	
		public float backgroundImageFadeOutDelay = 1.0f;
		public float backgroundImageFadeOutTime = 1.0f;

		/// <summary>
		/// Upper bound on distinct objects per level; Start lowers it to the child count of
		/// selectableObjects and again to the number of valid objects found.
		/// </summary>
		public int uniqueObjectsToUse = 50;

		/// <summary>
		/// Set per game mode in SetupLevel; mode 2 of PlaceObjects triples it after placing.
		/// </summary>
		private int _numObjectsToSeek = 3;
		
		/// <summary>
		/// Remaining large, medium and small placements; placeObject decrements them as it picks
		/// sizes, so they hold for a single PlaceObjects pass only.
		/// </summary>
		private int _lgItems = 1;
		private int _mdItems = 1;
		private int _smItems = 1;
		/// <summary>
		/// _dir chooses whether nextSize steps down (0) or up (1); _nextSpawnSize is read by
		/// placeObject as 0 small, 1 medium, 2 large, which is the reverse of the ObjectSize enum
		/// values.
		/// </summary>
		private int _dir;
		private int _nextSpawnSize;

		public int currentLevelIndex;
		/// <summary>
		/// Indexed like levelTemplates; Start recreates both filled with zeros.
		/// </summary>
		public int[] levelsProgress;
		public int[] levelsStarsEarned;

		private GameObject _currentLevel;
		private HiddenImageGameManager _game;

		public GameObject selectableObjects;
		private HiddenImageLevelBackground _levelImage;

		public HiddenImageLevel[] levelTemplates;
		public HiddenImageLevelBackground foreground;

		/// <summary>
		/// _allHISOs holds every valid object, _limitedHISOs the random subset drawn for one level,
		/// and _hiddenHISOs the placed instances the player must find.
		/// </summary>
		public HiddenImageSelectableObject[] _allHISOs;
		private List<HiddenImageSelectableObject> _limitedHISOs;
		/// <summary>
		/// Spawn points of the current template that are still free; placeObject removes each one
		/// it uses.
		/// </summary>
		private List<HiddenImageObjectSpawnLocation> _spawnLocationsA;
		private List<HiddenImageSelectableObject> _hiddenHISOs;
		public List<HiddenImageSelectableObject> HiddenHISOs
		{
			get 
			{
				return _hiddenHISOs;
			}
		}

		void Start ()
		{
			_game = MiniGameBase<HiddenImageGameManager, HiddenImageData>.instance;

			// Only direct children are counted here; GetComponentsInChildren with true below also
			// finds nested and inactive objects.
			if(selectableObjects && selectableObjects.transform.childCount < uniqueObjectsToUse) uniqueObjectsToUse = selectableObjects.transform.childCount;

			_allHISOs = selectableObjects.GetComponentsInChildren<HiddenImageSelectableObject>(true);

			// chqHISOs may shrink _allHISOs, so the cap is checked again afterwards.
			chqHISOs();

			if(_allHISOs.Length < uniqueObjectsToUse) uniqueObjectsToUse = _allHISOs.Length;

			levelsProgress = new int[levelTemplates.Length];
			levelsStarsEarned = new int[levelTemplates.Length];
		}

		/// <summary>
		/// Removes every object whose MeshFilter or MeshCollider lacks a shared mesh, and replaces
		/// _allHISOs only when something was removed. RemoveAt(i--) keeps i on the element that
		/// slid into the freed slot.
		/// </summary>
		void chqHISOs()
		{
			List<HiddenImageSelectableObject> hisos = new List<HiddenImageSelectableObject>(_allHISOs);

			bool dirty = false;

			HiddenImageSelectableObject hiso;
			MeshFilter meshFilter;
			MeshCollider collider;

			for(int i = 0; i < hisos.Count; i++)
			{
				hiso = hisos[i];

				meshFilter = hiso.GetComponent<MeshFilter>();

				if(!meshFilter.sharedMesh)
				{
					hisos.RemoveAt(i--);
					dirty = true;
					continue;
				}

				collider = hiso.GetComponent<MeshCollider>();

				if(!collider.sharedMesh)
				{
					hisos.RemoveAt(i--);
					dirty = true;
					continue;
				}
			}

			if(!dirty) return;

			_allHISOs = new HiddenImageSelectableObject[hisos.Count];

			for(int i = 0, count = hisos.Count; i < count; i++)
			{
				_allHISOs[i] = hisos[i];
			}
		}

		/// <summary>
		/// Creates the level root, sets the counts, draws uniqueObjectsToUse distinct objects into
		/// _limitedHISOs, places them, then adds the template background. The returned root parents
		/// every placed object and the background.
		/// </summary>
		public GameObject SetupLevel()
		{
		// Set up our current level container
			_currentLevel = new GameObject("level");

		// Determine number of items to seek & number of each item to spawn on lvl
			switch(_game.gameMode)
			{
				case 0:
				_numObjectsToSeek = MiniGameBase<HiddenImageGameManager, HiddenImageData>.data.Round1ItemsToFind[currentLevelIndex];
					_lgItems = levelTemplates[currentLevelIndex].lgItemsRound0;
					_mdItems = levelTemplates[currentLevelIndex].mdItemsRound0;
					_smItems = levelTemplates[currentLevelIndex].smItemsRound0;
					break;

				case 1:
				_numObjectsToSeek = MiniGameBase<HiddenImageGameManager, HiddenImageData>.data.Round2ItemsToFind[currentLevelIndex];	
					_lgItems = levelTemplates[currentLevelIndex].lgItemsRound1;
					_mdItems = levelTemplates[currentLevelIndex].mdItemsRound1;
					_smItems = levelTemplates[currentLevelIndex].smItemsRound1;
					break;

				case 2:
				_numObjectsToSeek = MiniGameBase<HiddenImageGameManager, HiddenImageData>.data.Round3ItemsToFind[currentLevelIndex];
					_lgItems = levelTemplates[currentLevelIndex].lgItemsRound2;
					_mdItems = levelTemplates[currentLevelIndex].mdItemsRound2;
					_smItems = levelTemplates[currentLevelIndex].smItemsRound2;
					break;

				case 3:
					// Mode 3 derives counts from percentages. With uniqueObjectsToUse 50 the seek
					// count starts at 25; template percentages of 40, 40 and 20 give 10, 10 and 5,
					// and the seek count becomes their sum, 25. Truncation can lower it: 33
					// percent each of 25 gives 8 each, so 24.
					_numObjectsToSeek = uniqueObjectsToUse / 2;
					_lgItems = (int)(_numObjectsToSeek * (levelTemplates[currentLevelIndex].lgItemsPercentRound3 / 100f));
					_mdItems = (int)(_numObjectsToSeek * (levelTemplates[currentLevelIndex].mdItemsPercentRound3 / 100f));
					_smItems = (int)(_numObjectsToSeek * (levelTemplates[currentLevelIndex].smItemsPercentRound3 / 100f));
					_numObjectsToSeek = _lgItems + _mdItems + _smItems;
					break;
			}

			List<HiddenImageSelectableObject> availableObjectsTemp = new List<HiddenImageSelectableObject>(_allHISOs);
			_limitedHISOs = new List<HiddenImageSelectableObject>();

			int selectableObjIndex;

			// Draw without replacement: each pick is removed from the temporary list, so no object
			// appears twice in _limitedHISOs.
			for(int i = 0; i < uniqueObjectsToUse; i++)
			{
				selectableObjIndex = UnityEngine.Random.Range(0, availableObjectsTemp.Count);
				_limitedHISOs.Add(availableObjectsTemp[selectableObjIndex]);
				availableObjectsTemp.RemoveAt(selectableObjIndex);
			}

		// Place objects
			PlaceObjects();

		// Set up level image
			_levelImage = Instantiate(levelTemplates[currentLevelIndex].backGround);
			_levelImage.transform.position = new Vector3(_levelImage.transform.position.x, _levelImage.transform.position.y, -1.5f);
			_levelImage.transform.parent = _currentLevel.transform;
			_levelImage.TurnOn(0.2f);
			
		// Set up foreground
			foreground.transform.position = new Vector3(0, 0, -5);
			foreground.TurnOn(1f);

		// Return the level
			return _currentLevel;
		}

		/// <summary>
		/// Chooses which objects to seek, then walks every spawn location of the current template.
		/// Locations below _numObjectsToSeek get a sought object added to _hiddenHISOs; the rest
		/// get decoys. Outside mode 2, each location at the start yields exactly one object,
		/// because the loop count is fixed while placeObject removes one location per call.
		/// </summary>
		public void PlaceObjects()
		{
			List<HiddenImageSelectableObject> HISOsToHide = new List<HiddenImageSelectableObject>();
			_hiddenHISOs = new List<HiddenImageSelectableObject>();

		// Set up randomized list of objects to hide
			switch(_game.gameMode)
			{
			// Round 1: each item needs a unique spawn location, so randomly select (number of items to seek) unique objects to be seeking
				case 0:
				case 3:
				default:
					// Draws _numObjectsToSeek distinct objects and removes them from
					// _limitedHISOs.
					for(int i = 0; i < _numObjectsToSeek; i++)
					{
						int randomHISOtoHide = UnityEngine.Random.Range(0, _limitedHISOs.Count);
						HISOsToHide.Add(_limitedHISOs[randomHISOtoHide]);
						_limitedHISOs.RemoveAt(randomHISOtoHide);
					}
					break;

			// Round 2: Any number of the same item in different sizes may spawn, so select one unique object to be seeking for each size
				case 1:
					// One object is picked and repeated for every sought slot, so all sought items
					// are copies of one prefab that differ only in the size placeObject gives
					// them.
					int randomHISOtoHide1 = UnityEngine.Random.Range(0, _limitedHISOs.Count);
					for(int i = 0; i < _numObjectsToSeek; i++)
					{
						HISOsToHide.Add(_limitedHISOs[randomHISOtoHide1]);
					}
					_limitedHISOs.RemoveAt(randomHISOtoHide1);
					break;

			// Round 3: mix of both (sizes of same object can have same spawn location)
				case 2:
					for(int i = 0; i < _numObjectsToSeek; i++)
					{
						int randomHISOtoHide = UnityEngine.Random.Range(0, _limitedHISOs.Count);
						HISOsToHide.Add(_limitedHISOs[randomHISOtoHide]);
						_limitedHISOs.RemoveAt(randomHISOtoHide);
					}
					break;
			}

		// Create copy of limitedHISOs to move through below
			List<HiddenImageSelectableObject> otherObjects = new List<HiddenImageSelectableObject>(_limitedHISOs);

			_spawnLocationsA = new List<HiddenImageObjectSpawnLocation>(levelTemplates[currentLevelIndex].GetComponentsInChildren<HiddenImageObjectSpawnLocation>(true));

			// Random starting direction (0 or 1) and starting size (0 to 2); the int Range upper
			// bound is exclusive.
			int random = UnityEngine.Random.Range(0, 2);
			_dir = random;
			random = UnityEngine.Random.Range(0, 3);
			_nextSpawnSize = random;

			for(int i = 0, count = _spawnLocationsA.Count; i < count; i++)
			{
				if(i < _numObjectsToSeek)
				{
					switch(_game.gameMode)
					{
					// Round 3: sizes of same object can have same spawn location
						case 2:
							// Places _numObjectsToSeek copies of each of the first three chosen
							// objects, advancing i itself, then triples the seek count to match
							// the number placed.
							for(int j = 0; j < 3; j++)		// three sizes
							{
								for(int k = 0; k < _numObjectsToSeek; k++)
								{
									HiddenImageSelectableObject thisObject = Instantiate(HISOsToHide[j]);
									placeObject(thisObject, i);
									_hiddenHISOs.Add(thisObject);
									i++;
								}
							}
							_numObjectsToSeek = _numObjectsToSeek * 3;
							break;

						default:
							HiddenImageSelectableObject selectableObject = Instantiate(HISOsToHide[i]);
							placeObject(selectableObject, i);
							_hiddenHISOs.Add(selectableObject);
							break;
					}
				}
				else
				{
					// Sought objects were removed from _limitedHISOs above, so decoys never share
					// a prefab with them.
					int indexOtherObjects = UnityEngine.Random.Range(0, otherObjects.Count);
					HiddenImageSelectableObject selectableObject = Instantiate(otherObjects[indexOtherObjects]);
					otherObjects.RemoveAt(indexOtherObjects);
					// When the decoys run out, the pool refills from the remaining unique objects,
					// so a decoy repeats only after each one has been used once.
					if(otherObjects.Count == 0)
					{
						otherObjects = new List<HiddenImageSelectableObject>(_limitedHISOs);
					}
					placeObject(selectableObject, i);
				}
			}
		}

		/// <summary>
		/// Cycles _nextSpawnSize through 0..2: 2, 1, 0, 2 when _dir is 0, otherwise 0, 1, 2, 0.
		/// </summary>
		void nextSize()
		{
			if(_dir == 0)
			{
				if(--_nextSpawnSize < 0) _nextSpawnSize = 2;
			}
			else
			{
				if(++_nextSpawnSize > 2) _nextSpawnSize = 0;
			}
		}

		/// <summary>
		/// Puts one instance at a spawn location and removes that location from the pool. A sought
		/// object (inIndex below _numObjectsToSeek) searches for a location of the size in
		/// _nextSpawnSize and uses up that size's budget. A decoy takes a random location. The size
		/// of the location finally chosen sets the scale, even if the search gave up.
		/// </summary>
		void placeObject(HiddenImageSelectableObject inObject, int inIndex)
		{
			int randomIndex;

		// Determine size of object to spawn, uses ref _lgItems etc to limit number of each object spawned
			randomIndex = UnityEngine.Random.Range(0, _spawnLocationsA.Count);
			HiddenImageObjectSpawnLocation spawnLocation = _spawnLocationsA[randomIndex];

			// Shared limit for both the size attempts and the random redraws. Setting it to 0
			// after a match ends the outer loop. Example: size 0 with _smItems 0 and _dir 1 fails,
			// leaving _smItems at -1. nextSize moves to 1, and with _mdItems 2 the medium search
			// runs, _mdItems drops to 1, and the next call starts at size 2.
			int counter = 20;

			if(inIndex < _numObjectsToSeek)
			{
				// Mode 3 only: the first sought object aims for a large spot while the large
				// budget lasts. Setting 2 and calling nextSize then continues the rotation from
				// large.
				if(inIndex == 0 && _game.gameMode == 3 && _lgItems-- > 0)	// only use in mode 3
				{
					while(spawnLocation.objectSize != HiddenImageObjectSpawnLocation.ObjectSize.Large && --counter > 0)
					{
						randomIndex = UnityEngine.Random.Range(0, _spawnLocationsA.Count);
						spawnLocation = _spawnLocationsA[randomIndex];
					}
					_nextSpawnSize = 2;
					nextSize();
				}
				else
				{
					while(--counter > 0)
					{
						switch(_nextSpawnSize)
						{
							case 0:
								if(_smItems-- > 0)
								{
									while(spawnLocation.objectSize != HiddenImageObjectSpawnLocation.ObjectSize.Small && --counter > 0)
									{
										randomIndex = UnityEngine.Random.Range(0, _spawnLocationsA.Count);
										spawnLocation = _spawnLocationsA[randomIndex];
									}
									counter = 0;
								}
								break;

							case 1:
								if(_mdItems-- > 0)
								{
									while(spawnLocation.objectSize != HiddenImageObjectSpawnLocation.ObjectSize.Medium && --counter > 0)
									{
										randomIndex = UnityEngine.Random.Range(0, _spawnLocationsA.Count);
										spawnLocation = _spawnLocationsA[randomIndex];
									}
									counter = 0;
								}
								break;

							case 2:
								if(_lgItems-- > 0)
								{
									while(spawnLocation.objectSize != HiddenImageObjectSpawnLocation.ObjectSize.Large && --counter > 0)
									{
										randomIndex = UnityEngine.Random.Range(0, _spawnLocationsA.Count);
										spawnLocation = _spawnLocationsA[randomIndex];
									}
									counter = 0;
								}
								break;
						}
						nextSize();
					}
				}
			}

			// No two objects share a location; if every search failed, this removes the last
			// random location drawn.
			_spawnLocationsA.RemoveAt(randomIndex);

		// Scale depending on enum
			float scale = 1;

			switch(spawnLocation.objectSize)
			{			
				case HiddenImageObjectSpawnLocation.ObjectSize.Large:
					scale = inObject.largeScale;
					break;

				case HiddenImageObjectSpawnLocation.ObjectSize.Medium:
					// Midpoint of the two scales: with the defaults 2 and 1, (2 - 1) / 2 + 1 =
					// 1.5.
					scale = (inObject.largeScale - inObject.smallScale) / 2 + inObject.smallScale;
					break;

				case HiddenImageObjectSpawnLocation.ObjectSize.Small:
					scale = inObject.smallScale;
					break;
			}

		// Center pivot, parent to new game object to rotate around this center
			GameObject parentObject = new GameObject(inObject.name);

			inObject.transform.localScale = new Vector3(scale, scale, scale);
			inObject.transform.position -= inObject.GetComponent<Renderer>().bounds.center;
			inObject.transform.parent = parentObject.transform;
			parentObject.transform.RotateAround(parentObject.transform.position, Vector3.forward, UnityEngine.Random.Range(0f, 360f));

			parentObject.transform.parent = _currentLevel.transform;
			parentObject.transform.position = spawnLocation.transform.position;
		}

		/// <summary>
		/// Writes the current level's progress and stars to user data.
		/// </summary>
		public void SetUserVarLevelValues()
		{
			MiniGameUserData.HiddenImage.SetLevelValues(currentLevelIndex, levelsProgress[currentLevelIndex], levelsStarsEarned[currentLevelIndex]);
		}
		
		/// <summary>
		/// The coroutine runs on this component, so the fade stops if this object is disabled or
		/// destroyed.
		/// </summary>
		public void FadeOutForeground(float inFadeOutTime)
		{
			StartCoroutine(foreground.startFadeOut(inFadeOutTime));
		}
	}
}
