/*
 * Runs one racer in a PVP horse race: it places the avatar, walks it to the start, then each frame
 * moves it along the track and handles jumps, hurdles, boosts, splash effects and the run-out past
 * the finish. init creates the avatar, which ApproachStart, prepareForStart, BeginRace and the
 * heartbeats then use. Track position is kept in _avatar.x in track units and turned into the
 * transform's local x by updateAvatarX. For the local racer, heartbeat hands off to
 * localRacingHeartbeat, which steers speed itself and messages the server when target speed or
 * acceleration changes. For any other racer it hands off to networkedRacingHeartbeat, which
 * follows values given to receivePositionData. Hurdle contact is counted by the trigger callbacks
 * in hurdlesBeingHit.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using MiniGames.HorseRace;

namespace MiniGames.HorseRacePVP {
	public class HorseRacePVPPlayer : MonoBehaviour {
		const int HURDLE_BUFFER_AMOUNT = 0;

		/// <summary>
		/// Seconds spent inside any hurdle while racing; heartbeat adds to it, and neither reset
		/// nor init clears it.
		/// </summary>
		public float TimeInHurdle;
		/// <summary>
		/// Jump length in seconds; Start replaces it with a balance-chart value, using this as the
		/// default, and the vertical jump tween uses half of it for the rise and half for the fall.
		/// </summary>
		float JUMP_TIMER = 0.73f;
		const float UPDATE_POSITION_TIME = 0.25f;
		private const int SPEED_BOOST_TIMER = 2; // length of the boost in seconds
		/// <summary>
		/// Speeds are in track units per second, and accelerations are per-second rates fed to
		/// MoveTowards. For example, going from MAX_SPEED_FALL 100 back up to MAX_SPEED_RUN 425 at
		/// RUN_ACCELERATION 225 takes about 1.44 s.
		/// </summary>
		const int MAX_SPEED_BOOST = 600;
		const int MAX_SPEED_RUN = 425;
		const int MAX_SPEED_FALL = 100;
		const int MAX_SPEED_FINISH = 200;
		const int BOOST_ACCELERATION = 450;
		const int RUN_ACCELERATION = 225;
		const int SLOWDOWN_ACCELERATION = 650;
		const int STOP_ACCELERATION = 350;

		HorseRacePVPGameManager _game;

		/// <summary>
		/// Holds the racer's track position (x) and the spawned avatar; x is in track units, not
		/// world units.
		/// </summary>
		public class AvatarScreen {
			public float x;
			public float y;
			// Avatar
			public bool _bInSplashVolume = false;
			public ActorBase avatar;
			/// <summary>
			/// Records whether the racer is inside a splash, and turns the given effect object on
			/// or off only when one is passed.
			/// </summary>
			public void toggleSplash(bool on, GameObject type = null) {
				_bInSplashVolume = on;
				if(type) {
					CoreSharedUtils.SetActive(type, on);
				}
			}

			public void destroy() {
				if(avatar != null) {
					UnityEngine.Object.Destroy(avatar);
					avatar = null;
				}
			}
		}
		public AvatarScreen _avatar;
		public AvatarInfo _avInfo;
		public List<ClothingInfo> _avAccessories = new List<ClothingInfo>();

		/// <summary>
		/// Seconds left in the current jump; above zero counts as airborne for the hurdle, splash
		/// and gem checks.
		/// </summary>
		float _jumpingTimer = 0f;

		/// <summary>
		/// Peak local height of the jump tween; a perfect jump needs at least 98% of it.
		/// </summary>
		[SerializeField]
		private float _extraJumpHeight = 1f;
		public int _pId;
		public int _sfsId;
		public int _trackLane;

		bool _localPlayer = false;
		
		/// <summary>
		/// Distance moved in the latest frame, not a running total.
		/// </summary>
		public float _trackX;

		float _startX;
		float _introSpeed;

		float _speedX;

		float _targetSpeed;
		float _acc;

		/// <summary>
		/// Values from the previous frame; the local racer sends a position message only when these
		/// differ from the current ones.
		/// </summary>
		float _lastFrameTargetSpeed;
		float _lastFrameAcc;

		/// <summary>
		/// Target speed and acceleration last taken from the server for a remote racer.
		/// </summary>
		float _serverTargetSpeed = 0;
		float _serverAcc = 0;

		bool _forceSendPOS = false;

		/// <summary>
		/// For a remote racer, the server-based estimate that the displayed position is pulled
		/// toward.
		/// </summary>
		float _serverPositionX = 0f; // the position the server thinks the player is

		[SerializeField]
		private BoxCollider _collider;

		public enum RaceCompleteState {
			Racing,
			CrossedFinish,
			ReachedTrackEnd
		}
		private RaceCompleteState _raceCompleteState;

		public int _finishPlace = 0;
		
		public string _name;
		public string _username;
		public int _avInvId;
		/// <summary>
		/// True while the racer overlaps at least one hurdle trigger; overlaps are counted, so
		/// leaving one of two hurdles keeps it true.
		/// </summary>
		public bool IsInHurdle {
			get {
				return hurdlesBeingHit > 0;
			}
		}

		float _speedBoostTimer = 0f;

		[SerializeField]
		private GameObject _boost;
		[SerializeField]
		private GameObject _emoteBubble;
		[SerializeField]
		private GameObject _playerIndicator;

		public int _gemsEarnedThisRound;
		public int _totalGems;

		public int _boostsAvailable;

		public bool avatarCreated = false;

		public bool hasReachedStart;

		public bool isReset;

		public int hurdlesBeingHit;

		HorseRacePVPHurdle _currentHurdle;
		HorseRacePVPHurdle.HurdleType _currentHurdleType;
		HorseRacePVPGemJumpPickup _currentGemPickup;

		/// <summary>
		/// Set in mid-air over a hurdle centre; credited only after landing, and lost if the
		/// landing is still inside a hurdle.
		/// </summary>
		bool _hasPerfectJump;

		/// <summary>
		/// Cleared the first time localRacingHeartbeat sees the target speed at fall speed; read by
		/// HadPerfectRound.
		/// </summary>
		bool _noHurdlesHit = true;

		/// <summary>
		/// Splash effects indexed by hurdle type through EnumListAttribute.EnumValueToIndex.
		/// </summary>
		[SerializeField]
		[EnumListAttribute(typeof(HorseRacePVPHurdle.HurdleType), 0.35f)]
		private System.Collections.Generic.List<UnityEngine.GameObject> _hurdleFX = new System.Collections.Generic.List<UnityEngine.GameObject>();

		/// <summary>
		/// Slots: 0 left foot, 1 right foot, 2 left hand, 3 right hand.
		/// </summary>
		private ParticleSystem[] _footFX = new ParticleSystem[4];

		[SerializeField]
		private ParticleSystem _grassFootstep;

		[SerializeField]
		private ParticleSystem _dirtFootstep;

		[SerializeField]
		private ParticleSystem _badlandFootstep;

		private string triggerWalkToIdle = "WalkToIdle";
		private string triggerIdleToRun = "IdleToRun";
		private string triggerRunToJump = "RunToJump";
		private string triggerRunToDance = "RunToDance";
		private string triggerIdleToHop = "IdleToHop";
		private string triggerDanceToWalk = "DanceToWalk";

		private int _perfectJumpCount;
		public int PerfectJumpCount {
			get {
				return _perfectJumpCount;
			}
		}

		void Start() {
			_game = HorseRacePVPGameManager.instance;
			JUMP_TIMER = MiniGameBalanceChartData.GetFloatWithDefID("30134", JUMP_TIMER);
			_boostsAvailable = 3;
		}

		// assumes this player's avatar (HorseRacePVPPlayer._avatar) has been created
		public void prepareForStart(int startX) {
			if(_avatar != null && _avatar.avatar) {
				CoreSharedUtils.SetActive(_avatar.avatar.gameObject, true);
			}
			_startX = startX;
			_raceCompleteState = RaceCompleteState.Racing;
			_jumpingTimer = 0f;
			_speedX = 0f;
			_serverPositionX = _startX;
			// The avatar starts 800 units behind zero so heartbeatIntro can walk it up to _startX.
			// With _startX 0 and the slowest intro speed of 85 units/s, that walk takes about 9.4
			// s.
			_avatar.x = -800;
			updateAvatarX();
			// Intro speed is 20% to 40% of run speed, so 85 to 170 units per second.
			_introSpeed = (.2f + UnityEngine.Random.value * 0.2f) * MAX_SPEED_RUN; 
			
			// reset boosts
			_boostsAvailable = 3;
			_speedBoostTimer = 0f;

			if(_avatar.avatar) {
				_avatar.avatar.Mesh.SetAnimationTrigger(triggerDanceToWalk);
			}
		}

		/// <summary>
		/// Restarts the track reference from wherever the intro left the avatar, so percentComplete
		/// and the finish checks measure from this point. The server values are set as well, so a
		/// remote racer runs at run speed until its first position message.
		/// </summary>
		public void BeginRace() {
			_avatar.avatar.Mesh.SetAnimationTrigger(triggerIdleToRun);
			_targetSpeed = MAX_SPEED_RUN;
			_acc = RUN_ACCELERATION;
			_serverTargetSpeed = MAX_SPEED_RUN;
			_serverAcc = RUN_ACCELERATION;
			_serverPositionX = _avatar.x;
			_startX = _avatar.x;
		}

		/// <summary>
		/// Fraction of the track covered; for example, 500 units past the start on a 2000-unit
		/// track gives 0.25. Once the racer has crossed the finish it stays at 1.
		/// </summary>
		public float percentComplete() {
			if(_raceCompleteState != RaceCompleteState.Racing) {
				return 1.0f;
			}
			return (_avatar.x - _startX) / _game._trackLength;
		}

		/// <summary>
		/// Clears per-round values and starts avatar creation; AvatarCreateDone finishes the setup
		/// when the avatar is ready. Position is taken from _serverPositionX.
		/// </summary>
		public void init(int trackLane) {
			if(_avatar == null) {
				_avatar = new AvatarScreen();
			}
			if(_game == null) {
				_game = HorseRacePVPGameManager.instance;
			}
			_trackX = 0f; // this and speed should be reset per round
			_speedX = 0f;
			_jumpingTimer = 0f;
			_trackLane = trackLane;
			_avatar.x = _serverPositionX;
			_totalGems = 0;
			_gemsEarnedThisRound = 0;

		_avatar.avatar = AvatarManager.CreateAvatarNow("29496", _avInfo, new Vector3(-100f, 0, 0), Quaternion.identity, AvatarCreateDone);
		_avatar.avatar.overrideAccessories = _avAccessories;
		}

		/// <summary>
		/// Puts the racer back to round-start values without creating a new avatar. It sets
		/// isReset, which makes ApproachStart play the dance-to-walk trigger.
		/// </summary>
		public void reset() {
			if(_avatar == null) {
				_avatar = new AvatarScreen();
			}
			_avatar.x = 0;
			_serverPositionX = 0f;
			_trackX = 0; // this and speed should be reset per round
			_speedX = 0;
			_jumpingTimer = 0;
			_avatar.x = 0;
			_totalGems = 0;
			_gemsEarnedThisRound = 0;

			_raceCompleteState = RaceCompleteState.Racing;
			
			_boostsAvailable = 3;
			_speedBoostTimer = 0f;
			hurdlesBeingHit = 0;

			avatarCreated = true;
			hasReachedStart = false;
			isReset = true;
			_noHurdlesHit = true;

			_currentHurdle = null;
			_currentGemPickup = null;

			_gemsEarnedThisRound = 0; 
			_perfectJumpCount = 0;
		}

		public void SetIsLocal(bool inIsLocal) {
			_localPlayer = inIsLocal;
		}

		/// <summary>
		/// Writes _name into the avatar info and reads it back, scales the avatar up, and shows the
		/// indicator only on the manager's Player.
		/// </summary>
		void AvatarCreateDone(ActorInfo inInfo) {
			_avatar.avatar.info.LocalizedName = _name;
			_name = _avatar.avatar.info.LocalizedName;
			_avatar.avatar.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
			
			if(_game.Player == this) {
				_playerIndicator.gameObject.SetActive(true);
			} 

			avatarCreated = true;
		}

		/// <summary>
		/// Uses the lane index to pick the start marker, parents the avatar under this object and
		/// this object under the player layer, then snaps to the marker. It then tweens to local x
		/// 0 over 3 s; when the tween ends, it sets hasReachedStart, switches to idle and notifies
		/// the manager.
		/// </summary>
		public void ApproachStart() {
			Transform playerStart = _game.playerPositions.transform.GetChild(_trackLane);

			_avatar.avatar.transform.parent = this.transform;
			this.transform.parent = _game._layerPlayer.transform;	

			this.transform.position = playerStart.position;
			this.transform.localRotation = playerStart.localRotation;
			_avatar.avatar.transform.localPosition = Vector3.zero;

			if(isReset) {
				_avatar.avatar.Mesh.SetAnimationTrigger(triggerDanceToWalk);
			}

			// Passing -1 as the new duration keeps the 3 s length.
			this.transform.DOLocalMoveX(0, 3.0f).ChangeStartValue(playerStart.position, -1).SetEase(Ease.Linear).OnComplete(() => {
				hasReachedStart = true;
				_avatar.avatar.Mesh.SetAnimationTrigger(triggerWalkToIdle);
				_game.OnPlayerReachedStart();
			});
		}

		/// <summary>
		/// Level 0 uses grass, 1 uses dirt and any other value uses badland. Earlier instances are
		/// destroyed first, so a null prefab leaves the racer with no foot effects.
		/// </summary>
		public void SetupFootFX(int inLevelIndex) {
			ParticleSystem fx;

			if(inLevelIndex == 0) {
				fx = _grassFootstep;
			} else if(inLevelIndex == 1) {
				fx = _dirtFootstep;
			} else {
				fx = _badlandFootstep;
			}

			foreach(ParticleSystem psys in _footFX) {
				if(psys != null) {
					Destroy(psys.gameObject);
				}
			}

			if(fx != null) {
				Transform fxTransform;
				ParticleSystem footfxI;

				footfxI = ((ParticleSystem)Instantiate(fx));
				fxTransform = _avatar.avatar.Mesh.ActorMesh_FootFX.FindFXNodeTransformOnMesh(ActorMeshFootFXNode.LFoot_FX_Attach);
				footfxI.transform.SetParent(fxTransform, false);
				_footFX[0] = footfxI;

				footfxI = ((ParticleSystem)Instantiate(fx));
				fxTransform = _avatar.avatar.Mesh.ActorMesh_FootFX.FindFXNodeTransformOnMesh(ActorMeshFootFXNode.LHand_FX_Attach);
				footfxI.transform.SetParent(fxTransform, false);
				_footFX[2] = footfxI;

				footfxI =  ((ParticleSystem)Instantiate(fx));
				fxTransform = _avatar.avatar.Mesh.ActorMesh_FootFX.FindFXNodeTransformOnMesh(ActorMeshFootFXNode.RFoot_FX_Attach);
				footfxI.transform.SetParent(fxTransform, false);
				_footFX[1] = footfxI;

				footfxI = ((ParticleSystem)Instantiate(fx));
				fxTransform = _avatar.avatar.Mesh.ActorMesh_FootFX.FindFXNodeTransformOnMesh(ActorMeshFootFXNode.RHand_FX_Attach);
				footfxI.transform.SetParent(fxTransform, false);
				_footFX[3] = footfxI;
			}
		}

		/// <summary>
		/// Only a change of target speed or acceleration resets the estimate, to average velocity
		/// times race time plus start. For example, 300 units/s after 10 s from start 0 gives 3000.
		/// Between changes, networkedRacingHeartbeat moves the estimate forward itself.
		/// </summary>
		public void receivePositionData( float avgVel, float targetSpeed, float acc ) {
			if(targetSpeed != _serverTargetSpeed || acc != _serverAcc) { // only update server acceleration target speed when we switch between speeds.
				_serverPositionX = avgVel * _game.RaceTime + _startX;
				_serverTargetSpeed = targetSpeed;
				_serverAcc = acc;
			}
		}

		/// <summary>
		/// Counts the jump down. On landing it ends the jump, and if the racer is still inside a
		/// hurdle it falls and loses any pending perfect jump.
		/// </summary>
		public void updateJumptimer(float frameTime) {
			if(_jumpingTimer > 0) {
				_jumpingTimer -= frameTime;
				if(_jumpingTimer <= 0) {
					cancelJump();

					if(IsInHurdle) {
						handleFall();
						_hasPerfectJump = false;
					}
				}
			}
		}

		/// <summary>
		/// During the race, a local racer that is grounded in a hurdle without a boost is clamped
		/// straight to fall speed instead of easing down.
		/// </summary>
		public void cancelJump() {
			_jumpingTimer = 0;

			if(_game.State == HorseRacePVPGameManager.GameState.RACING) {
				if(IsInHurdle && _speedBoostTimer <= 0f) {
					// if the boost is running and we're in a hurdle, don't slow down.
					if(_speedX > MAX_SPEED_FALL && _localPlayer) { // if below max fall
						_speedX = MAX_SPEED_FALL;
					}
				}
			}
		}
        
        /// <summary>
        /// A gem is looked for on the collider itself and a hurdle on its parent; a gem takes
        /// precedence. Touching a hurdle while not jumping makes the racer fall.
        /// </summary>
        void OnTriggerEnter(Collider other) {
			if(other.transform.parent != null) {
				var gemPickup = other.transform.GetComponent<HorseRacePVPGemJumpPickup>();
				var hurdle = other.transform.parent.GetComponent<HorseRacePVPHurdle>();
				if (gemPickup != null) {
					_currentGemPickup = gemPickup;
				}
				else if (hurdle != null) {
					_currentHurdle = hurdle;
					_currentHurdleType = hurdle.type;
					hurdlesBeingHit++;
					
					if(_jumpingTimer <= 0f) { // if we're not jumping on contact, stumble!
						handleFall();
					}
				}
			}
        }
		
		/// <summary>
		/// Undoes the enter bookkeeping; the current hurdle is cleared only if it is the one being
		/// left.
		/// </summary>
		void OnTriggerExit(Collider other) {
			if(other.transform.parent != null) {
				var gemPickup = other.transform.GetComponent<HorseRacePVPGemJumpPickup>();
				var hurdle = other.transform.parent.GetComponent<HorseRacePVPHurdle>();
				
				if (gemPickup != null) {
					_currentGemPickup = null;
				}
				else if(hurdle != null) {
					if(hurdle == _currentHurdle) {
						_currentHurdle = null;
					}
					hurdlesBeingHit--;
				}
			}
		}

		/// intro start
		public bool heartbeatIntro(float frameTime) {
			// Walks the avatar toward _startX at intro speed. It returns true once the avatar is
			// there, and false while no AvatarScreen exists.
			if(_avatar != null) {
				updateJumptimer(frameTime);

				if(_avatar.x < _startX) {
					float distance = _introSpeed * frameTime;
					_avatar.x += distance;
					
					// Snapping to _startX exactly makes the equality test below succeed.
					if(_avatar.x >= _startX) {
						_avatar.x = _startX;
						_avatar.avatar.Mesh.SetAnimationTrigger(triggerWalkToIdle);
					}
					updateAvatarX();
				}

				return _avatar.x == _startX;
			}

			return false;
		}
		/// <summary>
		/// Converts track units to local units at 0.025, so run speed 425 becomes 10.625 local
		/// units per second.
		/// </summary>
		private void updateAvatarX() {
			if(_avatar.avatar) {
				Vector3 avatarPos = transform.localPosition;
				avatarPos.x = _avatar.x * 0.025f;
				transform.localPosition = avatarPos;
			}
		}
		/// intro end
		public void heartbeat(float frameTime) {
			if(this != _game.Player) {
				CheckIsVisible();
			}
			// updateJumptimer runs first so that landing inside a hurdle cancels _hasPerfectJump
			// before it could be credited below.
			if(_raceCompleteState == RaceCompleteState.Racing) {
				updateJumptimer(frameTime);

				if(_jumpingTimer <= 0f) {
					if(_hasPerfectJump) {
						_game.OnPlayerPerfectJump();
						_hasPerfectJump = false;
						_perfectJumpCount++;
					}
				}

				if(IsInHurdle) { 
					TimeInHurdle += frameTime;
				}

				// When the boost runs out, the target drops to fall speed if the racer is grounded
				// in a hurdle, and to run speed otherwise.
				if(_speedBoostTimer > 0f) {
					_speedBoostTimer -= frameTime;
					if(_speedBoostTimer <= 0f) {
						_speedBoostTimer = 0f;
						CoreSharedUtils.SetActive(_boost, false);
						if(IsInHurdle && _jumpingTimer <= 0f) {
							_targetSpeed = MAX_SPEED_FALL;
						} else {
							_targetSpeed = MAX_SPEED_RUN;
						}
					}
				}

				if(_localPlayer) {
					localRacingHeartbeat(frameTime);
				} else {
					networkedRacingHeartbeat(frameTime);
				}
				updateAvatarX();
				
				// splash
				
				GameObject splashFX = null;
				// A splash effect is chosen only while the racer is grounded inside a hurdle.
				if(_jumpingTimer <= 0 && _raceCompleteState == RaceCompleteState.Racing && IsInHurdle) {
					int hurdleTypeIdx = EnumListAttribute.EnumValueToIndex(_currentHurdleType);
					splashFX = _hurdleFX[hurdleTypeIdx];
				}
				
				// Leaving the splash restores boost or run target speed once, because
				// _bInSplashVolume guards it.
				if(splashFX == null) {
					if(_avatar._bInSplashVolume) {
						_targetSpeed = (_speedBoostTimer > 0f) ? MAX_SPEED_BOOST : MAX_SPEED_RUN;
						_avatar.toggleSplash(false);
						hideSplashFX();
					}
				} else if(!_avatar._bInSplashVolume) {
					_avatar.toggleSplash(true, splashFX);

					Vector3 worldPosition = Vector3.zero;
					if(_avatar.avatar != null) {
						worldPosition = transform.position;
					}
					HorseRacePVPAudio.PlayObstacleSound(_currentHurdleType, worldPosition);
				}
			}
			else if(_raceCompleteState == RaceCompleteState.CrossedFinish) {
				// Run-out target is 400 past the finish line, plus 150 on odd lanes; for example,
				// FinishLineX 5000 on lane 3 gives 5550. At 200 units per second the avatar then
				// stops there and dances.
				float posx = _game.FinishLineX + 400 + 150 * (_trackLane % 2);
				float distance = MAX_SPEED_FINISH * frameTime;
				_trackX = distance;
				_avatar.x += _trackX;
				if(_avatar.x >= posx) {
					_avatar.x = posx;
					_raceCompleteState = RaceCompleteState.ReachedTrackEnd;
					_avatar.avatar.Mesh.SetAnimationTrigger(triggerRunToDance);
				}
				updateAvatarX();
			}
		}

		private void hideSplashFX() {
			foreach(GameObject fx in _hurdleFX) {
				fx.SetActive(false);
			}
		}

		/// <summary>
		/// A gem is collected while overlapping it at local height 0.1 or more. A perfect jump
		/// needs the avatar within 0.1 world units of the hurdle centre and at 98% or more of the
		/// jump height.
		/// </summary>
		public void localRacingHeartbeat(float frameTime) {
			if(_currentGemPickup != null) {
				if(_avatar.avatar.transform.localPosition.y >= 0.1f) {
					_currentGemPickup.Collect();
				}
			}
			
			if(_hasPerfectJump == false && _currentHurdle != null) {
				if(Mathf.Abs(_currentHurdle.HurdleCenter.position.x - _avatar.avatar.transform.position.x) < 0.1f) {
					if(_avatar.avatar.transform.localPosition.y >= _extraJumpHeight * 0.98f) {
						_hasPerfectJump = true;
					}
				}
			}
			
			// catching back up after a stumble
			if(_speedX < _targetSpeed) {
				if(_speedBoostTimer > 0f) {
					_acc = BOOST_ACCELERATION;
				} else {
					_acc = RUN_ACCELERATION;
				}
			// decelerate faster than accelerate
			} else if(_speedX > _targetSpeed) {
				_acc = SLOWDOWN_ACCELERATION;
			}

			if(_noHurdlesHit == true && _targetSpeed == MAX_SPEED_FALL) {
				_noHurdlesHit = false;
			}
			
			// Speed eases toward the target, and the frame's step is added to the track position.
			_speedX = Mathf.MoveTowards(_speedX, _targetSpeed, _acc * frameTime);
			float singleStep = _speedX * frameTime;
			_trackX = singleStep;
			_avatar.x += _trackX;

			// Finishing forces one more position message and notifies the manager.
			if(_raceCompleteState == RaceCompleteState.Racing && _avatar.x - _startX > _game.FinishLineX) {
				_raceCompleteState = RaceCompleteState.CrossedFinish;
				_forceSendPOS = true;
				_game.OnPlayerFinished(this);
				CoreSharedUtils.SetActive(_boost, false);
			}

			// if _forceSendPOS is true, the position has to be sent regardless of speed changes.
			if(_game.Player == this) {
				// Sends the average velocity since start with the target speed and acceleration,
				// formatted with the invariant culture. Because it is sent only on change or when
				// forced, receivePositionData on the other side sees a change each time.
				if(_forceSendPOS || _lastFrameAcc != _acc || _lastFrameTargetSpeed != _targetSpeed) {
					this._game.messageServer(new string[4] {"position", ((_avatar.x - _startX) / _game.RaceTime).ToString(System.Globalization.CultureInfo.InvariantCulture), _targetSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture), _acc.ToString(System.Globalization.CultureInfo.InvariantCulture)});
				}
			}
			
			_lastFrameAcc = _acc;
			_lastFrameTargetSpeed = _targetSpeed;
			_forceSendPOS = false;
		}

		// we move towards the server position and keep our speed equal to the server speed
		public void networkedRacingHeartbeat(float frameTime) {
				// The estimate and the displayed position advance at the same speed. The display
				// is then pulled toward the estimate by up to a quarter of the speed: at 400
				// units/s it corrects up to 100 units/s.
				_speedX = Mathf.MoveTowards(_speedX, _serverTargetSpeed, _serverAcc * frameTime);
				_serverPositionX += _speedX * frameTime;
				_avatar.x += _speedX * frameTime;
			
				_avatar.x = Mathf.MoveTowards(_avatar.x, _serverPositionX, (_speedX / 4) * frameTime);
				
				_lastFrameAcc = _serverAcc;
				_lastFrameTargetSpeed = _serverTargetSpeed;
				
				if(_raceCompleteState == RaceCompleteState.Racing && _avatar.x - _startX > _game.FinishLineX) {
					_raceCompleteState = RaceCompleteState.CrossedFinish;
					CoreSharedUtils.SetActive(_boost, false);
					_game.OnPlayerFinished(this);
				}
		}

		/// <summary>
		/// The local racer and on-screen opponents show the bubble. Off-screen opponents instead
		/// show a left or right UI emote, chosen by world x relative to the local racer.
		/// </summary>
		public void showEmote(int type) {
			if(this == _game.Player || _isVisible) {
				if(_emoteBubble != null) {
					HorseRaceEmote emote = _emoteBubble.transform.GetComponent<HorseRaceEmote>();
					if(emote != null) {
						emote.Activate(type); 
					}
				}
			} else if(this != _game.Player) {
				if(_avatar.avatar.transform.position.x < _game.Player._avatar.avatar.transform.position.x) {
					_game.uiManager.showOpponentEmoteLeft(type);
				} else {
					_game.uiManager.showOpponentEmoteRight(type);
				}
			}
		}

		/// <summary>
		/// The whine plays only within 350 track units of the local racer and when not boosting. A
		/// fall always ends the jump, but a boost keeps its target speed.
		/// </summary>
		void handleFall() {
			// a certain distance between players
			if(Mathf.Abs(_avatar.x - _game.Player._avatar.x) < 350 && _speedBoostTimer <= 0f) {
				Vector3 worldPosition = Vector3.zero;
				if(_avatar.avatar != null) {
					worldPosition = transform.position;
				}
				HorseRacePVPAudio.PlayHorseWhine(worldPosition);
			}

			_jumpingTimer = 0;

			if(_speedBoostTimer <= 0f) {
				_targetSpeed = MAX_SPEED_FALL;
			}
		}

		/// <summary>
		/// Network boosts skip the checks. A local boost needs no active boost, racing state and a
		/// boost left. Both spend a boost and set a 2 s target of 600; toggling the TweenColor
		/// restarts its animation.
		/// </summary>
		public bool boost(bool fromNetwork) {
			if(_avatar != null) {
				if(fromNetwork || (_speedBoostTimer <= 0f && _raceCompleteState == RaceCompleteState.Racing && _boostsAvailable > 0)) {
					// proceed if (local OR client racing close enough)
					if(_localPlayer || Mathf.Abs(_avatar.x - _game.Player._avatar.x) < 350) {
						Vector3 worldPosition = Vector3.zero;
						if(_avatar.avatar != null) {
							worldPosition = transform.position;
						}
						HorseRacePVPAudio.PlayHorseTurbo(worldPosition);
					}

					_boostsAvailable--;

					_speedBoostTimer = SPEED_BOOST_TIMER;

					CoreSharedUtils.SetActive(_boost, true);

					TweenColor twcInst = _boost.transform.GetChild(0).gameObject.GetComponent<TweenColor>();
					twcInst.enabled = false;
					twcInst.enabled = true;
					twcInst.ResetToBeginning();
					
					_targetSpeed = MAX_SPEED_BOOST;

					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// A local jump is allowed once the current jump is within one fixed step of ending,
		/// outside a splash, and outside hurdles unless boosting. Network jumps skip these checks.
		/// </summary>
		public bool jump(bool fromNetwork) {
			if(_raceCompleteState == RaceCompleteState.Racing) {
				if(((_jumpingTimer <= Time.fixedDeltaTime) && (false == _avatar._bInSplashVolume && (!IsInHurdle || _speedBoostTimer > 0))) || fromNetwork) {
					
					if(_localPlayer || Mathf.Abs(_avatar.x - _game.Player._avatar.x) < 350) {
						HorseRacePVPAudio.PlayHorseJump(this.transform.position);
					}

					bool doJump = false;
					// Before the race only the hop animation plays, with no height tween.
					if(_game.State < HorseRacePVPGameManager.GameState.RACING) {
						doJump = _avatar.avatar.Mesh.SetAnimationTrigger(triggerIdleToHop);
					} else {
						if(fromNetwork) {
							Debug.Log("Jumping From Sever!!!");
						}
						
						doJump = _avatar.avatar.Mesh.SetAnimationTrigger(triggerRunToJump);

						// Old tweens are killed and the height reset so a new jump always starts
						// from the ground; two yoyo loops of half JUMP_TIMER each give one full
						// jump.
						_avatar.avatar.transform.DOKill();
						_avatar.avatar.transform.localPosition = Vector3.zero;
						_avatar.avatar.transform.DOLocalMoveY(_extraJumpHeight, JUMP_TIMER/2).SetLoops(2, LoopType.Yoyo).SetEase( Ease.OutQuad );

					}
					// The timer starts only if the animator accepted the trigger, and only locally
					// started jumps force a position message.
					if(doJump) {
						_jumpingTimer = JUMP_TIMER;
						_forceSendPOS = true && !fromNetwork;
					}
					return doJump;
				}
			}
			return false;
		}

		[SerializeField]
		private bool _isVisible = true;
		
		/// <summary>
		/// Tests the collider bounds against the main camera's frustum and reacts only when the
		/// result changes.
		/// </summary>
		private void CheckIsVisible()
		{
			bool isVisible = GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(Camera.main), _collider.bounds);
			if(isVisible && _isVisible == false)
			{
				onBecameVisible();
			}
			else if(isVisible == false && _isVisible)
			{
				onBecameInvisible();
			}
		}

		/// <summary>
		/// Only opponents change the flag and notify the manager.
		/// </summary>
		private void onBecameVisible()
		{
			if(_game != null && this != _game.Player)
			{
				_isVisible = true;
				_game.OnOpponentVisible(true);
			}
		}

		void onBecameInvisible()
		{
			if(_game != null && this != _game.Player)
			{
				_isVisible = false;
				_game.OnOpponentVisible(false);
			}
		}

		/// <summary>
		/// Needs no fall all round, all three boosts used, and none still running.
		/// </summary>
		public bool HadPerfectRound() {
			return _noHurdlesHit && _boostsAvailable == 0 && _speedBoostTimer <= 0f;
		}
	}
}
