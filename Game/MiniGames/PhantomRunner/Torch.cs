/*
 * Destroys its own GameObject when it collides with an object that PhantomRunObject.GetType
 * classifies as a Brazier; other collisions are ignored.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class Torch : MonoBehaviour
    {
        public Bridge bridge;

        /*================================================
        ================================================*/
        void OnCollisionEnter(Collision collision)
        {
            PhantomRunObject.PhantomRunObjectType colType = PhantomRunObject.GetType(collision.gameObject);
            if (colType == PhantomRunObject.PhantomRunObjectType.Brazier)
            {
                Destroy(gameObject);
            }
        }
    }
}
