using UnityEngine;

namespace MiniGames.Bowling
{
    /// <summary>
    /// Holds references to the parts of one pin.
    /// </summary>
    public class BowlingPin : MonoBehaviour
    {
        public Rigidbody            body;                   // child body which is affected by force and can collide with other objects
        public GameObject           mesh;
        public MeshCollider         meshCollider;
        public GameObject           destroyFX;
        public BowlingPinBody       bowlingPinBody;
    }

}   // namespace MiniGames.Bowling
