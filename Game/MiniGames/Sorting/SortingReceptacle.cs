/*
 * Scores sorting items that enter this trigger against the receptacle's accepted type. It reports
 * matches and mismatches to the game manager, returns consumed items to the manager's pool, and
 * emits cached particle effects. Generic receptacles consume any item, while typed ones consume
 * only matching items on entry. Wrong items are handled when they are released over the
 * receptacle. Start caches the manager and particle systems that both handlers use.
 */
#region Using Statements
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
#endregion

namespace MiniGames.Sorting
{
	public class SortingReceptacle : MonoBehaviour 
	{
		#region Inspector
		public SortingItemType receivingType;
		
		public Animation anim;
		[FormerlySerializedAs("fx")]
		public GameObject fxGood;
        public GameObject fxBad;
		#endregion

		#region Members
		private SortingGameManager _game;
		
		/// <summary>
		/// Particle systems under fxGood and fxBad, gathered once in Start; each stays null when
		/// its effect object is unassigned.
		/// </summary>
		private ParticleSystem[] _cachedGoodFx;
		private ParticleSystem[] _cachedBadFx;
		#endregion
		
		// Use this for initialization
		private void Start () 
		{
			_game = SortingGameManager.instance;
			
			//Cache off FX for reuse
			if(fxGood)
			{
				_cachedGoodFx = fxGood.GetComponentsInChildren<ParticleSystem>();
			}
			
			if(fxBad)
			{
				_cachedBadFx = fxBad.GetComponentsInChildren<ParticleSystem>();
			}
		}

		//Drag and drop receiver
		private void OnTriggerEnter(Collider sortingItem)
		{
			// The item is found through the collider's attached rigidbody, so that rigidbody's
			// object must carry the SortingItem.
			SortingItem item = sortingItem.attachedRigidbody.gameObject.GetComponent<SortingItem>();
			
			// Items whose object is inactive are ignored.
			if(item && item.gameObject.activeSelf)
			{
				bool justDespawnItem = false;
				bool playFeedback = false;
				ParticleSystem[] fx = null;

				//Is the sorting type generic? I.E. Garbage with all garbage cans?
				if(receivingType >= SortingItemType.Generic_1)
				{
					justDespawnItem = true;
                    playFeedback = true;

					fx = _cachedGoodFx;
                    
					//Dispose on generic is super effective.
                    SortingAudio.PlayItemIncinerated();

                    //Generic is cooler than logo
                    if (item.sortingType < SortingItemType.Generic_1)
                    {
						_game.OnSortingMismatch(item.transform.position);
                    }
				}
				else
				{
                    // On a typed receptacle a non-matching item does nothing here;
                    // OnItemReleasedInReceptacle handles that case.
                    if (item.sortingType == receivingType)
                    {
                        justDespawnItem = true;
                        playFeedback = true;

						fx = _cachedGoodFx;

						if(_game)
						{
							_game.OnSortingMatch(item.transform.position);
						}	
					}
				}

				//Success play FX
				if(playFeedback && anim != null)
				{
					anim.Play();
				}

				//Had Fx
				if(fx != null)
				{
					EmitFx(fx);
				}

				// Despawning runs last, after the manager callbacks have read the item's position.
				if(justDespawnItem)
				{
					_game.poolManager.Despawn(item.gameObject);
				}
			}
		}
        
		/// <summary>
		/// Acts only on wrong types: it plays the animation, and if a manager exists it reports a
		/// mismatch, despawns the item and emits the bad effects.
		/// </summary>
		public void OnItemReleasedInReceptacle(SortingItem inItem)
		{
            if (inItem.sortingType != receivingType)
            {
                if ((bool)anim)
                {
                    anim.Play();
                }

                if ((bool)_game)
                {
                    _game.OnSortingMismatch(inItem.transform.position);
                    _game.poolManager.Despawn(inItem.gameObject);
					EmitFx(_cachedBadFx);
                }
            }
        }
		
		private void EmitFx(ParticleSystem[] inFx)
		{
			// Null when the effect object was not assigned.
			if(inFx == null) return;
			
			for(int i = 0; i < inFx.Length; i++)
			{
				ParticleSystem fx = inFx[i];
				if(fx)
				{
					// The emit count depends on the particle object's name; any other name emits
					// nothing.
					if(fx.gameObject.name.CompareTo("Poof") == 0)
					{
						fx.Emit(35);
					}
					else if(fx.gameObject.name.CompareTo("Highlight") == 0)
					{
						fx.Emit(Random.Range(8, 20));
					}
					else if(fx.gameObject.name.CompareTo("explosion") == 0)
					{
						fx.Emit(5);
					}	
					else if(fx.gameObject.name.CompareTo("Smoke Large") == 0)
					{
						fx.Emit(20);
					}
					else if(fx.gameObject.name.CompareTo("Chunks") == 0)
					{
						// Chunks emit 8 particles after 0.03 seconds.
						StartCoroutine(EmitDelayed(fx, .03f, 8));
					}
                    else if (fx.gameObject.name.CompareTo("FireBugs") == 0)
                    {
						// Three separate coroutines each emit one particle, at 0.3, 0.4 and 0.8
						// seconds.
						StartCoroutine(EmitDelayed(fx, .3f, 1));
						StartCoroutine(EmitDelayed(fx, .4f, 1));
						StartCoroutine(EmitDelayed(fx, .8f, 1));
					}
				}
			}
		}
        
		private IEnumerator EmitDelayed(ParticleSystem ps, float delay, int emitCount)
		{
			// The system may be destroyed during the wait, so it is checked again afterwards.
			yield return new WaitForSeconds(delay);

			if(ps)
			{
				ps.Emit(emitCount);
			}
		}
	}
}
