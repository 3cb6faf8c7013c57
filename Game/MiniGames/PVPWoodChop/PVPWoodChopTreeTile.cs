/*
 * Base for one tree segment. Inspector flags mark which sides carry an obstacle, and Initialize
 * uses the seeded generator passed in to roll whether a gem appears and on which side. Subclasses
 * supply what chopping and being hit do, and Despawn returns the tile to the game manager's pool
 * with its gems hidden.
 */
using UnityEngine;

namespace MiniGames.PVPWoodChop
{
    public abstract class PVPWoodChopTreeTile : MonoBehaviour
    {
        [SerializeField] private bool _hasLeftObstacle = false;
        [SerializeField] private bool _hasRightObstacle = false; 
        [SerializeField] private PVPWoodChopGem _gemObjectLeft = null;
        [SerializeField] private PVPWoodChopGem _gemObjectRight = null;
        private bool _hasLeftGem = false;
        private bool _hasRightGem = false;

        /// <summary>
        /// Returns the left gem only when a left gem was rolled. Otherwise it returns the right
        /// one, even when no gem was rolled at all, so callers check HasGem first.
        /// </summary>
        public PVPWoodChopGem GemObject
        {
            get { return _hasLeftGem ? _gemObjectLeft : _gemObjectRight; }
        }

        public virtual void Initialize( System.Random random, bool allowGems, bool _isPlayer)
        {
            // With allowGems false, the roll is short-circuited and takes no value from the
            // generator.
            bool spawnGem = allowGems && random.NextDouble() <= MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.data.gemProbability;
            if (spawnGem)
            {
                Direction gemSide;
                // Gems go on a free side. A tile with no obstacles decides with a second roll, a
                // left obstacle forces Right, and any other case gets Left.
                if (!_hasLeftObstacle && !_hasRightObstacle)
                {
                    gemSide = (random.NextDouble() >= 0.5) ? Direction.Left : Direction.Right;
                }
                else if (_hasLeftObstacle)
                {
                    gemSide = Direction.Right;
                }
                else
                {
                    gemSide = Direction.Left;
                }

                _hasLeftGem = gemSide == Direction.Left;
                if (_gemObjectLeft != null) 
                { 
                    _gemObjectLeft.gameObject.SetActive( _hasLeftGem ); 
                }
                if (_hasLeftGem) _gemObjectLeft.SpawnGem(_isPlayer);
                
                _hasRightGem = gemSide == Direction.Right;
                if (_gemObjectRight != null) 
                { 
                    _gemObjectRight.gameObject.SetActive( _hasRightGem ); 
                }
                if (_hasRightGem) _gemObjectRight.SpawnGem(_isPlayer);
            }
            else
            {
                _hasLeftGem = false;
                _hasRightGem = false;
                if (_gemObjectLeft != null) { _gemObjectLeft.gameObject.SetActive( false ); }
                if (_gemObjectRight != null) { _gemObjectRight.gameObject.SetActive( false ); }
            }
        }

        public virtual bool HasObstacle ( Direction inDirectionToCheck )
        {
            return inDirectionToCheck == Direction.Left ? _hasLeftObstacle : _hasRightObstacle;
        }

        public virtual bool HasGem ( Direction inDirectionToCheck )
        {
            return inDirectionToCheck == Direction.Left ? _hasLeftGem : _hasRightGem;
        }

        public virtual bool CanBeAdjacentTo ( PVPWoodChopTreeTile inTileCandidate )
        {
            // A pair is allowed when at least one of the two tiles has no obstacle, so two
            // obstacle tiles are never stacked.
            return (!_hasLeftObstacle && !_hasRightObstacle) || (!inTileCandidate._hasLeftObstacle && !inTileCandidate._hasRightObstacle);
        }

        public abstract void Chop ( Direction inChopSide );
        public abstract void OnHitPlayer ( Direction inHitSide );

        public virtual void Despawn ()
        {
            // Gem objects are hidden so a tile reused from the pool shows none until Initialize
            // rolls again.
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.Pool.Despawn( this.gameObject );
            if (_gemObjectLeft != null) { _gemObjectLeft.gameObject.SetActive( false ); }
            if (_gemObjectRight != null) { _gemObjectRight.gameObject.SetActive( false ); }
        }
    }
}
