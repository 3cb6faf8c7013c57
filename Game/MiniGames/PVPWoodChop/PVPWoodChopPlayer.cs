/*
 * Drives one woodcutter beside a PVPWoodChopTree: either the local player, who reads mouse and
 * arrow-key input, or the opponent, who replays chops raised by the game manager's OnOpponentChop
 * event. Each chop moves the art group to the chosen side. It then either takes a hit from an
 * obstacle, or tells the tree to chop and checks the tile that drops into place. A hit sets a stun
 * countdown that blocks local input until Update runs it down, while a coroutine clears the dazed
 * effect after the same duration. Start, end and reset events from the manager toggle
 * _gameplayStarted and pick the animator triggers.
 */
using DG.Tweening;
using UnityEngine;
#pragma warning disable 0219

namespace MiniGames.PVPWoodChop
{
    public class PVPWoodChopPlayer : MonoBehaviour
    {
        [SerializeField] private PVPWoodChopTree _targetTree;
        [SerializeField] private bool _isLocal = false;
        [SerializeField] private Transform _playerPivot;
        [SerializeField] private Transform _artGroup;
        [SerializeField] private GameObject _dazedFX;
        [SerializeField] private Animator _animator;
        /// <summary>
        /// Local positions given to _artGroup for each side, also drawn as gizmos relative to this
        /// transform.
        /// </summary>
        [SerializeField] private Vector3 _leftSidePos;
        [SerializeField] private Vector3 _rightSidePos;

        private bool _gameplayStarted = false;
        /// <summary>
        /// Seconds of stun left. While it is above zero the local player's input is ignored, and
        /// Update counts it down for local and remote players alike.
        /// </summary>
        private float _stunCountdown = 0.0f;
        /// <summary>
        /// Starts as None, so the first chop always runs the obstacle check, whichever side is
        /// picked.
        /// </summary>
        private Direction _lastChopSide = Direction.None;

        private const string IDLE_TRIGGER = "Idle";
        private const string ATTACK_1_TRIGGER = "Attack1";
        private const string ATTACK_2_TRIGGER = "Attack2";
        private const string DAZED_1_TRIGGER = "Dazed1";
        private const string DAZED_2_TRIGGER = "Dazed2";
        private const string FAIL_TRIGGER = "Fail";
        private const string CELEBRATE_TRIGGER = "Celebrate";

        /// <summary>
        /// This method is called when the script is being entered into.
        /// </summary>
        private void Start()
        {
            if (!_isLocal)
            {
                // Only the remote copy listens for opponent chops; the local copy is driven by
                // Update and reports its own chops instead.
                MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnOpponentChop += DoChop;
            }
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnGameplayStarted += OnGameplayStarted;
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnGameplayEnded += OnGameplayEnded;
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnResetGame += OnReset;
        }

        /// <summary>
        /// This method is called when the script is being exited.
        /// </summary>
        private void OnDestroy()
        {
            if (!_isLocal)
            {
                MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnOpponentChop -= DoChop;
            }
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnGameplayStarted -= OnGameplayStarted;
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnGameplayEnded -= OnGameplayEnded;
            MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.OnResetGame -= OnReset;
        }

        /// <summary>
        /// Chops the wood from the given side.
        /// </summary>
        public void DoChop ( Direction inSideToChop )
        {
            if (_isLocal)
            {
                // The report happens before the local outcome is worked out, so it goes out for
                // every local chop, including ones that end in a hit.
                MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.ReportPlayerChop(inSideToChop);
            }

            MoveToSide( inSideToChop );

            // Are we being blocked?
            if ( inSideToChop != _lastChopSide && _targetTree.HasObstacle( inSideToChop ) )
            {
                // Switching into a side whose bottom tile has an obstacle stuns the player and
                // knocks the obstacle off without chopping. Staying on the last side skips this
                // check, because that obstacle already hit the player when its tile dropped into
                // place, or when the switch was blocked.
                TakeHit();
                _targetTree.HitBranch ( inSideToChop );
            }
            else // Track was clear, tell the tree to do work on its logs
            {
                _targetTree.Chop( inSideToChop );
                // One of the two attack animations, picked at random, plays only on a successful
                // chop.
                _animator.SetTrigger( Random.value < 0.5f ? ATTACK_1_TRIGGER : ATTACK_2_TRIGGER );

                if ( _targetTree.HasObstacle( inSideToChop ) ) // You just got hit cutting down one piece?
                {
                    // Chop has already removed the bottom tile, so this checks the next tile that
                    // dropped onto the player's side; the log is cut and the player is stunned in
                    // the same call.
                    TakeHit();
                    _targetTree.HitBranch( inSideToChop );
                }

                PVPWoodChopAudio.PlayChop();
            }

            // Recorded after both branches, so a blocked move still counts as the player's side
            // for the next chop.
            _lastChopSide = inSideToChop;
        }

        /// <summary>
        /// This method is called every frame.
        /// </summary>
        private void Update()
        {
            // Player Input has priority over stun!
            if ( _isLocal && _stunCountdown <= 0.0f && _gameplayStarted )
            {
                // A click counts only when the UI camera's hovered object is its fall-through
                // target, meaning no widget is under the pointer.
                if ( Input.GetMouseButtonDown( 0 ) && UICamera.hoveredObject == UICamera.fallThrough )
                {
                    // The z term is the depth from the camera to the pivot, so the unprojected
                    // point lies on the pivot's plane. Its x relative to the pivot picks the side:
                    // with the pivot at x 0, a click landing at x -1.2 chops Left.
                    Vector3 mousePos = Camera.main.ScreenToWorldPoint( new Vector3 ( Input.mousePosition.x, Input.mousePosition.y, _playerPivot.position.z - Camera.main.transform.position.z ) );
                    if ( mousePos.x < _playerPivot.position.x )
                    {
                        DoChop( Direction.Left );
                    }
                    else
                    {
                        DoChop( Direction.Right );
                    }
                }
                else
                if
                (
                    Input.GetKeyDown( KeyCode.LeftArrow )
                    ||
                    Input.GetKeyDown( KeyCode.RightArrow )
                )
                {
                    // If both arrows go down in the same frame, Left wins.
                    DoChop( Input.GetKeyDown( KeyCode.LeftArrow ) ? Direction.Left : Direction.Right );
                }
            }
            else if ( _stunCountdown > 0.0f ) // Update countdown
            {
                // Also reached by the remote player, whose countdown has no input to gate but
                // still decides whether TakeHit restarts the stun.
                _stunCountdown -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Moves the player in local space along the projected rail
        /// </summary>
        /// <param name="inTargetSide"></param>
        private void MoveToSide ( Direction inTargetSide )
        {
            // The art group is placed first and then turned to face the pivot, so it faces the
            // pivot from either side.
            _artGroup.localPosition = inTargetSide == Direction.Left ? _leftSidePos : _rightSidePos;
            _artGroup.LookAt( _playerPivot );
        }

        /// <summary>
        /// Player got interrupted by an obstacle
        /// </summary>
        private void TakeHit()
        {
            // The countdown starts at stunDuration and only falls, so a second hit before any time
            // passes is ignored, while any later hit restarts the full stun.
            if ( _stunCountdown < MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.data.stunDuration )
            {
                _stunCountdown = MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.data.stunDuration;

                _dazedFX.SetActive( true );
                _dazedFX.transform.rotation = Quaternion.identity;

                // One roll chooses both the dazed animation and which impact sound plays, so the
                // two always pair up.
                float randomValue = Random.value;
                _animator.SetTrigger( randomValue < 0.5f ? DAZED_1_TRIGGER : DAZED_2_TRIGGER );

                // Runs on GCR.instance rather than on this component, and switches the effect off
                // after stunDuration, matching the countdown.
                GCR.instance.StartCoroutine( WaitAndDisableStunFX() );

                if ( randomValue < 0.5f ) PVPWoodChopAudio.PlayImpactOpponent();
                else PVPWoodChopAudio.PlayImpactPlayer();
            }
        }

        private System.Collections.IEnumerator WaitAndDisableStunFX ()
        {
            yield return new WaitForSeconds ( MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.data.stunDuration );
            _dazedFX.SetActive( false );
            if ( _gameplayStarted )
            {
                // Idle is set only while gameplay runs, so a stun ending after the game does not
                // overwrite the Celebrate or Fail trigger.
                _animator.SetTrigger( IDLE_TRIGGER );
            }
        }

        /// <summary>
        /// Called when the delayed gameplay countdown has finished.
        /// </summary>
        private void OnGameplayStarted ()
        {
            _gameplayStarted = true;
            _animator.SetTrigger( IDLE_TRIGGER );
        }

        /// <summary>
        /// Called when the gameplay has completed.
        /// </summary>
        private void OnGameplayEnded ()
        {
            _gameplayStarted = false;

            // && binds tighter than ||, so this is true for the local player on SUCCESS, for the
            // remote player on FAILURE, and for both on a TIE. For example, on FAILURE only the
            // opponent celebrates.
            bool inVictory = _isLocal && MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.winCondition == EWinCondition.SUCCESS || !_isLocal && MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.winCondition == EWinCondition.FAILURE || MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.winCondition == EWinCondition.TIE;

            _dazedFX.SetActive( false );
            _animator.SetTrigger( inVictory ? CELEBRATE_TRIGGER : FAIL_TRIGGER );

            // Turns the art group 180 degrees about Y for the end pose, replacing the LookAt
            // rotation set by MoveToSide.
            _artGroup.localRotation = Quaternion.Euler ( 0.0f, 180.0f, 0.0f );
        }

        /// <summary>
        /// Called when the player hit back to Start.  
        /// </summary>
        private void OnReset ()
        {
            // Puts the art group back on the left side and stops input until the next gameplay
            // start.
            MoveToSide( Direction.Left );
            _gameplayStarted = false;
            _animator.SetTrigger( IDLE_TRIGGER );
        }

        /// <summary>
        /// Draws the Gizmo for this script.
        /// </summary>
        private void OnDrawGizmos()
        {
            // Drawing in this object's local space puts the spheres where the side positions sit
            // relative to this transform.
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawSphere( _leftSidePos, 0.5f );
            Gizmos.DrawSphere( _rightSidePos, 0.5f ); 
        }
    }
}
