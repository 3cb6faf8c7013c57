/*
 * Builds the tile's list of path points on Start from the groups that FindChildrenByName returns
 * for "Path_", and exposes them through PathPoints. PathPoints is null until Start has run. When
 * showPathPoints is on, the editor draws the collected points as green spheres.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class TerrainTile : MonoBehaviour
    {
        public float length;

        [Space(10)]
        public bool showPathPoints;

        List<Transform> _pathPoints;

        /*================================================*/
        public List<Transform> PathPoints => _pathPoints;

        /*================================================
        ================================================*/
        void Start()
        {
            _pathPoints = new List<Transform>();
            // Every transform under each matched group is collected in hierarchy order; only the
            // group's own transform is left out.
            List<Transform> pathParentList = transform.FindChildrenByName("Path_");
            for (int i=0; i<pathParentList.Count; i++)
            {
                Transform[] newPoints = pathParentList[i].GetComponentsInChildren<Transform>();
                for (int j = 0; j < newPoints.Length; j++)
                {
                    if (newPoints[j] != pathParentList[i])
                    {
                        _pathPoints.Add(newPoints[j]);
                    }
                }
            }
        }

        /*================================================
        ================================================*/
        void OnDrawGizmos()
        {
            // Because the list only exists after Start, the spheres appear only while the game is
            // running.
            if (showPathPoints && _pathPoints != null)
            {
                for (int i=0; i<_pathPoints.Count; i++)
                {
                    Gizmos.color = Color.green;
                    // Each point is drawn at its current world position with a radius of 0.25.
                    Gizmos.DrawSphere(_pathPoints[i].position, 0.25f);
                }
            }
        }
    }
}
