/*
 * Shifts this object sideways and yaws it around y from its starting pose, in proportion to the
 * player's x position relative to the game's spawn width. With spawnWidth 8, player x 2 and
 * maxTranslation 1, the ratio is 0.25 and the shift is 0.25. When there is no player, the object
 * returns to its starting pose.
 */
using UnityEngine;

namespace MiniGames.FallingPhantoms
{
    public class FallingPhantomsParallaxEffect : MonoBehaviour
    {
        public float maxTranslation;
        public float maxRotation;

        private Vector3 _originalPos;
        private Vector3 _originalRot;

        private FallingPhantomsGameManager _game;
        private Vector3 _cachedAdjustedRot;
        private Vector3 _cachedAdjustedTrans;
        
        void Start()
        {
            // Update reads the player through this cached manager, so a manager instance must
            // exist by the time Start runs.
            _game = FallingPhantomsGameManager.instance;

            _originalPos = transform.position;
            _originalRot = transform.eulerAngles;

            _cachedAdjustedRot = Vector3.zero;
            _cachedAdjustedTrans = Vector3.zero;
        }

        void Update()
        {
            float ratio = 0f;
            float translation = 0f;
            float rotation = 0f;
            
            if (_game.Player != null)
            {
                ratio = _game.Player.transform.position.x / _game.spawnWidth;
                translation = maxTranslation * ratio;
                rotation = maxRotation * ratio;
            }

            _cachedAdjustedTrans.x = translation;
            _cachedAdjustedRot.y = rotation;

            // Offsets are always applied to the pose cached in Start, so they never accumulate
            // from frame to frame.
            transform.position = _originalPos + _cachedAdjustedTrans;
            transform.eulerAngles = _originalRot + _cachedAdjustedRot;
        }
    }
}
