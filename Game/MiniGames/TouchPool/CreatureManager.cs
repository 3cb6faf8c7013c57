/*
 * Spawns touch-pool creatures from per-type prefab arrays at a fixed set of spawn points, keeping
 * a list of vacant point indices so each live creature holds its own point. StartCreatures fills
 * the pool at start. Each capture spawns a replacement of the same type off screen before freeing
 * the captured creature's point. Ray spawns can become the golden ray once TouchPoolGame reports
 * all creatures captured, limited to one at a time with a cooldown set when it is caught.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.TouchPool
{
    public class CreatureManager : MonoBehaviour
    {
        public Creature[] crabs;
        public Creature[] horseShoeCrabs;
        public Creature[] seaRays;
        public Creature[] slugs;
        public Creature[] seaStars;
        public Creature[] seaUrchins;

        public Creature goldenRay;
        public GameObject reward;

        public int minAnimals;
        public int maxAnimals;

        public GameObject[] spawnLocation;

        /// <summary>
        /// Indices into spawnLocation not held by a live creature; GetSpawnIndex removes them and
        /// OnCreatureCaptured adds them back.
        /// </summary>
        private List<int> _vacant;

        private bool _goldenRayActive = false;
        /// <summary>
        /// Seconds left before another golden ray may spawn; counts down in Update.
        /// </summary>
        private float _goldenRayTimeout = 0f;

        private void Start()
        {
            _vacant = new List<int>(spawnLocation.Length);
            for (int i = 0; i < spawnLocation.Length; i++)
            {
                _vacant.Add(i);
            }
        }

        private void Update()
        {
            if (_goldenRayTimeout > 0)
            {
                _goldenRayTimeout -= Time.deltaTime;
            }
        }

        public void StartCreatures()
        {
            for (int i = 0; i < maxAnimals; i++)
            {
                // Each round spawns every type if i < minAnimals, otherwise on a coin flip. For
                // example, minAnimals 2 and maxAnimals 5 give 2 to 5 of each type, 12 to 30 in
                // all, and each one needs a vacant point.
                if (i < minAnimals || Random.value > 0.5f)
                {
                    SpawnCreature(CreatureType.HermitCrab, false);
                }
                if (i < minAnimals || Random.value > 0.5f)
                {
                    SpawnCreature(CreatureType.HorseshoeCrab, false);
                }
                if (i < minAnimals || Random.value > 0.5f)
                {
                    SpawnCreature(CreatureType.Ray, false);
                }
                if (i < minAnimals || Random.value > 0.5f)
                {
                    SpawnCreature(CreatureType.SeaSlug, false);
                }
                if (i < minAnimals || Random.value > 0.5f)
                {
                    SpawnCreature(CreatureType.SeaStar, false);
                }
                if (i < minAnimals || Random.value > 0.5f)
                {
                    SpawnCreature(CreatureType.SeaUrchin, false);
                }
            }
        }

        public void OnCreatureCaptured(Creature inCreature)
        {
            // The replacement is spawned before the old index is freed, so it cannot take the
            // captured creature's point.
            SpawnCreature(inCreature.creatureType);
            
            int index = inCreature.SpawnLocationIndex;
            _vacant.Add(index);
            Destroy(inCreature.gameObject);
        }

        public Creature SpawnCreature(CreatureType inCreatureType, bool spawnOffScreen = true)
        {
            Creature newCreature = null;
            Creature creaturePrefabToUse = GetRandomCreaturePrefab(inCreatureType);
            
            // A golden ray comes only on a ray spawn while all creatures are captured, none is
            // active and the cooldown is over. A chance of 0.1 swaps in one eligible ray in ten.
            if (inCreatureType == CreatureType.Ray && TouchPoolGame.instance.AllCreaturesCaptured && !_goldenRayActive && _goldenRayTimeout <= 0 && Random.value < TouchPoolGame.data.goldenRaySpawnChance)
            {
                creaturePrefabToUse = goldenRay;
                _goldenRayActive = true;
            }

            // With no prefab the method returns null and claims no spawn point.
            if (creaturePrefabToUse)
            {
                int index = GetSpawnIndex(spawnOffScreen);
                newCreature = Instantiate(creaturePrefabToUse);
                newCreature.transform.parent = transform;
                newCreature.SpawnLocationIndex = index;
                newCreature.transform.position = spawnLocation[index].transform.position;
                newCreature.transform.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
            }
            return newCreature;
        }

        private Creature GetRandomCreaturePrefab(CreatureType inCreatureType)
        {
            Creature[] prefabs = null;

            switch (inCreatureType)
            {
                case CreatureType.HermitCrab:
                    prefabs = crabs;
                    break;
                case CreatureType.HorseshoeCrab:
                    prefabs = horseShoeCrabs;
                    break;
                case CreatureType.Ray:
                    prefabs = seaRays;
                    break;
                case CreatureType.SeaSlug:
                    prefabs = slugs;
                    break;
                case CreatureType.SeaStar:
                    prefabs = seaStars;
                    break;
                case CreatureType.SeaUrchin:
                    prefabs = seaUrchins;
                    break;
            }

            Creature newCreature = null;

            if (prefabs != null)
            {
                // Integer Random.Range excludes the length, so any element of the chosen array can
                // be picked; a type with no case returns null.
                newCreature = prefabs[Random.Range(0, prefabs.Length)];
            }

            return newCreature;
        }

        public int GetSpawnIndex(bool spawnOffScreen)
        {
            bool isOffScreen = false;
            int randomIndex = -1;
            if (spawnOffScreen)
            {
                // Spawn points are tried at random until one is outside the viewport or behind the
                // camera, capped at 10000 tries. If the cap is hit, the last point tried is used
                // anyway.
                for (int safetyCheck = 0; !isOffScreen && safetyCheck < 10000; safetyCheck++)
                {
                    randomIndex = Random.Range(0, _vacant.Count);

                    Vector3 viewPos = spawnLocation[_vacant[randomIndex]].transform.position;
                    Vector3 viewportPos = TouchPoolGame.instance.gameCamera.WorldToViewportPoint(viewPos);

                    if ((viewportPos.x < 0 || viewportPos.x > 1) ||
                        (viewportPos.y < 0 || viewportPos.y > 1) ||
                        viewportPos.z < 0)
                    {
                        isOffScreen = true;
                    }
                }
            }
            else
            {
                randomIndex = Random.Range(0, _vacant.Count);
            }

            // randomIndex points into _vacant, not spawnLocation, and removing it claims the
            // point. Precondition: _vacant is not empty.
            int index = _vacant[randomIndex];
            _vacant.RemoveAt(randomIndex);

            return index;
        }

        public Vector3 GetRandomSpawnLocation()
        {
            // Picks a vacant point without claiming it, so the point stays free for a later spawn.
            int index = _vacant[Random.Range(0, _vacant.Count)];
            return spawnLocation[index].transform.position;
        }
        
        public void OnGoldenRayCaptured(float inGoldenRayTimeout)
        {
            _goldenRayActive = false;
            // The cooldown, in seconds, counts down in Update before SpawnCreature may make
            // another golden ray.
            _goldenRayTimeout = inGoldenRayTimeout;
        }
    }
}
