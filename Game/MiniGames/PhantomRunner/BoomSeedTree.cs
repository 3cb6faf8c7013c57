/*
 * Lets a tree hand out boom seeds: SpawnBoomseed takes a seed from the game's pool at the given
 * position and plays the tree's shake animation, particle burst, and pluck and shake sounds.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class BoomSeedTree : MonoBehaviour
    {
        public GameObject   boomseedPrefab;
        public Animation    treeAnimation;
        public AnimationClip    shakeClip;
        public ParticleSystem   shakeTreeFX;
        public int shakeTreeEmitCount = 10;
        private PhantomRunGameManager _game;
        private GameObjectPoolManager _pool;
        
        private void OnEnable()
        {
            if (treeAnimation)
            {
                treeAnimation.Play();
            }
            if (shakeTreeFX)
            {
                shakeTreeFX.Stop();
            }
        }
        
        private void Start()
        {
            _game = MiniGameBase<PhantomRunGameManager, PhantomRunData>.instance;
            if (_game)
            {
                // The pool is cached only in Start, so a spawn request before Start, or without a
                // prefab, returns null yet still shakes the tree.
                _pool = _game.poolManager;
            }
        }
        
        public GameObject SpawnBoomseed(Vector3 inPosition)
        {
            GameObject boomSeed = null;
            if (_pool != null && boomseedPrefab != null)
            {
                boomSeed = _pool.Spawn(boomseedPrefab, inPosition, Quaternion.identity);
            }
            
            if (treeAnimation)
            {
                // PlayNow starts the shake cross-fade at once instead of waiting for the current
                // clip to end.
                treeAnimation.CrossFadeQueued(shakeClip.name, 0.2f, QueueMode.PlayNow);
            }
            if (shakeTreeFX)
            {
                shakeTreeFX.Emit(shakeTreeEmitCount);
            }
            PhantomRunAudio.PlayBoomseedPluck();
            PhantomRunAudio.PlayBoomseedTreeShake();
            return boomSeed;
        }
    }
}
