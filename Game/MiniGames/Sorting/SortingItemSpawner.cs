/*
 * Spawns sorting items from the game manager's pool at this object's position on a fixed interval,
 * with a set chance of drawing from the bad item list. Each spawn plays an animation and a sound,
 * and starts a shared light material animating. Start and OnDisable set the light's framerate to
 * 0.
 */
#region Using Statements
using UnityEngine;
#endregion

namespace MiniGames.Sorting
{
	public class SortingItemSpawner : MonoBehaviour 
	{
		#region Inspector
		public Animation anim;
		public Material blinkyLight;

		public GameObject[] items;
		/// <summary>
		/// Chance per spawn, from 0 to 1, of drawing from badItems; 0.25 picks them about one spawn
		/// in four.
		/// </summary>
		public float badItemChance = .25f;
		public GameObject[] badItems;
		
		public float spawnInterval;
		public Transform spawnItemParent;
		#endregion

		#region Members
		private float _timer;
		private SortingGameManager _game;
		#endregion

		private void OnEnable()
		{
			_timer = 0;
		}
		
		// Use this for initialization
		private void Start () 
		{
			_game = SortingGameManager.instance;
			
			//Turn off the blinky light
			blinkyLight.SetInt("_UVAnimateFramerate", 0);
		}
		
		// Update is called once per frame
		private void Update () 
		{		
			_timer += Time.deltaTime;
			if(_timer >= spawnInterval)
			{
				Spawn();
				// Subtracting keeps leftover time: interval 2 and timer 2.1 leaves 0.1 toward the
				// next spawn.
				_timer -= spawnInterval;
			}
		}

        private void OnDisable()
        {
			//Turn off the blinky light
			blinkyLight.SetInt("_UVAnimateFramerate", 0);
		}
	
		public void Spawn()
		{
			GameObject[] spawnPool = items;
			
			//Fish Up Logic
			if(Random.value <= badItemChance)
				spawnPool = badItems;
			
			// The int overload of Random.Range excludes the upper bound, so the index stays inside
			// the chosen array.
			int i = Random.Range(0, spawnPool.Length);
			
			GameObject temp = _game.poolManager.Spawn(spawnPool[i], transform.position, spawnPool[i].transform.rotation);	
			if(temp)
            {
				temp.transform.parent = spawnItemParent;
            }

			anim.Play();
            
			// A nonzero framerate starts the light blinking.
			blinkyLight.SetInt("_UVAnimateFramerate", 4);

			SortingAudio.PlayItemSpawned();
		}
	}
}
