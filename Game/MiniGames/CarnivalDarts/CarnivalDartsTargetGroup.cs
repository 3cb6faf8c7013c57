/*
 * Spawns a target from each spawner on Initialize, then subscribes to the manager's gameplay
 * started, ended and reset events. StartMovement and StopMovement only toggle a flag that
 * subclasses read through IsMoving. Each handler unsubscribes itself once it has acted, so the
 * group reacts to one start, one end and one reset per Initialize.
 */
namespace MiniGames.CarnivalDarts
{

    using System.Collections.Generic;

    using UnityEngine;

    public class CarnivalDartsTargetGroup : MonoBehaviour
    {

        [SerializeField]
        protected List<CarnivalDartsTargetSpawner> _spawners;
        private bool _isInitialized;
        private bool _isMoving;

        protected bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
        }

        protected bool IsMoving
        {
            get
            {
                return _isMoving;
            }
        }

        public virtual void Initialize()
        {
            // Initiate all spawners.
            foreach (CarnivalDartsTargetSpawner spawner in _spawners)
            {
                spawner.SpawnTarget();
            }

            // Hook events.
            _isInitialized = true;
            MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayStarted += StartMovement;
            MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayEnded += StopMovement;
            MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayReset += Reset;
        }

        protected virtual void StartMovement()
        {
            // Ignored before Initialize or when already moving; in that case the handler stays
            // subscribed.
            if (!_isInitialized || _isMoving)
            {
                return;
            }

            _isMoving = true;
            // Unsubscribing here means a later gameplay start is ignored until Initialize
            // subscribes the handler again.
            MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayStarted -= StartMovement;
        }

        protected virtual void StopMovement()
        {
            // Ignored unless initialized and moving; the handler then stays subscribed for a later
            // end event.
            if(!_isInitialized || !_isMoving)
            {
                return;
            }

            _isMoving = false;
            MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayEnded -= StopMovement;
        }

        /// <summary>
        /// Despawns each spawner's target but leaves the initialized and moving flags as they are.
        /// </summary>
        protected virtual void Reset()
        {
            foreach (CarnivalDartsTargetSpawner spawner in _spawners)
            {
                spawner.DespawnTarget();
            }

            MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayReset -= Reset;
        }
    }
}
