using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
#pragma warning disable 0219

namespace MiniGames.PVPWoodChop
{
    /// <summary>
    /// A column of tiles; index 0 is the tile being chopped and new tiles are added to the end.
    /// </summary>
    public class PVPWoodChopTree : MonoBehaviour
    {
        [SerializeField] private bool _isLocal = false;
        [SerializeField] private GameObject _woodChunkFX;
        [SerializeField] private GameObject _woodHitFX;
        [SerializeField] private GameObject _trunkFallFX;
        [SerializeField] private Vector3 _woodHitPosition;

        /// <summary>
        /// Seeded from the shared seed so both clients build identical trees; stays null until a
        /// seed arrives.
        /// </summary>
        private System.Random _random;

        [SerializeField] private List<PVPWoodChopTreeTile> _tilePrefabs = new List<PVPWoodChopTreeTile>();
        private List<PVPWoodChopTreeTile> _tiles = new List<PVPWoodChopTreeTile>();

        [SerializeField] private int _treeLength = 4;
        [SerializeField] private float _tileOffsetY = 1.0f;

        /// <summary>
        /// This method is called when the script is being entered into.
        /// </summary>
        private void Start()
        {
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnRandomSeedProvided += OnRandomSeedProvided;
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnPlayersReady += OnPlayersReady;
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnGameplayEnded += OnGameplayEnded;
        }

        /// <summary>
        /// Called when the script is being exited.
        /// </summary>
        private void OnDestroy()
        {
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnRandomSeedProvided -= OnRandomSeedProvided;
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnPlayersReady -= OnPlayersReady;
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnGameplayEnded -= OnGameplayEnded;
        }

        /// <summary>
        /// Enter with random seed from server.
        /// </summary>
        private void OnRandomSeedProvided ( int inProvidedSeed )
        {
            _random = new System.Random ( inProvidedSeed );
        }

        /// <summary>
        /// Build a new tree.
        /// </summary>
        private void OnPlayersReady ()
        {
            ClearTree();
            BuildNewTree();
        }

        /// <summary>
        /// Build a new tree.
        /// </summary>
        private void BuildNewTree ()
        {
            // Without a seed no tree is built, so OnRandomSeedProvided must fire before
            // OnPlayersReady.
            if ( _random != null )
            {
                for ( int i = 0; i < _treeLength; i++ )
                {
                    // Starting tiles never carry gems; only tiles spawned during play can.
                    SpawnTile( inCanHaveGems: false );
                }
                UpdateTilePositions( true );
            }
        }

        /// <summary>
        /// Clear the whole tree structure
        /// </summary>
        private void ClearTree ()
        {
            for ( int i = 0; i < _tiles.Count; ++i )
            {
                _tiles[i].Despawn();
            }

            _tiles.Clear();
        }

        /// <summary>
        /// Called when the gameplay has completed.
        /// </summary>
        private void OnGameplayEnded ()
        {
            PVPWoodChopAudio.StopObstacleLoops();
        }

        /// <summary>
        /// Tell the topmost log type that we just got hit, and return it back to the player class.
        /// </summary>
        public bool HasObstacle ( Direction inDirectionToCheck )
        {
            // An empty or unbuilt tree reports no obstacle, so chops before setup never stun.
            if ( _tiles == null || _tiles.Count == 0 ) { return false; }

            return _tiles[0].HasObstacle( inDirectionToCheck );
        }

        /// <summary>
        /// Called when the player successfully chops the tree.
        /// </summary>
        public void Chop ( Direction inChopSide )
        {
            // Gems are checked twice: once on the tile being removed and once on the tile that
            // drops into place, so a gem arriving on the chopped side is collected at once.
            if (_tiles[0].HasGem( inChopSide ))
            {
                _tiles[0].GemObject.Collect(_isLocal);
            }
            _tiles[0].Chop( inChopSide );
            _tiles.RemoveAt( 0 );

            // Spawn log chunk and animate it
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.Pool.Spawn( _woodChunkFX, transform.position, Quaternion.Euler ( 0.0f, 180.0f, 0.0f ) );

            // Play Chop SFX
            PVPWoodChopAudio.PlayLogPileImpact();

            // Play Wood Hit FX
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.Pool.Spawn( _woodHitFX, _woodHitPosition, Quaternion.Euler ( 0.0f, inChopSide == Direction.Left ? 90.0f : -90.0f, 0.0f ) );

            // Get new at bottom
            SpawnTile();

            // Get new list moved down and re-parented
            UpdateTilePositions( false );

            if (_tiles[0].HasGem( inChopSide ))
            {
                _tiles[0].GemObject.Collect(_isLocal);
            }
        }

        public void HitBranch ( Direction inHitSide )
        {
            _tiles[0].OnHitPlayer( inHitSide );
        }

        private void SpawnTile ( bool inCanHaveGems = true )
        {
            PVPWoodChopTreeTile prefabAtCurrentIndex;
            if ( _tiles.Count == 0 )
            {
                // The first tile always uses the first prefab.
                prefabAtCurrentIndex = _tilePrefabs[0];
            }
            else
            {
                // These picks and any retries use the seeded generator, so both trees stay identical.
                prefabAtCurrentIndex = _tilePrefabs[_random.Next(0, _tilePrefabs.Count)];
                // Two obstacle tiles are never adjacent, which keeps every climb passable.
                while ( !prefabAtCurrentIndex.CanBeAdjacentTo( _tiles[_tiles.Count - 1] ) )
                {
                    prefabAtCurrentIndex = _tilePrefabs[_random.Next(0, _tilePrefabs.Count)];
                }
            }

            PVPWoodChopTreeTile newTile = MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.Pool.Spawn<PVPWoodChopTreeTile> ( prefabAtCurrentIndex.gameObject, transform.position, Quaternion.identity );
            newTile.transform.SetParent( transform );
            newTile.transform.localPosition = Vector3.zero;
            _tiles.Add( newTile );

            newTile.Initialize( _random, inCanHaveGems, _isLocal );
        }

        private void UpdateTilePositions(bool inNewTree)
        {
            for ( int i = 0; i < _tiles.Count; ++i )
            {
                _tiles[i].transform.DOKill();
                // Every tile first moves up one slot, then tweens down, so a chop looks like the
                // column falling. With an offset of 1, tile 2 starts at y=3 and ends at y=2.
                _tiles[i].transform.localPosition = new Vector3 ( 0.0f, _tileOffsetY * (i + 1), 0.0f );
                _tiles[i].transform.DOLocalMoveY( _tileOffsetY * i, 0.15f ).SetEase( Ease.InQuad );
            }

            GCR.instance.StartCoroutine(SpawnTrunkFallFX(inNewTree));
        }

        System.Collections.IEnumerator SpawnTrunkFallFX(bool inNewTree)
        {
            // Matches the 0.15 second drop tween so the effect lands when the tiles settle.
            yield return new WaitForSeconds(0.15f);

            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.Pool.Spawn( _trunkFallFX, transform.position, Quaternion.identity );

            // The impact sound is skipped on initial build so a fresh tree is silent.
            if (!inNewTree)
            {
                PVPWoodChopAudio.PlayTreeFallImpact();
            }
        }

        /// <summary>
        /// Draws the Gizmo for this script.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere( _woodHitPosition, 0.25f );
        }
    }
}
