/*
 * Streams ground tiles along x ahead of a target and returns passed tiles to the pool. In each
 * Update that has a target, UpdateGroundTiles places tiles one at a time until the spawn cursor is
 * createTileDistance ahead. Each tile is a checkpoint, test, tutorial or random tile, and the
 * random tile comes from the template whose distance band holds the cursor. It also spawns and
 * despawns background props. The same ascending distanceThreshold values also set target speed,
 * checkpoint rewards and checkpoint placement. Past the last threshold the run is endless, with a
 * checkpoint every endlessCheckpointDistance. Reset despawns everything and returns the cursor to
 * its starting position.
 */
using MiniGames.PhantomRunner;
using System.Collections.Generic;
using UnityEngine;

/*
    This class handles how the run tiles are made and ensures everything is properly cleaned up after use
*/
public class PhantomRunLevelGenerator : MonoBehaviour
{
    /// <summary>
    /// Spawn cursor, where the next tile starts; its value at Start is kept so Reset can return to
    /// it.
    /// </summary>
    public Vector3 nextGroundTilePos;

    /// <summary>
    /// Tiles keep being added until the cursor is at least this far ahead of the target's x.
    /// </summary>
    public float createTileDistance = 50.0f;
    /// <summary>
    /// A tile is released once its far end is more than this far behind the target; background
    /// props use twice this distance.
    /// </summary>
    public float destroyTileDistance = 20.0f;

    public GameObject checkPointTile;

    /// <summary>
    /// One difficulty band. GetTemplateIndexForDistance uses its tiles from the previous template's
    /// distanceThreshold up to its own, and a checkpoint tile is placed where a run crosses a
    /// threshold.
    /// </summary>
    [System.Serializable]
    public class Template
    {
        public float distanceThreshold;
        public int checkpointGemReward;
        public float targetSpeed;
        public GameObject[] tiles;
        /// <summary>
        /// Read only for the test template; regular templates place checkpoints at their thresholds
        /// regardless of this flag.
        /// </summary>
        public bool doCheckpoint = true;
    }

    [Header("Testing")]
    public bool doTestTemplate;
    public Template testTemplate;

    [Header("Tutorial")]
    public bool forceTutorialOn;
    public Template tutorialTempates;

    [Header("Tile Templates")]
    public Template[] templates;


    [Header("Endless Parameters")]
    public float endlessCheckpointDistance = 500.0f; // the distance when an endless checkpoint drops after ending at max difficulty
    public int endlessCheckpointReward = 50; // the reward from the checkpoint for the endless areas
    public float endlessCheckpointSpeedIncrease = 2.0f; // after this checkpoint, how much does the speed increase?

    [Header("Random Background")]
    public float backgroundSpawnChance;
    public float backgroundSpawnDistance;
    public GameObject[] backgroundObstacles;

    // Spawning
    List<TerrainTile> _activeGroundTiles;
    Vector3 _startGroundTilePos;
    /// <summary>
    /// Index of the next tutorial tile; tutorial tiles are used in order, each once per run.
    /// </summary>
    int _tutorialTileCount;
    /// <summary>
    /// Index into the test tiles, wrapping so the test sequence repeats.
    /// </summary>
    int _testTileCount;
    /// <summary>
    /// Start of the last placed tile; with the cursor it bounds the span checked for a crossed
    /// checkpoint.
    /// </summary>
    Vector3 _prevGroundTilePos;

    // Background Props
    List<GameObject> _activeBackgroundObstacles;
    /// <summary>
    /// Spawn front x from the previous update, compared with the current front to detect crossed
    /// prop spots.
    /// </summary>
    float _prevBackgroundSpawnX;
    float _tutorialEndX; // distance where the tutorial ended for the current run
        // Components
    PhantomRunGameManager _game;
    GameObjectPoolManager _poolManager;

    /// <summary>
    /// While null, Update does no tile streaming; set by SetTarget and cleared by Reset.
    /// </summary>
    GameObject _target;

    /// <summary>
    /// DoCheckpointTile clears it on its next call, so the tile right after a checkpoint tile is
    /// never a checkpoint.
    /// </summary>
    bool _noCheckpointRepeat;           // used to make sure we don't mark a checkpoint area 2x when the character runs through it


    /// <summary>
    /// Balance chart IDs read by SetupCheckpointRewards; entry i supplies templates[i]'s reward, so
    /// the order must match the templates array.
    /// </summary>
    static readonly string[] _checkPointRewardIDs =
    {
        "20424",
        "20417",
        "20422",
        "20416",
        "20421",
        "20425",
        "20423",
    };


    //--------------------------------------------------------------------------------
    public void SetupCheckpointRewards()
    {
        // Chart values replace the inspector rewards only where a def is found; a missing def
        // leaves the existing value in place.
        MiniGameBalanceDef def = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("20420", true);
        if (def != null)
            endlessCheckpointReward = def.Int;

        for (int i = 0; i < templates.Length; i++)
        {
            def = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID(_checkPointRewardIDs[i], true);
            if (def != null)
                templates[i].checkpointGemReward = def.Int;
        }

    }

    //--------------------------------------------------------------------------------
    void Start()
    {
        // Data structures
        _activeGroundTiles = new List<TerrainTile>();
        _activeBackgroundObstacles = new List<GameObject>();
        // Both cursors start together, so the first checked span is empty and cannot cross a
        // checkpoint.
        _startGroundTilePos = nextGroundTilePos;
        _prevGroundTilePos = nextGroundTilePos;
        _prevBackgroundSpawnX = nextGroundTilePos.x;
        _tutorialTileCount = 0;
        _testTileCount = 0;
        _tutorialEndX = 0;

        // External components
        _game = PhantomRunGameManager.instance;
        // Start depends on the game manager singleton already being set, since the pool manager is
        // read from it.
        _poolManager = _game.poolManager;

        // Pools are created before the first Update so every later Spawn call finds a pool.
        SetupTilePools();
    }


    //--------------------------------------------------------------------------------
    void Update()
    {
        if (_target != null)
            UpdateGroundTiles();
    }


    //--------------------------------------------------------------------------------
    // Create Tile Pools for each tile prefab
    void SetupTilePools()
    {
        // edge case: test mode sometimes causes the pool manager to delete itself in these friend-of-friend calls
        if (_poolManager == null)
            return;

        // Setup Selected Template Pools
        foreach (GameObject tile in testTemplate.tiles)
        {
            // The HasPool check gives a prefab shared by several lists a single pool, and the
            // first list that names it decides the pool's preallocated size.
            if (!_poolManager.HasPool(tile))
                _poolManager.CreatePool(tile, 2, true);
        }

        foreach (GameObject tile in tutorialTempates.tiles)
        {
            if (!_poolManager.HasPool(tile))
                _poolManager.CreatePool(tile, 1, true);
        }

        foreach (Template template in templates)
        {
            foreach (GameObject tile in template.tiles)
            {
                if (!_poolManager.HasPool(tile))
                    _poolManager.CreatePool(tile, 1, true);
            }
        }

        if (!_poolManager.HasPool(checkPointTile))
            _poolManager.CreatePool(checkPointTile, 1, true);

        foreach (GameObject go in backgroundObstacles)
        {
            if (!_poolManager.HasPool(go))
                _poolManager.CreatePool(go, 1, true);
        }
    }


    //--------------------------------------------------------------------------------
    // Update ground tiles around target
    void UpdateGroundTiles()
    {
        Vector3 targetPosition = _target.transform.position;

        // Several tiles can be placed in one frame. For example, with the target at 100,
        // createTileDistance 50, the cursor at 120 and tiles of length 20, tiles go at 120 and
        // 140, and the loop stops with the cursor at 160.
        while (nextGroundTilePos.x < targetPosition.x + createTileDistance)
        {
            // The template is picked from the run distance at the new tile's start position, not
            // at the target.
            int templateIndex = GetCurrentTempateIndex();
            Template template = templates[templateIndex];

            // The span checked is the last placed tile. If a checkpoint distance falls inside it,
            // the checkpoint tile goes at the current cursor, straight after that tile.
            bool doCheckpointTile = DoCheckpointTile(_prevGroundTilePos.x, nextGroundTilePos.x);

            // Spawn Random Tile
            bool bTutorialTile = forceTutorialOn || _game.DoTutorial;
            bool bLastTutorialTile = false;
            GameObject goTile = null;

            // Priority is checkpoint, test, tutorial, random. The tutorial counter does not
            // advance on a checkpoint tile, so the tutorial resumes after it.
            if (doCheckpointTile && checkPointTile != null)
            {
                goTile = _poolManager.Spawn(checkPointTile, nextGroundTilePos, Quaternion.identity);
            }
            else if (doTestTemplate && testTemplate.tiles.Length > 0)
            {
                goTile = _poolManager.Spawn(testTemplate.tiles[_testTileCount], nextGroundTilePos, Quaternion.identity);
                _testTileCount = (_testTileCount + 1) % testTemplate.tiles.Length;
            }
            else if (bTutorialTile && _tutorialTileCount < tutorialTempates.tiles.Length)
            {
                goTile = _poolManager.Spawn(tutorialTempates.tiles[_tutorialTileCount], nextGroundTilePos, Quaternion.identity);
                _tutorialTileCount++;
                // Every tutorial tile sets this, so _tutorialEndX ends up at the far end of the
                // last tutorial tile placed.
                bLastTutorialTile = true;
            }
            else
            {
                // The integer Random.Range excludes its upper bound, so any index in the array can
                // be chosen.
                int tileIndex = Random.Range(0, template.tiles.Length);
                goTile = _poolManager.Spawn(template.tiles[tileIndex], nextGroundTilePos, Quaternion.identity);
            }

            TerrainTile newTile = null;
            if (goTile)
                newTile = goTile.GetComponent<TerrainTile>();

            _prevGroundTilePos = nextGroundTilePos;
            // Only objects with a TerrainTile advance the cursor by their own length and go into
            // the cleanup list.
            if (newTile)
            {
                nextGroundTilePos.x += newTile.length;
                _activeGroundTiles.Add(newTile);

                if (bLastTutorialTile)
                {
                    _tutorialEndX = nextGroundTilePos.x;
                }
            }
            else
            {
                nextGroundTilePos.x += 20; // fallback if failed to spawn ground
            }
        }

        // Cleanup Passed Tiles
        for (int i = 0; i < _activeGroundTiles.Count; ++i)
        {
            TerrainTile tile = _activeGroundTiles[i];

            // A tile counts as passed when its end (x + length) is more than destroyTileDistance
            // behind the target. For example, a tile at 0 with length 20 and destroyTileDistance
            // 20 is released once the target passes 40. The list is in spawn order, so the scan
            // stops at the first tile still in range.
            if (tile.transform.position.x + tile.length < targetPosition.x - destroyTileDistance)
            {
                _activeGroundTiles.RemoveAt(i);
                _poolManager.Despawn(tile.gameObject);
            }
            else
            {
                break;
            }
        }

        // Spawn/Despawn Random Background Obstacle
        float prevX = _prevBackgroundSpawnX;
        // Props are considered at the spawn front rather than at the target, so they appear out of
        // view.
        float currX = targetPosition.x + createTileDistance;

        // The inner test fires when the front passed a multiple of backgroundSpawnDistance,
        // because Repeat wraps x into [0, distance) and drops after a boundary. With distance 30,
        // prev 58 (wraps to 28) and curr 61 (wraps to 1) trigger a roll, while prev 31 and curr 40
        // do not.
        if (currX > prevX && currX > _tutorialEndX) // check that the next position is actually placed further ahead than the last one we used to spawn, and that we aren't in a tutorial
        {
            // spawn if we have went over the distance, or if we have went over a future background spawn point.
            if (currX - prevX >= backgroundSpawnDistance || ((Mathf.Repeat(prevX, backgroundSpawnDistance)) >= Mathf.Repeat(currX, backgroundSpawnDistance)))
            {
                // The roll is inclusive of both ends, so a chance of 1 spawns at every crossing.
                if (Random.Range(0f, 1f) <= backgroundSpawnChance && backgroundObstacles.Length > 0)
                {
                    int backgroundIndex = Random.Range(0, backgroundObstacles.Length);
                    // Props are placed at the front's x with y and z at 0.
                    GameObject backgroundInstance = _poolManager.Spawn(backgroundObstacles[backgroundIndex], new Vector3(currX, 0, 0), Quaternion.identity);
                    _activeBackgroundObstacles.Add(backgroundInstance);
                }
            }


        }
        // This is updated even during the tutorial, so spots skipped there are not made up
        // afterwards.
        _prevBackgroundSpawnX = currX;


        // cleanup
        for (int i = 0; i < _activeBackgroundObstacles.Count; ++i)
        {
            GameObject backgroundObstacle = _activeBackgroundObstacles[i];

            // Props have no length, so only their x is compared, against twice the tile distance.
            if (backgroundObstacle.transform.position.x < targetPosition.x - destroyTileDistance * 2.0f)
            {
                _activeBackgroundObstacles.RemoveAt(i);
                _poolManager.Despawn(backgroundObstacle);
            }
            else
            {
                break;
            }
        }
    }


    //--------------------------------------------------------------------------------
    int GetCurrentTempateIndex()
    {
        // The cursor's world x is turned into run distance by the game manager before the template
        // lookup.
        float distanceFromTarget = _game.GetDistanceFromPositionX(nextGroundTilePos.x);
        return GetTemplateIndexForDistance(distanceFromTarget);
    }

    //--------------------------------------------------------------------------------
    int GetTemplateIndexForDistance(float inDistance)
    {
        // Returns the first template whose threshold is above the distance, clamped to the last.
        // With thresholds 100, 300 and 600, distance 50 gives 0, 100 gives 1, and 700 gives 2
        // (clamped from 3).
        int templateIndex = 0;

        while (templateIndex < templates.Length)
        {
            if (inDistance < templates[templateIndex].distanceThreshold)
            {
                break;
            }
            else
            {
                templateIndex++;
            }
        }

        return Mathf.Clamp(templateIndex, 0, templates.Length - 1);
    }


    //--------------------------------------------------------------------------------
    public float GetTargetSpeedForDistance(float inDistance)
    {
        // Test mode overrides the tutorial, and the tutorial overrides the distance templates.
        float targetSpeed = 0.0f;

        if (doTestTemplate)
        {
            targetSpeed = testTemplate.targetSpeed;
        }
        else if (_game.DoTutorial)
        {
            targetSpeed = tutorialTempates.targetSpeed;
        }
        else
        {
            float maxDistanceThreshold = templates[templates.Length - 1].distanceThreshold;

            // Before the last threshold the band's own speed applies. From that threshold on,
            // speed grows by endlessCheckpointSpeedIncrease per started endless stretch. With
            // threshold 600, stretch 500 and increase 2, distance 600 adds 0, 601 adds 2, and 1101
            // adds 4.
            if (inDistance < maxDistanceThreshold) // max template
            {
                int index = GetTemplateIndexForDistance(inDistance);
                targetSpeed = templates[index].targetSpeed;
            }
            else // endless after?
            {
                targetSpeed = templates[templates.Length - 1].targetSpeed;

                float multiplier = Mathf.CeilToInt((inDistance - maxDistanceThreshold) / endlessCheckpointDistance);
                targetSpeed += (endlessCheckpointSpeedIncrease * multiplier);
            }
        }

        return targetSpeed;
    }


    //--------------------------------------------------------------------------------
    public int GetRewardForDistance(float inDistance)
    {
        // Below the last threshold plus one endless stretch, the reward comes from the highest
        // template whose threshold is at or below the distance, and 0 below the first threshold.
        // With thresholds 100, 300 and 600, distance 300 gives template 1's reward, and 600 gives
        // template 2's reward. From 600 plus endlessCheckpointDistance on, the endless reward
        // applies.
        int reward = 0;

        if (doTestTemplate)
        {
            reward = testTemplate.checkpointGemReward;
        }
        else if (inDistance < templates[templates.Length - 1].distanceThreshold + endlessCheckpointDistance)
        {
            for (int templateIndex = templates.Length - 1; templateIndex >= 0; templateIndex--)
            {
                if (inDistance >= templates[templateIndex].distanceThreshold)
                {
                    reward = templates[templateIndex].checkpointGemReward;
                    break;
                }
            }
        }
        else
        {
            reward = endlessCheckpointReward;
        }

        return reward;
    }


    //--------------------------------------------------------------------------------
    // Used to determine if the checkpoint tile should be spawned by checking if the hero ran over a checkpoint line this update cycle
    bool DoCheckpointTile(float inPrevGroundTileX, float inNextGroundTileX)
    {
        // immediately escape if there's repeat, we don't want repeats!
        if (_noCheckpointRepeat)
        {
            _noCheckpointRepeat = false;
            return false;
        }

        bool doRewardTile = false;

        // Thresholds are run distances, so both tile edges are converted from world x first.
        float previousDistance = _game.GetDistanceFromPositionX(inPrevGroundTileX);
        float nextDistance = _game.GetDistanceFromPositionX(inNextGroundTileX);

        if (doTestTemplate)
        {
            if (testTemplate.doCheckpoint)
            {
                // In test mode a checkpoint falls at every multiple of the test threshold. With
                // threshold 100, a span from 95 to 115 wraps to 95 and 15, and the drop marks a
                // crossing. A span at least one threshold long crosses a multiple in any case.
                float distanceThreshold = testTemplate.distanceThreshold;
                // check to see if two values are in different domains using large distance check
                float delta = nextDistance - previousDistance;
                if (delta >= distanceThreshold)
                {
                    doRewardTile = true;
                }
                else
                {
                    previousDistance = Mathf.Repeat(previousDistance, distanceThreshold);
                    nextDistance = Mathf.Repeat(nextDistance, distanceThreshold);

                    if (nextDistance < previousDistance)
                        doRewardTile = true;
                }
            }
        }
        else
        {
            // Otherwise the code finds the next checkpoint distance not behind previousDistance
            // and tests whether the span reaches it.
            float distanceThreshold = 0.0f;
            float maxDistanceThreshold = templates[templates.Length - 1].distanceThreshold;
            if (previousDistance > maxDistanceThreshold)
            {
                distanceThreshold = maxDistanceThreshold;
                // Past the last threshold it steps up by endless stretches. With max 600, stretch
                // 500 and previous 1200, the target goes 600, 1100, 1600.
                while (distanceThreshold < previousDistance)
                {
                    distanceThreshold += endlessCheckpointDistance; // find the next spot that would be a reward
                }
            }
            else
            {
                // reverse the templates so we work from back to front
                for (int templateIndex = templates.Length - 1; templateIndex >= 0; templateIndex--)
                {
                    // Walking back to front keeps overwriting, so the result is the smallest
                    // threshold above previousDistance. For example, thresholds 100, 300 and 600
                    // with previous 250 end at 300.
                    if (previousDistance < templates[templateIndex].distanceThreshold)
                    {
                        distanceThreshold = templates[templateIndex].distanceThreshold;
                    }
                }
            }

            if (previousDistance < distanceThreshold && nextDistance >= distanceThreshold)
            {
                doRewardTile = true;
            }
        }

        // Remembering a hit makes the next call skip its check, which is how _noCheckpointRepeat
        // gets set.
        _noCheckpointRepeat = doRewardTile;
        return doRewardTile;
    }


    //--------------------------------------------------------------------------------
    // Returns the first path point of the active tiles that lies ahead of the given position
    public Vector3 GetNextPathPoint(Vector3 inPosition)
    {
        // The result stays one unit to the right of inPosition if no tile has path points.
        // Otherwise the scan stops at the first point with a larger x, and if none is ahead, the
        // last point examined is returned.
        Vector3 nextPos = inPosition + Vector3.right;

        // iterate over active tiles
        if (_activeGroundTiles != null)
        {
            for (int i = 0; i < _activeGroundTiles.Count; i++)
            {
                if (_activeGroundTiles[i].PathPoints == null) { continue; }

                bool bFoundPathPoint = false;
                for (int j = 0; j < _activeGroundTiles[i].PathPoints.Count; j++)
                {
                    nextPos = _activeGroundTiles[i].PathPoints[j].position;
                    if (nextPos.x > inPosition.x)
                    {
                        bFoundPathPoint = true;
                        break;
                    }
                }

                if (bFoundPathPoint == true)
                {
                    break;
                }
            }
        }

        return nextPos;
    }


    //--------------------------------------------------------------------------------
    public void Reset()
    {
        // Clearing the target halts streaming in Update until SetTarget is called again.
        _target = null;

        nextGroundTilePos = _startGroundTilePos;
        _prevGroundTilePos = nextGroundTilePos;
        _prevBackgroundSpawnX = nextGroundTilePos.x;
        _testTileCount = 0;
        _tutorialTileCount = 0;
        _tutorialEndX = 0;

        // cleanup all active tiles
        for (int i = 0; i < _activeGroundTiles.Count; i++)
        {
            // Every tracked tile and prop goes back to the pool here, regardless of distance.
            _poolManager.Despawn(_activeGroundTiles[i].gameObject);
        }

        _activeGroundTiles.Clear();

        for (int i = 0; i < _activeBackgroundObstacles.Count; i++)
        {
            _poolManager.Despawn(_activeBackgroundObstacles[i]);
        }

        _activeBackgroundObstacles.Clear();
    }


    //--------------------------------------------------------------------------------
    public void SetTarget(GameObject inTarget)
    {
        // Streaming toward this object begins on the next Update.
        _target = inTarget;
    }

}
