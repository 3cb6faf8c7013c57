/*
 * Drives one horse in the horse-race minigame: it creates and dresses the horse avatar, walks it
 * to the start line, then moves it along the track each frame and reacts to hurdles, boosts, jumps
 * and the finish. Local horses, both the user's and AI, integrate their own speed and send
 * throttled position messages to the server. Remote horses extrapolate the last received position
 * and velocity and ease the avatar toward it. The game manager calls the setup method, init,
 * prepareForStart, heartbeatIntro each frame until it returns true, then start and heartbeat each
 * frame, and remove at the end. All of them share the manager's hurdle list, track length and
 * layers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.HorseRace
{

  public class HorseRacePlayer
  {
    private float JUMP_TIMER = 0.73f;     // time in seconds while player is showing the "jump" animation; matching the animation timing
    const int HURDLE_BUFFER_AMOUNT = 0;
    /// <summary>
    /// Used three ways: as the interval between position messages, as the fraction of the remaining
    /// gap a remote avatar closes each frame, and as the shortest delay between AI hops at the
    /// start line.
    /// </summary>
    const float UPDATE_POSITION_TIME = 0.25f;
    const int SPEED_BOOST_TIMER = 2;
    /// <summary>
    /// Speeds and accelerations are in track units per second. From rest at RUN_ACCELERATION,
    /// reaching MAX_SPEED_RUN takes 425 / 225 ≈ 1.9 s.
    /// </summary>
    const int MAX_SPEED_BOOST = 600;
    const int MAX_SPEED_RUN = 425;
    const int MAX_SPEED_FALL = 100;
    const int MAX_SPEED_FINISH = 200;
    const int BOOST_ACCELERATION = 450;
    const int RUN_ACCELERATION = 225;
    const int SLOWDOWN_ACCELERATION = 650;
    const int STOP_ACCELERATION = 350;

    const int ANIM_JUMP_IN = 35;
    const int ANIM_IDLE_EAST = 37;

    const int RACE_STATE_RACING = 0;
    const int RACE_STATE_FINISHING = 1;
    const int RACE_STATE_FINISHED = 2;

    const int POSITION_STATE_RUNNING = 0;
    const int POSITION_STATE_JUMPING = 1;
    const int POSITION_STATE_FINISHING = 3;
    const int POSITION_STATE_FINISHED = 4;

    const int HURDLE_TYPE_WEEDS = 0;
    const int HURDLE_TYPE_MUD = 1;
    const int HURDLE_TYPE_WATER = 2;
    const int HURDLE_TYPE_HAY = 3;
    const int HURDLE_TYPE_ICE = 4;
    const int HURDLE_TYPE_FOG = 5;

    const string HORSE_CHARACTER_DEFID = "28527";
    const string HORSE_ACTOR_DEFID = "29496";
    const string COMMAND_POSITION = "pos";
    const float AVATAR_SCALE = 1.25f;
    /// <summary>
    /// Converts track units to the avatar's local position. A track x of 1000 becomes a local x of
    /// 25.
    /// </summary>
    const float WORLD_SPACE_SCALE = 0.025f;
    const int EMOTE_TYPE_COUNT = 6;
    /// <summary>
    /// An AI emote is followed by another after 5 + Random.Range(0, 4) seconds, so 5 to 8 whole
    /// seconds.
    /// </summary>
    const int AI_EMOTE_DELAY_MIN = 5;
    const int AI_EMOTE_DELAY_VARIANCE = 4;
    const float BASE_AI_VIEW_DISTANCE = 100f;
    const float EMOTE_SPAWN_CHANCE = 0.25f;
    const float EXPRESSION_RANGE = 2f;
    /// <summary>
    /// Jump, fall, boost and emote sounds play for non-user horses only within this track distance
    /// of the user's own horse.
    /// </summary>
    const float HORSE_SOUND_DISTANCE = 350f;
    const int STANDING_INDEX = 0;
    const int MAX_PERCENTAGE = 100;

    private HorseRaceGameManager _theGame;
    public AvatarScreen _avatar;
    private AvatarScreen _replacedAvatar;
    private float _jumpingTimer;
    public int _pId;                    // the player's id in this game
    public int _sfsId;                  // the player's user id on the server

    public int _trackLane;          // which track lane are they in
    private bool _localPlayer;
    /// <summary>
    /// Holds the distance moved in the last local frame, not a position; only heartbeat and
    /// replacePlayer write it.
    /// </summary>
    public float _trackX;
    private float _startX;
    private float _introSpeed;

    private float _speedX;
    private float _updatePositionTimer;
    /// <summary>
    /// For a remote horse this is the extrapolated server position the avatar eases toward. For a
    /// local horse it only seeds the avatar's x in init.
    /// </summary>
    private float _serverPositionX;
    private float _serverVelocityX;
    /// <summary>
    /// Becomes MAX_SPEED_FALL while the horse stands in a hurdle and MAX_SPEED_RUN again once it
    /// leaves, so it is the target speed heartbeat accelerates toward.
    /// </summary>
    private int _maxRunSpeed = MAX_SPEED_RUN;
    private int _raceCompleteState;
    public int _finishPlace;
    public string _name;
    public string _username;        // server's opinion of username
    public int _avInvId;

    /// <summary>
    /// Index of the first hurdle not yet passed. heartbeat advances it past every hurdle whose
    /// start lies behind the horse.
    /// </summary>
    private int _upcomingHurdleIndex;
    public int _laneMarkerIndex;

    private float _speedBoostTimer;
    public int _boostsAvailable;

    public GameObject _trackLayer;

    private bool _isAI;
    private HorseRaceAIProfile _aiProfile;
    private System.Random _aiRaceRandomizer;
    /// <summary>
    /// 64 pre-rolled yes/no decisions, indexed by hurdle index modulo 64, that say whether the AI
    /// tries to jump a given hurdle.
    /// </summary>
    private bool[] _aiHurdleDecide;
    private float _aiEmoteTimer;
    private float _aiStartLineJumpTimer;
    /// <summary>
    /// Track x at which the AI fires its next boost. It is rolled in start and pushed further ahead
    /// each time a boost ends.
    /// </summary>
    public int _aiNextBoostUseX;
    private GameObject _boost;
    private GameObject _fxGrass;
    private GameObject _fxDirt;
    private GameObject _fxWater;
    private GameObject _fxHay;
    private GameObject _fxMud;

    public int _gemsEarnedThisRound;
    public int _totalGems;

    GameObject emoteBubble;

    public bool avatarCreated;
    private bool hasDanced;

    private const string triggerWalkToIdle = "WalkToIdle";
    private const string triggerIdleToRun = "IdleToRun";
    private const string triggerRunToJump = "RunToJump";
    private const string triggerRunToDance = "RunToDance";
    private const string triggerIdleToHop = "IdleToHop";
    private const string triggerDanceToWalk = "DanceToWalk";


    public HorseRacePlayer()
    {
      _theGame = MiniGameBase<HorseRaceGameManager, HorseDerbyData>.instance;

      // The balance chart value overrides the default jump duration, which falls back to the
      // field's initial value.
      JUMP_TIMER = MiniGameBalanceChartData.GetFloatWithDefID("30134", JUMP_TIMER);
    }

    /// <summary>
    /// Takes over another instance's race state. When that instance's avatar is still parented in
    /// the scene, that avatar is taken as well. The first avatar given up is kept in
    /// _replacedAvatar so prepareForStart can restore it; later ones are destroyed. Both avatars
    /// are hidden and detached, and the incoming one is moved to this lane's z from the lane
    /// markers. The emote and start-line hop timers are reset rather than copied.
    /// </summary>
    public void replacePlayer(HorseRacePlayer player)
    {
      ActorBase newAvatar = null;
      if (player._avatar != null)
      {
        newAvatar = player._avatar.avatar;
      }

      if (newAvatar != null && newAvatar.transform.parent != null)
      {
        // this is a new player and might need to wait for their avatar to download
        newAvatar.transform.parent = null;
        CoreSharedUtils.SetActive(newAvatar.gameObject, false);
        _avatar.avatar.transform.parent = null;
        CoreSharedUtils.SetActive(_avatar.avatar.gameObject, false);
        if (_replacedAvatar == null)
        {
          _replacedAvatar = _avatar;
        }
        else
        {
          _avatar.destroy();
        }
        _avatar = player._avatar;
        UnityEngine.Transform sampleLaneMarkers = _theGame.playerPositions.transform.GetChild(_trackLane);
        Vector3 vec = _avatar.avatar.transform.localPosition;
        vec.z = sampleLaneMarkers.localPosition.z;
        _avatar.avatar.transform.localPosition = vec;
      }
      _laneMarkerIndex = player._laneMarkerIndex;
      _jumpingTimer = player._jumpingTimer;
      _trackX = player._trackX;
      _startX = player._startX;
      _introSpeed = player._introSpeed;
      _speedX = player._speedX;
      _updatePositionTimer = player._updatePositionTimer;
      _serverPositionX = player._serverPositionX;
      _serverVelocityX = player._serverVelocityX;
      _raceCompleteState = player._raceCompleteState;
      _finishPlace = player._finishPlace;
      _upcomingHurdleIndex = player._upcomingHurdleIndex;
      _aiEmoteTimer = 0.0f;
      _aiStartLineJumpTimer = 0.0f;

      _speedBoostTimer = player._speedBoostTimer;
      _boostsAvailable = player._boostsAvailable;
    }

    /// <summary>
    /// Only stores identity and the starting server position. init must be called afterwards to
    /// build the avatar.
    /// </summary>
    public void setupHumanPlayer(int pId, bool isLocal, int posX, string name)
    {
      _name = name;
      _avatar = null;
      _raceCompleteState = RACE_STATE_RACING;
      _pId = pId;
      _serverPositionX = posX;
      _localPlayer = isLocal;
    }

    /// <summary>
    /// Marks the horse as local, so heartbeat runs its own physics for it. setAIRaceRandomizer must
    /// also be called before start, because start and heartbeat draw boost positions from
    /// _aiRaceRandomizer.
    /// </summary>
    public void setupAIPlayer(int randomSeed, int pId, int posX, string name)
    {
      _name = name;
      _isAI = true;
      _avatar = null;
      _raceCompleteState = RACE_STATE_RACING;
      _serverPositionX = posX;
      _localPlayer = true;
      _pId = pId;
      _aiEmoteTimer = 0.0f;
      _aiStartLineJumpTimer = 0.0f;
    }

    /// <summary>
    /// Resets the horse for a new race. If an avatar was swapped in by replacePlayer, that one is
    /// destroyed and the kept original is reattached to the track layer. The avatar is placed at x
    /// = -800, so heartbeatIntro walks it forward until it reaches startX. The intro walking speed
    /// is 0.2 to 0.4 of MAX_SPEED_RUN, which is 85 to 170 units per second.
    /// </summary>
    public void prepareForStart(int startX)
    {
      if (_replacedAvatar != null)
      {
        if (_avatar != null)
        {
          if (_avatar.avatar.transform.parent)
          {
            _avatar.avatar.transform.parent = null;
          }

          _avatar.destroy();
          _avatar = null;
        }
        _avatar = _replacedAvatar;
        _replacedAvatar = null;
        _avatar.avatar.transform.parent = _trackLayer.transform;
      }

      if (_avatar != null && _avatar.avatar)
      {
        CoreSharedUtils.SetActive(_avatar.avatar.gameObject, true);
      }

      _laneMarkerIndex = 0;
      _upcomingHurdleIndex = 0;
      _startX = startX;
      _raceCompleteState = 0;
      _jumpingTimer = 0;
      _speedX = 0;
      _serverPositionX = _startX;
      _serverVelocityX = 0;
      _avatar.x = -800;

      updateAvatarX();
      _introSpeed = (0.2f + Random.value * 0.2f) * MAX_SPEED_RUN;

      _boostsAvailable = 3;
      _speedBoostTimer = 0.0f;

      // A horse that danced at the end of the previous race must be told to leave the dance
      // animation.
      if (_avatar.avatar && hasDanced)
      {
        _avatar.avatar.Mesh.SetAnimationTrigger(triggerDanceToWalk);
      }
    }

    /// <summary>
    /// For an AI, the first boost point is startX plus a seeded random amount below half the track.
    /// With trackLength 2000 and startX 0, the first boost lands somewhere in [0, 1000).
    /// </summary>
    public void start()
    {
      _avatar.avatar.Mesh.SetAnimationTrigger(triggerIdleToRun);

      if (_isAI)
      {
        _aiNextBoostUseX = (int)_startX + _aiRaceRandomizer.Next((int)(_theGame._trackLength / 2));
      }
    }

    /// <summary>
    /// Returns 1 once the horse is finishing or finished. Otherwise it returns the share of the
    /// track covered: startX 0, trackLength 2000 and x 500 give 0.25. During the intro walk x is
    /// below startX, so the value is negative.
    /// </summary>
    public float percentComplete()
    {
      if (_raceCompleteState > 0)
      {
        return 1.0f;
      }

      return (_avatar.x - _startX) / _theGame._trackLength;
    }

    /// <summary>
    /// Polls the manager for an avatar that was loaded asynchronously after init passed the work to
    /// setupNewAvatar. When it is present, the avatar is adopted and the same finishing setup runs
    /// as for an avatar created directly.
    /// </summary>
    public void checkIfAvatarLoaded()
    {
      if (_theGame.miniGameAvatarInfos[_pId].avatar)
      {
        _avatar.avatar = _theGame.miniGameAvatarInfos[_pId].avatar;
        AvatarCreateDone(null);
      }
    }

    /// <summary>
    /// Creates the horse avatar in one of two ways. Local horses, and any horse with a negative
    /// _avInvId, get one immediately, with AvatarCreateDone as the callback. Other horses are
    /// registered in the manager's avatar info table at their lane marker for the manager to load.
    /// Only the user's own horse uses an owned horse look when one exists; every other horse uses
    /// the default look.
    /// </summary>
    public void init(int trackLane)
    {
      if (_avatar == null)
      {
        _avatar = new AvatarScreen();
      }

      _serverVelocityX = 0;
      _trackX = 0;
      _speedX = 0;
      _jumpingTimer = 0;
      _updatePositionTimer = 0;
      _trackLane = trackLane;
      _avatar.x = _serverPositionX;

      _totalGems = 0;
      _gemsEarnedThisRound = 0;

      AvatarInfo avatarInfo = null;
      if (_theGame._myPlayer == this)
      {
        List<AvatarInfo> allAvatars = UserInfo.Me.User.AvatarList;
        foreach (AvatarInfo item in allAvatars)
        {
          if (item.defID == HORSE_CHARACTER_DEFID)
          {
            avatarInfo = item;
            break;
          }
        }
        if (avatarInfo == null)
        {
          avatarInfo = AvatarInfo.CreateDefault(HORSE_CHARACTER_DEFID);
        }
      }
      else
      {
        avatarInfo = AvatarInfo.CreateDefault(HORSE_CHARACTER_DEFID);
      }

      if (_localPlayer || _avInvId < 0)
      {
        _avatar.avatar = AvatarManager.CreateAvatarNow(HORSE_ACTOR_DEFID, avatarInfo, Vector3.zero, Quaternion.identity, new System.Action<ActorInfo>(AvatarCreateDone));
        // Kept hidden until prepareForStart shows it.
        CoreSharedUtils.SetActive(_avatar.avatar.gameObject, false);
      }
      else
      {
        MiniGameBase.MiniGameAvatarInfo info = _theGame.miniGameAvatarInfos[_pId];
        info.userName = _username;
        info.avatarInvId = _avInvId;
        info.avatarTransform = _theGame.playerPositions.transform.GetChild(_trackLane);
        info.avatarActorDefID = HORSE_ACTOR_DEFID;
        _theGame.miniGameAvatarInfos[_pId] = info;
        _theGame.setupNewAvatar(_pId);
      }
    }

    /// <summary>
    /// Completes avatar setup after creation. It sets the display name and scale, then builds a
    /// child FX root rotated -90° on y that holds the emote bubble, the boost effect and the five
    /// splash effects, all starting inactive. Only the user's horse also gets the player indicator.
    /// The avatar is then aligned with its lane marker's z and rotation and reparented under the
    /// player layer. avatarCreated is set last.
    /// </summary>
    private void AvatarCreateDone(ActorInfo inInfo)
    {
      if (_isAI)
      {
        customizeAI();
      }

      _avatar.avatar.info.LocalizedName = _name;
      // Reads the name back, so _name matches what the avatar info actually stored.
      _name = _avatar.avatar.info.LocalizedName;
      _avatar.avatar.transform.localScale = new Vector3(AVATAR_SCALE, AVATAR_SCALE, AVATAR_SCALE);

      GameObject playerFXRoot = new GameObject();
      playerFXRoot.transform.SetParent(_avatar.avatar.transform, false);

      GameObject obj = _theGame.uiManager.obj_playerExpresssionBubble;
      emoteBubble = SharedUtils.Instance(obj, obj.transform.localPosition, obj.transform.localRotation) as GameObject;
      emoteBubble.transform.SetParent(playerFXRoot.transform, false);

      _boost = SharedUtils.Instance(_theGame.boost) as GameObject;
      _boost.transform.SetParent(playerFXRoot.transform, false);

      _fxGrass = SharedUtils.Instance(_theGame.FX_Grass) as GameObject;
      _fxGrass.transform.parent = playerFXRoot.transform;
      _fxGrass.transform.localPosition = _theGame.FX_Grass.transform.localPosition;

      _fxDirt = SharedUtils.Instance(_theGame.FX_Dirt) as GameObject;
      _fxDirt.transform.parent = playerFXRoot.transform;
      _fxDirt.transform.localPosition = _theGame.FX_Dirt.transform.localPosition;

      _fxWater = SharedUtils.Instance(_theGame.FX_Water) as GameObject;
      _fxWater.transform.parent = playerFXRoot.transform;
      _fxWater.transform.localPosition = _theGame.FX_Water.transform.localPosition;

      _fxHay = SharedUtils.Instance(_theGame.FX_Hay) as GameObject;
      _fxHay.transform.parent = playerFXRoot.transform;
      _fxHay.transform.localPosition = _theGame.FX_Hay.transform.localPosition;

      _fxMud = SharedUtils.Instance(_theGame.FX_Mud) as GameObject;
      _fxMud.transform.parent = playerFXRoot.transform;
      _fxMud.transform.localPosition = _theGame.FX_Mud.transform.localPosition;

      Quaternion newRotation = Quaternion.Euler(0, -90, 0);
      playerFXRoot.transform.localRotation = newRotation;

      CoreSharedUtils.SetActive(_boost, false);
      CoreSharedUtils.SetActive(_fxGrass, false);
      CoreSharedUtils.SetActive(_fxDirt, false);
      CoreSharedUtils.SetActive(_fxWater, false);
      CoreSharedUtils.SetActive(_fxHay, false);
      CoreSharedUtils.SetActive(_fxMud, false);
      if (_theGame._myPlayer == this)
      {
        _theGame.playerIndicator.transform.SetParent(playerFXRoot.transform, false);
      }
      UnityEngine.Transform sampleLaneMarkers = _theGame.playerPositions.transform.GetChild(_trackLane);
      Vector3 vec = _avatar.avatar.transform.localPosition;
      vec.z = sampleLaneMarkers.localPosition.z;
      _avatar.avatar.transform.localPosition = vec;
      _avatar.avatar.transform.localRotation = sampleLaneMarkers.localRotation;
      _avatar.avatar.transform.parent = _theGame._layerPlayer.transform;
      avatarCreated = true;
    }

    /// <summary>
    /// Gives the AI horse a random look and 3 to 5 random accessories; Random.Range with ints
    /// excludes its upper bound. Picks are uniform and may repeat. The list is stored as
    /// overrideAccessories and the changes are pushed to the actors.
    /// </summary>
    private void customizeAI()
    {
      AvatarInfo avatarInfo = _avatar.avatar.info as AvatarInfo;
      avatarInfo.SetRandomLook();
      List<ClothingInfo> appliedClothes = new List<ClothingInfo>();
      // Dressed from the player's clothing: none when the player owns none.
      int total = _theGame._avatarAccessories.Count > 0 ? Random.Range(3, 6) : 0;
      for (int i = 0; i < total; i++)
      {
        appliedClothes.Add(_theGame._avatarAccessories[(int)(Random.value * _theGame._avatarAccessories.Count)]);
        avatarInfo.EquipAccessoryWithInfo(appliedClothes[i]);
      }

      _avatar.avatar.overrideAccessories = appliedClothes;
      avatarInfo.ApplyChangesToRegisteredActors();
    }

    /// <summary>
    /// Applies a server update for a remote horse. The jump animation restarts only if no jump is
    /// already running. Entering the finished state triggers the dance only while the game is still
    /// in RACING, and only once because of the state check.
    /// </summary>
    public void receivePositionData(int posX, int velX, int state)
    {
      _serverPositionX = posX;
      _serverVelocityX = velX;
      switch (state)
      {
        case POSITION_STATE_JUMPING:
          if (_jumpingTimer <= 0)
          {
            _avatar.avatar.Mesh.SetAnimationTrigger(triggerRunToJump);
            _jumpingTimer = JUMP_TIMER;
          }
          break;

        case POSITION_STATE_FINISHING:
          _raceCompleteState = RACE_STATE_FINISHING;
          break;

        case POSITION_STATE_FINISHED:
          if (_raceCompleteState != RACE_STATE_FINISHED)
          {
            _raceCompleteState = RACE_STATE_FINISHED;
            if (_theGame._gameState == HorseRaceGameManager.GameState.RACING)
            {
              _avatar.avatar.Mesh.SetAnimationTrigger(triggerRunToDance);
              hasDanced = true;
            }
          }
          break;
      }
    }

    /// <summary>
    /// When the timer runs out, cancelJump decides whether the landing slows the horse.
    /// </summary>
    public void updateJumptimer(float frameTime)
    {
      if (_jumpingTimer > 0)
      {
        _jumpingTimer -= frameTime;
        if (_jumpingTimer <= 0)
        {
          cancelJump();
        }
      }
    }

    public void cancelJump()
    {
      _jumpingTimer = 0;
      // Landing inside a hurdle while racing, not boosting and faster than MAX_SPEED_FALL drops
      // the speed straight to MAX_SPEED_FALL.
      if (_theGame._gameState == HorseRaceGameManager.GameState.RACING && isInHurdle() != null && _speedBoostTimer <= 0 && _speedX > MAX_SPEED_FALL)
      {
        _speedX = MAX_SPEED_FALL;
      }
    }

    /// <summary>
    /// Finds the hurdle the horse is standing in. The last passed hurdle is checked first, because
    /// the horse may still be inside its width after the index has moved on, and then the upcoming
    /// one. Both layers' offsets are divided by WORLD_SPACE_SCALE so positions compare in track
    /// units. The hurdle spans the open range hurdleX to hurdleX + _width, and null is returned
    /// when neither hurdle contains the horse.
    /// </summary>
    private HorseRaceHurdle isInHurdle()
    {
      float hurdleX;
      HorseRaceHurdle hurdle = null;
      float playerPosRelativeToHurdle = _theGame._layerPlayer.transform.localPosition.x / WORLD_SPACE_SCALE + _avatar.x;
      if (_upcomingHurdleIndex > 0)
      {
        hurdleX = _theGame._theHurdles[_upcomingHurdleIndex - 1]._x + _theGame._layerHurdles.transform.localPosition.x / WORLD_SPACE_SCALE;
        if (hurdleX < playerPosRelativeToHurdle && hurdleX + _theGame._theHurdles[_upcomingHurdleIndex - 1]._width > playerPosRelativeToHurdle)
        {
          hurdle = _theGame._theHurdles[_upcomingHurdleIndex - 1];
        }
      }

      if (hurdle == null && _upcomingHurdleIndex < _theGame._theHurdles.Count)
      {
        hurdleX = _theGame._theHurdles[_upcomingHurdleIndex]._x + _theGame._layerHurdles.transform.localPosition.x / WORLD_SPACE_SCALE;
        if (hurdleX < playerPosRelativeToHurdle && hurdleX + _theGame._theHurdles[_upcomingHurdleIndex]._width > playerPosRelativeToHurdle)
        {
          hurdle = _theGame._theHurdles[_upcomingHurdleIndex];
        }
      }
      return hurdle;
    }

    /// <summary>
    /// Runs each frame before the race. It walks the avatar to startX, clamps it there and switches
    /// to idle, and returns true once the avatar sits exactly at startX. An AI horse also hops at
    /// the start line after random pauses of 0.25 to 2.25 s and plays any pending emote. It returns
    /// false until an avatar exists.
    /// </summary>
    public bool heartbeatIntro(float frameTime)
    {
      if (_avatar != null)
      {
        updateJumptimer(frameTime);
        if (_avatar.x < _startX)
        {
          float change = _introSpeed * frameTime;
          _avatar.x += change;
          if (_avatar.x >= _startX)
          {
            _avatar.x = _startX;
            _avatar.avatar.Mesh.SetAnimationTrigger(triggerWalkToIdle);
          }
          updateAvatarX();
        }

        if (_isAI)
        {
          if (_jumpingTimer <= 0.0f)
          {
            if (_aiStartLineJumpTimer > 0.0f)
            {
              _aiStartLineJumpTimer -= frameTime;
              if (_aiStartLineJumpTimer <= 0.0f)
              {
                jump();
              }
            }
            else
            {
              _aiStartLineJumpTimer = Random.value * 2.0f + UPDATE_POSITION_TIME;
            }
          }

          if (_aiEmoteTimer > 0.0f)
          {
            _aiEmoteTimer -= frameTime;
            if (_aiEmoteTimer <= 0.0f)
            {
              showEmote(Random.Range(0, EMOTE_TYPE_COUNT));
            }
          }
        }

        return _avatar.x == _startX;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Only x is written; y and z keep the lane placement set in AvatarCreateDone.
    /// </summary>
    private void updateAvatarX()
    {
      if (_avatar.avatar)
      {
        Vector3 vec = _avatar.avatar.transform.localPosition;
        vec.x = _avatar.x * WORLD_SPACE_SCALE;
        _avatar.avatar.transform.localPosition = vec;
      }
    }

    /// <summary>
    /// Advances one frame. Boost timing comes first, then the local or remote movement branch, and
    /// finally the splash check, which sets _maxRunSpeed for the next frame.
    /// </summary>
    public void heartbeat(float frameTime)
    {
      bool doPositionUpdate = false;

      HorseRaceHurdle hurdle;
      float hurdleX;
      float playerPosRelativeToHurdle;

      int targetSpeed = _maxRunSpeed;
      int targetAcceleration = RUN_ACCELERATION;

      updateJumptimer(frameTime);

      // A boost raises the target to 600 at 450/s for SPEED_BOOST_TIMER seconds and overrides a
      // hurdle's lowered _maxRunSpeed. When it ends, an AI pushes its next boost point forward by
      // another random amount below half the track.
      if (_speedBoostTimer > 0)
      {
        _speedBoostTimer -= frameTime;
        if (_speedBoostTimer > 0)
        {
          targetSpeed = MAX_SPEED_BOOST;
          targetAcceleration = BOOST_ACCELERATION;
        }
        else
        {
          _speedBoostTimer = 0;
          CoreSharedUtils.SetActive(_boost, false);
          if (_isAI)
          {
            _aiNextBoostUseX += _aiRaceRandomizer.Next((int)(_theGame._trackLength / 2));
          }
        }
      }

      bool updateFX = false;

      if (_localPlayer)
      {
        if (_isAI)
        {
          if (_aiEmoteTimer > 0.0f)
          {
            _aiEmoteTimer -= frameTime;
            if (_aiEmoteTimer <= 0.0f)
            {
              // choose data for randomization
              int emoteType = Random.Range(0, EMOTE_TYPE_COUNT);
              showEmote(emoteType);
              _aiEmoteTimer = AI_EMOTE_DELAY_MIN + Random.Range(0, AI_EMOTE_DELAY_VARIANCE);
            }
          }
        }

        if (_raceCompleteState > 0)
        {
          // After crossing the line the speed moves toward MAX_SPEED_FINISH until the horse
          // reaches its stop point. The stop point is trackLength + startX + 400, plus 150 on odd
          // lanes: lane 3 stops 550 past the line and lane 2 stops 400 past it. At the stop point
          // the horse snaps there, halts, dances and forces a position message.
          if (_raceCompleteState == RACE_STATE_FINISHING)
          {
            if (_avatar.x < _theGame._trackLength + _startX + 400 + 150 * (_trackLane % 2))
            {
              if (_speedX > MAX_SPEED_FINISH)
              {
                _speedX -= frameTime * STOP_ACCELERATION;
                if (_speedX < MAX_SPEED_FINISH)
                {
                  _speedX = MAX_SPEED_FINISH;
                }
              }
              else if (_speedX < MAX_SPEED_FINISH)
              {
                _speedX += frameTime * STOP_ACCELERATION;
                if (_speedX > MAX_SPEED_FINISH)
                {
                  _speedX = MAX_SPEED_FINISH;
                }
              }
            }
            else
            {
              _raceCompleteState = RACE_STATE_FINISHED;
              _speedX = 0;
              doPositionUpdate = true;
              _avatar.avatar.Mesh.SetAnimationTrigger(triggerRunToDance);
              hasDanced = true;
              _avatar.x = _theGame._trackLength + _startX + 400 + 150 * (_trackLane % 2);
            }
          }
        }
        else if (_speedX < targetSpeed)
        {
          _speedX += frameTime * targetAcceleration;
          if (_speedX > targetSpeed)
          {
            _speedX = targetSpeed;
          }
        }
        else if (_speedX > targetSpeed)
        {
          _speedX -= frameTime * SLOWDOWN_ACCELERATION;
          if (_speedX < targetSpeed)
          {
            _speedX = targetSpeed;
          }
        }
        playerPosRelativeToHurdle = _theGame._layerPlayer.transform.localPosition.x / WORLD_SPACE_SCALE + _avatar.x;
        float change = _speedX * frameTime;
        // Hurdles already behind the horse are skipped. The first hurdle ahead is then checked for
        // an AI jump and for being crossed this frame, and the loop stops.
        while (_upcomingHurdleIndex < _theGame._theHurdles.Count)
        {
          hurdle = _theGame._theHurdles[_upcomingHurdleIndex];
          hurdleX = hurdle._x + _theGame._layerHurdles.transform.localPosition.x / WORLD_SPACE_SCALE;
          if (hurdleX < playerPosRelativeToHurdle)
          {
            ++_upcomingHurdleIndex;
          }
          else
          {
            if (_isAI && _jumpingTimer <= 0.0f && _raceCompleteState == RACE_STATE_RACING)
            {
              if (_aiHurdleDecide[_upcomingHurdleIndex % _aiHurdleDecide.Length])
              {
                float ahead = BASE_AI_VIEW_DISTANCE;
                if (_aiProfile != null)
                {
                  ahead = _aiProfile._jumpDetectionDistance;
                }

                // An AI jumps when the point `ahead` units before the hurdle falls inside this
                // frame's movement. With ahead 100, pos 380 and change 25, a hurdle at 500
                // triggers the jump because 400 lies in [380, 405].
                if (hurdleX - ahead >= playerPosRelativeToHurdle && hurdleX - ahead <= playerPosRelativeToHurdle + change)
                {
                  jump();
                  if (_aiEmoteTimer <= 0.0f && Random.value < EMOTE_SPAWN_CHANCE)
                  {
                    _aiEmoteTimer = Random.value * EXPRESSION_RANGE;
                  }
                }
              }
            }

            // The hurdle's start is reached this frame. Without an active jump the horse falls;
            // the slowdown itself comes from the splash check below, which finds the horse inside
            // the hurdle.
            if (hurdleX >= playerPosRelativeToHurdle && hurdleX <= playerPosRelativeToHurdle + change)
            {
              ++_upcomingHurdleIndex;

              if (_jumpingTimer <= 0 && _raceCompleteState == RACE_STATE_RACING)
              {
                handleFall();
                if (_isAI && _aiEmoteTimer <= 0.0f && Random.value < EMOTE_SPAWN_CHANCE)
                {
                  _aiEmoteTimer = Random.value * EXPRESSION_RANGE;
                }
              }
            }
            break;
          }
        }
        _trackX = change;
        _avatar.x += _trackX;
        updateAvatarX();

        if (_isAI && _boostsAvailable > 0 && _avatar.x >= _aiNextBoostUseX)
        {
          boost(false);
        }

        // Crossing trackLength past startX starts the finishing phase and forces an immediate
        // message.
        if (_raceCompleteState == RACE_STATE_RACING && _avatar.x > _theGame._trackLength + _startX)
        {
          _raceCompleteState = RACE_STATE_FINISHING;
          doPositionUpdate = true;
        }

        // Once finished and stopped, the send timer freezes and periodic messages end.
        if (_raceCompleteState == RACE_STATE_RACING || _speedX != 0)
        {
          _updatePositionTimer += frameTime;
        }

        if (_updatePositionTimer >= UPDATE_POSITION_TIME || doPositionUpdate)
        {
          // Human horses report every UPDATE_POSITION_TIME. AI horses report only on the forced
          // finish updates. AI ids are sent negated, so pId 2 is sent as -3 for an AI and 3 for a
          // human. The last field encodes finished, finishing, jumping or running, in that
          // priority.
          if (!_isAI || doPositionUpdate)
          {
            _theGame.messageServer(new string[] {
              COMMAND_POSITION,
              _isAI ? (-(_pId + 1)).ToString() : (_pId + 1).ToString(),
              ((int)_avatar.x).ToString(),
              ((int)_speedX).ToString(),
              _raceCompleteState > 0 ? (_raceCompleteState == RACE_STATE_FINISHED ? POSITION_STATE_FINISHED.ToString() : POSITION_STATE_FINISHING.ToString()) : (_jumpingTimer > 0 ? POSITION_STATE_JUMPING.ToString() : POSITION_STATE_RUNNING.ToString())
            });
            _updatePositionTimer = 0;
          }

          // Local horses only update the splash effects on frames where a message interval has
          // elapsed and the horse is moving.
          updateFX = _speedX > 0;
        }
      }
      else
      {
        // Remote horses repeat the local speed rules on the last received velocity, extrapolate
        // the server position and clamp it at the lane's stop point. The avatar then closes a
        // quarter of the remaining gap each frame: a gap of 100 moves it 25.
        if (_raceCompleteState > 0)
        {
          if (_raceCompleteState == RACE_STATE_FINISHING)
          {
            if (_serverVelocityX > MAX_SPEED_FINISH)
            {
              _serverVelocityX -= frameTime * STOP_ACCELERATION;
              if (_serverVelocityX < MAX_SPEED_FINISH)
              {
                _serverVelocityX = MAX_SPEED_FINISH;
              }
            }
            else if (_serverVelocityX < MAX_SPEED_FINISH)
            {
              _serverVelocityX += frameTime * STOP_ACCELERATION;
              if (_serverVelocityX > MAX_SPEED_FINISH)
              {
                _serverVelocityX = MAX_SPEED_FINISH;
              }
            }
          }
          else
          {
            _serverVelocityX = 0;
            _serverPositionX = _theGame._trackLength + _startX + 400 + 150 * (_trackLane % 2);
          }
        }
        else if (_serverVelocityX < targetSpeed)
        {
          _serverVelocityX += frameTime * targetAcceleration;
          if (_serverVelocityX > targetSpeed)
          {
            _serverVelocityX = targetSpeed;
          }
        }
        else if (_serverVelocityX > targetSpeed)
        {
          _serverVelocityX -= frameTime * SLOWDOWN_ACCELERATION;
          if (_serverVelocityX < targetSpeed)
          {
            _serverVelocityX = targetSpeed;
          }
        }
        _serverPositionX += _serverVelocityX * frameTime;
        if (_serverPositionX > _theGame._trackLength + _startX + 400 + 150 * (_trackLane % 2))
        {
          _serverPositionX = _theGame._trackLength + _startX + 400 + 150 * (_trackLane % 2);
        }
        float diff = _serverPositionX - _avatar.x;

        _avatar.x += diff * UPDATE_POSITION_TIME;
        updateAvatarX();

        updateFX = _serverPositionX > 0;

        if (updateFX)
        {
          // Remote horses only advance the hurdle index here; falls and jumps for them arrive
          // through receivePositionData.
          playerPosRelativeToHurdle = _theGame._layerPlayer.transform.localPosition.x / WORLD_SPACE_SCALE + _avatar.x;

          while (_upcomingHurdleIndex < _theGame._theHurdles.Count)
          {
            hurdle = _theGame._theHurdles[_upcomingHurdleIndex];
            hurdleX = hurdle._x + _theGame._layerHurdles.transform.localPosition.x / WORLD_SPACE_SCALE;
            if (hurdleX < playerPosRelativeToHurdle)
            {
              ++_upcomingHurdleIndex;
            }
            else
            {
              break;
            }
          }
        }
      }

      GameObject hurdleFX = null;
      int hurdleFXID = 0;

      // No splash effect is chosen while jumping, so a jump carries the horse over a hurdle
      // without slowing it. Ice reuses the water effect and sound, and fog reuses the grass effect
      // and weeds sound.
      if (_jumpingTimer <= 0)
      {
        if (_raceCompleteState == RACE_STATE_RACING || updateFX)
        {
          hurdle = isInHurdle();
          if (hurdle != null)
          {
            switch (hurdle._type)
            {
              case HURDLE_TYPE_WEEDS:
                hurdleFX = _fxGrass;
                hurdleFXID = HURDLE_TYPE_WEEDS;
                break;
              case HURDLE_TYPE_MUD:
                hurdleFX = _fxMud;
                hurdleFXID = HURDLE_TYPE_MUD;
                break;
              case HURDLE_TYPE_WATER:
                hurdleFX = _fxWater;
                hurdleFXID = HURDLE_TYPE_WATER;
                break;
              case HURDLE_TYPE_HAY:
                hurdleFX = _fxHay;
                hurdleFXID = HURDLE_TYPE_HAY;
                break;
              case HURDLE_TYPE_ICE:
                hurdleFX = _fxWater;
                hurdleFXID = HURDLE_TYPE_WATER;
                break;
              case HURDLE_TYPE_FOG:
                hurdleFX = _fxGrass;
                hurdleFXID = HURDLE_TYPE_WEEDS;
                break;
            }
          }
        }
      }

      // Speed and effects change only on the frames the horse enters or leaves a hurdle, and the
      // sound plays once on entry. On exit hideSplashFX is needed because toggleSplash without an
      // object does not deactivate the active effect.
      if (hurdleFX == null)
      {
        if (_avatar._bInSplashVolume)
        {
          _maxRunSpeed = MAX_SPEED_RUN;
          _avatar.toggleSplash(false);
          hideSplashFX();
        }
      }
      else
      {
        if (!_avatar._bInSplashVolume)
        {
          _maxRunSpeed = MAX_SPEED_FALL;
          _avatar.toggleSplash(true, hurdleFX);
          Vector3 playerPosition = Vector3.zero;
          if (_avatar.avatar != null)
          {
            playerPosition = _avatar.avatar.transform.position;
          }
          if (hurdleFXID == HURDLE_TYPE_WEEDS)
          {
            HorseRaceAudio.PlayHorseWeeds(playerPosition);
          }
          else if (hurdleFXID == HURDLE_TYPE_MUD)
          {
            HorseRaceAudio.PlayHorseMud(playerPosition);
          }
          else if (hurdleFXID == HURDLE_TYPE_WATER)
          {
            HorseRaceAudio.PlayHorseWater(playerPosition);
          }
          else if (hurdleFXID == HURDLE_TYPE_HAY)
          {
            HorseRaceAudio.PlayHorseHay(playerPosition);
          }
        }
      }
    }

    public void showEmote(int type)
    {
      if (emoteBubble != null)
      {
        HorseRaceEmote emote = emoteBubble.transform.GetComponent<HorseRaceEmote>();
        if (emote != null)
        {
          emote.Activate(type);
        }
      }

      // The bubble appears for every horse, but its sound plays only for the user's own horse or a
      // horse near it.
      if ((_localPlayer && !_isAI) || Mathf.Abs(_avatar.x - _theGame._myPlayer._avatar.x) < HORSE_SOUND_DISTANCE)
      {
        HorseRaceAudio.PlayChatBubbleGrow();
      }
    }

    private void hideSplashFX()
    {
      _fxGrass.SetActive(false);
      _fxHay.SetActive(false);
      _fxMud.SetActive(false);
      _fxWater.SetActive(false);
    }

    /// <summary>
    /// Only plays the fall sound and clears the jump timer; the speed penalty is applied by
    /// heartbeat's splash handling.
    /// </summary>
    private void handleFall()
    {
      // Local player OR
      // network visible AI and is nearby
      if ((_localPlayer && !_isAI) || Mathf.Abs(_avatar.x - _theGame._myPlayer._avatar.x) < HORSE_SOUND_DISTANCE)
      {
        Vector3 playerPosition = Vector3.zero;
        if (_avatar.avatar != null)
        {
          playerPosition = _avatar.avatar.transform.position;
        }
        HorseRaceAudio.PlayHorseWhine(playerPosition);
      }
      _jumpingTimer = 0;
    }

    /// <summary>
    /// Both avatars are detached before being destroyed.
    /// </summary>
    public void remove()
    {
      if (_avatar != null)
      {
        if (_avatar.avatar)
        {
          _avatar.avatar.transform.parent = null;
        }
        _avatar.destroy();
        _avatar = null;
      }

      if (_replacedAvatar != null)
      {
        if (_replacedAvatar.avatar)
        {
          _replacedAvatar.avatar.transform.parent = null;
        }
        _replacedAvatar.destroy();
        _replacedAvatar = null;
      }
    }

    /// <summary>
    /// A network boost skips the cooldown, race state and count checks but still uses up a boost. A
    /// local boost needs no active boost, the RACING race state and at least one boost left. The
    /// boost effect's color tween is disabled, re-enabled and reset so it plays from the start each
    /// time.
    /// </summary>
    public bool boost(bool fromNetwork)
    {
      if (_avatar != null)
      {
        if (fromNetwork || _speedBoostTimer <= 0 && _raceCompleteState == 0 && _boostsAvailable > 0)
        {
          // Local player OR
          // network visible AI and is nearby
          if ((_localPlayer && !_isAI) || Mathf.Abs(_avatar.x - _theGame._myPlayer._avatar.x) < HORSE_SOUND_DISTANCE)
          {
            Vector3 playerPosition = Vector3.zero;
            if (_avatar.avatar != null)
            {
              playerPosition = _avatar.avatar.transform.position;
            }
            HorseRaceAudio.PlayHorseTurbo(playerPosition);
          }

          _boostsAvailable--;
          _speedBoostTimer = SPEED_BOOST_TIMER;
          CoreSharedUtils.SetActive(_boost, true);
          var fx = _boost.transform.GetChild(0).gameObject.GetComponent<TweenColor>();
          fx.enabled = false;
          fx.enabled = true;
          fx.ResetToBeginning();
          return true;
        }
      }

      return false;
    }

    public bool jump()
    {
      // A jump needs the avatar at or past the start line, the race not finished, no jump already
      // running and the horse not inside a hurdle.
      if (_avatar != null && _avatar.x >= _startX && _raceCompleteState == 0 && _jumpingTimer <= 0 && !_avatar._bInSplashVolume)
      {
        // Local player OR
        // network visible AI and is nearby
        if ((_localPlayer && !_isAI) || Mathf.Abs(_avatar.x - _theGame._myPlayer._avatar.x) < HORSE_SOUND_DISTANCE)
        {
          Vector3 playerPosition = Vector3.zero;
          if (_avatar.avatar != null)
          {
            playerPosition = _avatar.avatar.transform.position;
          }
          HorseRaceAudio.PlayHorseJump(playerPosition);
        }

        bool jumpCommand = false;
        // Before the race a hop animation is used; afterwards the running jump. The jump timer
        // starts only if the animator accepted the trigger, so a rejected trigger leaves the horse
        // able to try again.
        if (_theGame._gameState < HorseRaceGameManager.GameState.RACING)
        {
          jumpCommand = _avatar.avatar.Mesh.SetAnimationTrigger(triggerIdleToHop);
        }
        else
        {
          jumpCommand = _avatar.avatar.Mesh.SetAnimationTrigger(triggerRunToJump);
        }
        if (jumpCommand)
        {
          _jumpingTimer = JUMP_TIMER;
        }
        return jumpCommand;
      }
      return false;
    }

    /// <summary>
    /// Seeding makes an AI repeatable: the same seed gives the same profile, hurdle decisions and
    /// boost positions. An entry is true when Next(100) is below the profile's probability, so a
    /// value of 70 makes about 70% of hurdles jumped. Decisions repeat every 64 hurdles.
    /// </summary>
    public void setAIRaceRandomizer(int randomSeed)
    {
      _aiRaceRandomizer = new System.Random(randomSeed);
      _aiProfile = _theGame._aiProfiles[_aiRaceRandomizer.Next(STANDING_INDEX, _theGame._aiProfiles.Length)];
      _aiHurdleDecide = new bool[64];
      for (int i = 0; i < 64; ++i)
      {
        _aiHurdleDecide[i] = _aiRaceRandomizer.Next(MAX_PERCENTAGE) < _aiProfile._jumpDetectionProbability;
      }
    }

    /// <summary>
    /// Wraps a horse actor with its track-space x, which updateAvatarX turns into a local position,
    /// and a flag that marks when the horse stands in a hurdle.
    /// </summary>
    public class AvatarScreen
    {
      public float x;
      public float y;
      public bool _bInSplashVolume;

      public ActorBase avatar;

      /// <summary>
      /// Only the passed effect object is switched; called without one, it just sets the flag.
      /// </summary>
      public void toggleSplash(bool on, GameObject type = null)
      {
        _bInSplashVolume = on;
        if (type)
        {
          CoreSharedUtils.SetActive(type, on);
        }
      }

      /// <summary>
      /// Destroys the actor's game object and clears the reference, so repeated calls do nothing.
      /// </summary>
      public void destroy()
      {
        if (avatar != null)
        {
          Object.Destroy(avatar.gameObject);
          avatar = null;
        }
      }

      public AvatarScreen()
      {
      }
    }
  }
}
