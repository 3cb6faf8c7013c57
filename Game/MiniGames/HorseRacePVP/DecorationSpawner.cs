/*
 * Puts at most one randomly chosen decoration prefab under this object, either on Awake or when
 * SpawnDecoration is called again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.HorseRacePVP
{
    public class DecorationSpawner : MonoBehaviour 
    {
        private GameObject _spawnedDecoration;

        [SerializeField]
        private List<GameObject> _decorationPrefabs = new List<GameObject>();
        [SerializeField, Range(0,1)]
        private float _spawnChance = 1.0f;
        [SerializeField]
        private bool _spawnOnAwake = true;

        void Awake()
        {
            // With _spawnOnAwake off, nothing appears until SpawnDecoration is called.
            if(_spawnOnAwake)
            {
                SpawnDecoration();
            }
        }

        public void SpawnDecoration()
        {
            // The old decoration is always destroyed first. A new one then appears when
            // Random.value is above 1 - _spawnChance: a chance of 0.3 needs a value above 0.7, and
            // a chance of 0 spawns nothing.
            if(_spawnedDecoration != null)
            {
                // Get rid of the old decoration before spawning a new one
                Destroy(_spawnedDecoration.gameObject);
            }

            // with a probability of _spawnChance, instantiate a decoration from our list.
            if(Random.value > 1 - _spawnChance)
            {
                // With an empty list, the old decoration is still gone and nothing replaces it.
                if(_decorationPrefabs.Count > 0)
                {
                    // The integer Random.Range excludes its upper bound, so any index in the list
                    // can be chosen.
                    _spawnedDecoration = Instantiate(_decorationPrefabs[Random.Range(0, _decorationPrefabs.Count)]);
                    // Passing false keeps the prefab's local position, rotation and scale relative
                    // to this object.
                    _spawnedDecoration.transform.SetParent(this.transform, false);
                }
            }
        }
    }
}
