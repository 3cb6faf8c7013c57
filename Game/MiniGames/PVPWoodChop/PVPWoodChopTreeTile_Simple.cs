/*
 * A tile variant whose obstacle is one of several child objects. Initialize activates one at
 * random and starts its ambient loop. OnHitPlayer swaps the limb for branch effects and knocks off
 * the active obstacle with its effect and sound. Despawn restores every child and stops the loop
 * so the pooled tile can be reused.
 */
using UnityEngine;

namespace MiniGames.PVPWoodChop
{
    public class PVPWoodChopTreeTile_Simple : PVPWoodChopTreeTile
    {
        [SerializeField] private GameObject[] _obstacles;
        [SerializeField] private GameObject[] _obstacleFX;
        [SerializeField] private GameObject _branchFX;
        [SerializeField] private GameObject _treeLimb;

        /// <summary>
        /// Stays -1 until Initialize picks an obstacle; Despawn reads it to know which loop to
        /// stop.
        /// </summary>
        private int _obstacleIndex = -1;

        public override void Chop ( Direction inChopSide )
        {
            Despawn();
        }

        public override void OnHitPlayer ( Direction inHitSide )
        {
            if ( _treeLimb != null ) 
            {
                _treeLimb.SetActive( false );
            }
            if ( _branchFX != null ) 
            {
                _branchFX.SetActive( true ); 
            }

            for ( int i = 0; i < _obstacles.Length; i++ )
            {
                // An effect is shown only for an active obstacle that has an entry at the same
                // index in _obstacleFX.
                if ( _obstacles[i].activeInHierarchy && i < _obstacleFX.Length )
                {
                    _obstacleFX[i].SetActive ( true );
                    // The integer overload of Random.Range excludes its upper bound, so each
                    // effect gets a whole-number yaw from 150 to 209 degrees.
                    _obstacleFX[i].transform.rotation = Quaternion.Euler ( new Vector3 ( 0.0f, Random.Range ( 150, 210 ), 0.0f ) );

                    PVPWoodChopAudio.PlayImpactObstacle(i);
                }
                
                _obstacles[i].SetActive( false );
            }
        }

        public override void Initialize(System.Random random, bool allowGems, bool isPlayer)
        {
            base.Initialize( random, allowGems, isPlayer );

            if ( _obstacles.Length > 0 )
            {
                // Drawn from UnityEngine.Random rather than the System.Random passed in, so this
                // pick does not advance the seeded sequence.
                _obstacleIndex = UnityEngine.Random.Range ( 0, _obstacles.Length );
                _obstacles [ _obstacleIndex ].SetActive( true );

                if ( _obstacleIndex == 0 ) // Beehive
                {
                    PVPWoodChopAudio.PlayBeehiveLoop();
                }
                else if ( _obstacleIndex == 3 ) // Bird
                {
                    PVPWoodChopAudio.PlayBirdLoop();
                }
            }
        }

        public override void Despawn()
        {
            base.Despawn();

            for ( int i = 0; i < _obstacles.Length; i++ )
            {
                _obstacles [ i ].SetActive( false );
            }

            for ( int i = 0; i < _obstacleFX.Length; i++ )
            {
                _obstacleFX [ i ].SetActive( false );
            }

            if ( _treeLimb != null ) 
            {
                _treeLimb.SetActive( true ); 
            }
            if ( _branchFX != null ) 
            { 
                _branchFX.SetActive( false );
            }

            if ( _obstacleIndex == 0 ) // Beehive
            {
                PVPWoodChopAudio.StopBeehiveLoop();
            }
            else if ( _obstacleIndex == 3 ) // Bird
            {
                PVPWoodChopAudio.StopBirdLoop();
            }
        }
    }
}
