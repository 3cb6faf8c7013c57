/*
 * Marks a marble spawn point. When a level calls SapwnMarble, it instantiates the red or blue
 * marble prefab at its own position with no rotation and adds the new marble to that level's
 * marbles list. In the editor it draws a sphere of the matching colour.
 */
using UnityEngine;

namespace MiniGames.Marbles
{
    public class MarbleSpawner : MonoBehaviour
    {
        public enum MarbleType
        {
            Red,
            Blue
        }
        public MarbleType marbleType;

        public Marble blueMarblePrefab;
        public Marble redMarblePrefab;

        /// <summary>
        /// Any value other than Blue uses the red prefab. This method does not check whether the
        /// prefab was assigned.
        /// </summary>
        public void SapwnMarble(MarblesLevel level)
        {
            Marble spawn;
            if (marbleType == MarbleType.Blue)
            {
                spawn = GameObject.Instantiate(blueMarblePrefab, transform.position, Quaternion.identity);
            }
            else
            {
                spawn = GameObject.Instantiate(redMarblePrefab, transform.position, Quaternion.identity);
            }

            level.marbles.Add(spawn);
        }

        private void OnDrawGizmos()
        {
            if (marbleType == MarbleType.Blue)
            {
                Gizmos.color = Color.blue;
            }
            else
            {
                Gizmos.color = Color.red;
            }
            Gizmos.DrawSphere(transform.position, 1.5f);
        }
    }
}
