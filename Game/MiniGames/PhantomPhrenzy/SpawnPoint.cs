/*
 * Moves a newly spawned enemy along this point's waypoint path, replays a spawn effect, and
 * activates the enemy once the path tween completes. Start caches the waypoint world positions, so
 * it must run before any spawn.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MiniGames.PhantomPhrenzy
{
    public class SpawnPoint : MonoBehaviour
    {
        public float            spawnInDuration;
        public List<Transform>  wayPoints;
        public GameObject       spawnInFx;
        public Ease             easeType;

        private Vector3[]       _pathPoints;
        private float           _pathDistance;

        /// <summary>
        /// A path needs at least two waypoints.
        /// </summary>
        public bool HasPath { get { return wayPoints != null && wayPoints.Count > 1; } }

        #region MonoBehaviours
        private void Start()
        {
            _pathPoints = new Vector3[wayPoints.Count];
            _pathDistance = 0;
            for (int i = 0; i < _pathPoints.Length; ++i)
            {
                _pathPoints[i] = wayPoints[i].position;
                if(i > 0)
                {
                    _pathDistance += Vector3.Distance(_pathPoints[i - 1], _pathPoints[i]);
                }
            }
        }
        #endregion

        public void SpawnEnemyAndActivate(Enemy inEnemy, TweenCallback onCompleteCallback = null)
        {
            // PathMode.Ignore leaves the enemy's rotation untouched. On completion the enemy is
            // activated before the caller's callback runs.
            inEnemy.transform.DOPath(_pathPoints, spawnInDuration, PathType.CatmullRom, PathMode.Ignore).SetEase(easeType).OnComplete(() => { SpawnInComplete(inEnemy, onCompleteCallback); });

            if (spawnInFx)
            {
                // Switching the effect off and on restarts it even while it is still playing from
                // an earlier spawn.
                spawnInFx.SetActive(false);
                spawnInFx.SetActive(true);
            }
        }

        private void SpawnInComplete(Enemy inSpawnedEnemy, TweenCallback onCompleteCallback)
        {
            inSpawnedEnemy.Activate();

            if (onCompleteCallback != null)
                onCompleteCallback();
        }
    }
}
