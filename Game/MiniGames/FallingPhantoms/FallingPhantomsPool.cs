/*
 * Keeps a reusable set of phantom objects together with a matching ring of explosion particle
 * effects. Start fills the pool, using objects from PreMadePool first and instantiating the prefab
 * for the rest. Spawn takes an inactive phantom off the end of the available list. Despawn moves a
 * phantom below view, deactivates it and puts it back. SortPhantoms assigns render queues to
 * active phantoms by speed, and the static instance is set while the pool is enabled.
 */
using UnityEngine;
using System.Collections.Generic;


namespace MiniGames.FallingPhantoms
{
    public class FallingPhantomsPool : MonoBehaviour
    {
        public int poolSize = 10;
        public GameObject[] PreMadePool;
        /// <summary>
        /// Index of the next unused entry in PreMadePool. Once it reaches the array length, new
        /// phantoms come from the prefab.
        /// </summary>
        private int nextAvailablePreMade;
        public GameObject phantomPrefab;
        public GameObject phantomExplodeFXPrefab;

        //If the pool is empty and a new Phantom is requested, create
        //one of demand. Alternative is that a new one isn't created, and
        //bad thins happen ^_^
        public bool createIfPoolEmpty;
        

        /// <summary>
        /// Inactive phantoms ready to spawn, used as a stack: Spawn takes from the end and Despawn
        /// appends.
        /// </summary>
        List<GameObject> _availablePhantoms;

        /// <summary>
        /// Every phantom ever created, active or not. This list only grows.
        /// </summary>
        List<FallingPhantom> _allPhantoms;
        public List<FallingPhantom> PhantomList
        {
            get { return _allPhantoms; }
        }
        
        List<ParticleSystem> _explodeEffects;
        /// <summary>
        /// Next explosion to reuse in SpawnPhantomExplosion; it wraps around.
        /// </summary>
        int _explodeFXIndex = 0;
        
        GameObject _phantomContainer;
        GameObject _explodeFXContainer;
        
        void Start ()
        {
            _phantomContainer = new GameObject("Phantoms");
            _phantomContainer.transform.parent = transform;
            
            _explodeFXContainer = new GameObject("Explode Effects");
            _explodeFXContainer.transform.parent = transform;
            
            _availablePhantoms = new List<GameObject>();
            _allPhantoms = new List<FallingPhantom>();
            
            _explodeEffects = new List<ParticleSystem>();

            // Spawn, Despawn and the other methods use the lists created here, so they need Start
            // to have run first.
            for (int i = 0; i < poolSize; ++i)
            {
                CreatePhantomForPool();
            }
        }
        
        /// <summary>
        /// Set on enable and cleared on disable, so it refers to the pool that was last enabled and
        /// is still enabled.
        /// </summary>
        public static FallingPhantomsPool instance = null;
        
        void OnEnable ()
        {
            instance = this;
        }
        
        void OnDisable ()
        {
            instance = null;
        }
        
    
        void CreatePhantomForPool ()
        {
            GameObject phantom = null;
            
            if (nextAvailablePreMade < PreMadePool.Length)
            {
                phantom = PreMadePool[nextAvailablePreMade];
                
                nextAvailablePreMade ++;
            }
            
            else
            {
                phantom = SharedUtils.Instance(phantomPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            }
            
            // New phantoms start inactive under the Phantoms container and are counted as
            // available.
            phantom.transform.parent = _phantomContainer.transform;
            phantom.SetActive(false);
            _availablePhantoms.Add(phantom);
            
            FallingPhantom phantomScript = phantom.GetComponent<FallingPhantom>();
            _allPhantoms.Add(phantomScript);
            
            
            // Each pooled phantom also gets one explosion object, but it joins the effect ring
            // only if it has a ParticleSystem. It is stopped so it does not play on creation.
            GameObject explode = SharedUtils.Instance(phantomExplodeFXPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            explode.transform.parent = _explodeFXContainer.transform;
            if (explode.GetComponent<ParticleSystem>() != null)
            {
                explode.GetComponent<ParticleSystem>().Stop();
                _explodeEffects.Add(explode.GetComponent<ParticleSystem>());
            }
        }      

        public GameObject Spawn (Vector3 inSpawnPos)
        {
            // Grows by one phantom on demand. poolSize is bumped too, because it also sets the
            // wrap size of the explosion ring.
            if (createIfPoolEmpty && _availablePhantoms.Count <= 0)
            {
                CreatePhantomForPool();
                
                poolSize++;
            }
            
            // With growth disabled and nothing available, the caller gets null.
            if (_availablePhantoms.Count <= 0)
            {
                return null;
            }
            
            // Taking the last element lets RemoveAt finish without shifting the rest of the list.
            int index = _availablePhantoms.Count - 1;
            
            GameObject phantom = _availablePhantoms[index];
            
            phantom.transform.position = inSpawnPos;
            
            phantom.SetActive(true);
            
            _availablePhantoms.RemoveAt(index);
            
            return phantom;
        }
        
        public GameObject SpawnPhantomExplosion (Vector3 inPos)
        {
            ParticleSystem explode = _explodeEffects[_explodeFXIndex];
            if (explode)
            {
                explode.Stop();
                explode.gameObject.transform.position = inPos;
                explode.Play();
            }
            
            // Round-robin over poolSize effects: with 10, index 9 wraps to 0. A burst of more than
            // poolSize explosions restarts one that may still be playing, because of the Stop and
            // Play above.
            _explodeFXIndex = (_explodeFXIndex + 1) % poolSize;
            
            return explode.gameObject;
        }
        
        public void Despawn (GameObject inPhantom)
        {
            if (inPhantom != null)
            {
	            Vector3 pos = inPhantom.transform.position;

	            // Parks the phantom at y = -5 before it is deactivated.
	            pos.y = -5f;

	            inPhantom.transform.position = pos; // <-- Set position before disabling the GameObject so we make sure it's out of the camera's view.
	            inPhantom.SetActive(false);
	            _availablePhantoms.Add(inPhantom);
            }
            
            // Keeps poolSize at least as large as the number of available phantoms.
            if (_availablePhantoms.Count > poolSize)
            {
                poolSize = _availablePhantoms.Count;
            }
        }
        
        /// <summary>
        /// Despawns every active phantom and stops and clears every explosion, including child
        /// particle systems.
        /// </summary>
        public void ResetPhantoms ()
        {
            for (int i = 0; i < _allPhantoms.Count; ++i)
            {
                if (_allPhantoms[i].gameObject.activeSelf)
                {
                    Despawn(_allPhantoms[i].gameObject);
                }
            }
            
            //clear all the explode fx too
            for (int i = 0; i < _explodeEffects.Count; ++i)
            {
                _explodeEffects[i].Stop(true);
                _explodeEffects[i].Clear(true);
            }
        }
        
        List<FallingPhantom> _cachedPhantomSort;
        
        /// <summary>
        /// Builds a list of active phantoms sorted by squared speed, slowest first, using insertion
        /// sort. Squared magnitude gives the same order as speed without a square root. Because the
        /// comparison is strict, a phantom whose speed equals an existing entry goes after it, so
        /// ties keep their list order.
        /// </summary>
        public void SortPhantoms()
        {
            if (_cachedPhantomSort == null)
            {
                _cachedPhantomSort = new List<FallingPhantom>();
            }
            else
            {
                _cachedPhantomSort.Clear();
            }
            
            //Find the ACTIVE phantoms and store them in an array.
            for (int i = 0; i < _allPhantoms.Count; ++i)
            {
                //Skip disabled phantoms as we don't want those in any order.
                if (_allPhantoms[i].gameObject.activeSelf == false)
                {
                    continue;
                }
                
                float phantomSpeed = _allPhantoms[i].fpRigidbody.velocity.sqrMagnitude;
                
                bool added = false;
                
                //Loop through the array
                for (int j = 0; j < _cachedPhantomSort.Count; ++j)
                {
                    float phantomSpeed_Cached = _cachedPhantomSort[j].fpRigidbody.velocity.sqrMagnitude;
                    
                    //i is slower than [j], so stick it in the array before [j]
                    if (phantomSpeed < phantomSpeed_Cached)
                    {
                        _cachedPhantomSort.Insert(j, _allPhantoms[i]);
                        added = true;
                        break;
                    }
                }
                
                if (added == false)
                {
                    _cachedPhantomSort.Add(_allPhantoms[i]);
                }
            }
            
            //Loop the array assign the renderqueues
            for (int i = 0; i < _cachedPhantomSort.Count; ++i)
            {
                // Queues start at 3500 and step by MATS_IN_SET, for example 3500, 3503 and 3506
                // for the three slowest. Faster phantoms get higher values.
                int renderQueue = 3500 + (i * MATS_IN_SET);
                
                _cachedPhantomSort[i].SetRenderQueue(renderQueue);
            }
        }
        
        const int MATS_IN_SET = 3;
    }
}
