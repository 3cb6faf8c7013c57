using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace MiniGames.Match3
{

/// <summary>
/// Runs one board-matching session: avatar setup, level start, health, power meter, gems and the
/// win or loss flow, including the event mode with trophy wins and gift popups.
/// </summary>
public class Match3GameManager : MiniGameBase<Match3GameManager, Match3Data>
{
    [HeaderAttribute("Night of the Phantoms Mode")]
    public bool nightOfThePhantomsMode = false;

	public int currentLevel = 0;

	public Match3UIManager uiManager = null;

    public GameBoard gameBoard = null;
    public Camera gameCamera = null;
    public float gameCamFOV_16x9 = 27.0f;   // The FOV setting at a 16:9 screen aspect
    public float minFovForHudLevelText = 32.0f; // The smallest FOV value where the hud's level text is shown. 
    public WaveManager waveManager = null;
    public AttackManager attackManager = null;

    public Chainer chainer = null;
    [HeaderAttribute("Chain Line Params")]
    public Material chainLineMaterial = null;
    public Texture chainLineTex = null;
    public Color chainLineTint = Color.white;
    public float chainLineWidth;
    public Vector3 chainLineOffset = Vector3.zero;

	public Match3LevelManager levelManager = null;


    [HeaderAttribute("Player Things")]
    public Transform avatarSpawnPos = null;
    public GameObject playerSuperAttackFXPrefab = null;
    public Vector3 playerSuperAttackFXOffset = new Vector3(0,0,0);
    public GameObject[] boomseeds = null;

    private ActorBase _avatar = null;
    private Animator _avatarAnimator = null;
    public Animator avatarAnimator {
        get {
            return _avatarAnimator;
        }
    }
    private Transform _avatarAttractPoint = null;   // The transform that acts as a target for the avatar's effects
    public Transform AvatarAttractPoint {
        get {
            // An avatar without the waist node is its own target.
            return _avatarAttractPoint ? _avatarAttractPoint : _avatar.transform;
        }
    }
    public float playerStartHealth = 200.0f;
    
    private float _playerHealth = 0;
    public float PlayerHealth {
        get {
            return _playerHealth;
        }
    }

    public ActorBase Avatar {
        get {
            return _avatar;
        }
    }

    public float heartTileHP = 100.0f;
    public int powerUpAmount = 10;

    // The number of the current power-up.  If equal to powerUpAmount the player is fully powered up.
    private int _playerPowerMeter = 0;
    public bool PlayerPoweredUp {
        get {
            return _playerPowerMeter >= powerUpAmount;
        }
    }
    
    
    // The type of power up the player currently has:
    private BoardTileType _playerPowerUpType;
    public BoardTileType PowerUpType {
        get {
            return _playerPowerUpType;
        }
    }

    private float _playerAccumulatedDamage = 0.0f;

    private int earnedGems = 0;


	protected override void StartGame()
	{
		base.StartGame();

		StartCoroutine(SetupGame());
	}


    // This gets called from Awake or Start depending on current conduct.
    public override void MAwake() {
        // Check the current FOV, if it's tighter than expected we're
        // on a smaller aspect and set it to that:
        float currFov = gameCamera.fieldOfView;
        float sixteenNineFov = gameCamFOV_16x9;
        // Maps aspect onto 0..1 between 4:3 and 16:9, e.g. 4:3 gives 0 and keeps the scene FOV,
        // 16:9 gives 1 and uses gameCamFOV_16x9; wider or narrower aspects clamp to those ends.
        float  fovPct = Mathf.InverseLerp(4.0f/3.0f, 16.0f/9.0f, gameCamera.aspect);
        gameCamera.fieldOfView = Mathf.Lerp(sixteenNineFov, currFov, 1.0f - fovPct);

        // If the current FOV is larger than expected it means we're zoomed-in and we need to
        // hide the "Level" text in the header in order to not hide any gameplay elements:
        uiManager.showLevelText = (gameCamera.fieldOfView >= minFovForHudLevelText);
    }

    public override void Failure() {
        base.Failure();

        // Event mode uses its own retry screen instead of the shared retry popup.
        if (nightOfThePhantomsMode) {
            uiManager.ShowCustomRetryScreen();

        }else {
            MiniGamePopupUIManager.PopupAlertChoiceRetryMenu();
        }
    }

    public override void Success()
    {
        base.Success();

        if (nightOfThePhantomsMode) {
            MiniGameUserData.SuperSweets.IncrementWinCountForTrophy();

            RewardDef specialReward = RewardChartData.GetDefWithDefID("34830", true);
            // Falls back to 5 wins when the reward definition is not found.
            int totalWinsNeeded = specialReward != null ? specialReward.TriggerValue : 5;
            // Only an exact match triggers the trophy popup, so wins past the target go to the
            // random-prize branch.
            if ((_currentWinCountForTrophy + 1) == totalWinsNeeded) {   // "+1" because the player might not have had a chance to Complete the quest that gets set when they get the reward
                                                                        // Take the player to a gift popup.
                StartCoroutine(WaitForGiftPopup(false));

            }else {
                // Else determine if the player got a halloween item (they won't on every overall win)
                int wasRarePrize = 0;
                CalendarDef findTheEventOffer = CalendarChartData.GetDefWithDefID("44435", true);
                bool isTestUser = (UserInfo.Me.User.GetUserName().CompareTo("qa_tester") == 0);    // For testing
                // The test user always passes both the availability check and the chance roll.
                if ( (findTheEventOffer != null && findTheEventOffer.IsAvailable)
                    || isTestUser ) {
                    // If the event is active there's a chance the player gets a rare prize.
                    if (Random.value <= data.halloweenDayPrizeChance || isTestUser) {
                        wasRarePrize = 1;
                    }
                }
                GiveRandomPrize(wasRarePrize);

                // Prize is given before waiting for the popup, so the popup can pick the rare
                // theme when it appears.
                StartCoroutine(WaitForGiftPopup(wasRarePrize >= 1));
            }
        }else {
            GiveGems(earnedGems);

            string resultsMessage = LocalizationChartData.GetString("2553");
            MiniGamePopupUIManager.PopupResultSimplePVP(earnedGems, null, resultsMessage);
        }
    }

    void OnGiftPopupClosed(FENSANOR.NGUI.AJPWWindow window) {
        // Unhook first so a reused popup window does not call this again on a later close.
        window.OnCloseEvent.RemoveListener(OnGiftPopupClosed);

        // Disable the gift popup Halloween theme before the popup is closed:
        UI_Popup_Gift_ThemeChanger themeChanger = window.GetComponent<UI_Popup_Gift_ThemeChanger>();
        if (themeChanger != null) {
            themeChanger.SetDefaultTheme();
        }

        StartCoroutine( LeaveGameAfterGiftUI() );

    }

    private IEnumerator LeaveGameAfterGiftUI() {
        // Delay for a half-second in order to let the popup finish closing:
        yield return new WaitForSeconds(0.5f);
        ExitGame();
    }

    /// <summary>
    /// Polls for the gift popup, hooks its close event and applies the event theme once it is open;
    /// leaves the game after 10 seconds if it never appears.
    /// </summary>
    private IEnumerator WaitForGiftPopup(bool isRarePrize) {
        float timer = 0.0f;
        UI_Popup_Gift giftPopup = null;
        while (giftPopup == null) {
            giftPopup = AJPWWindowManager.GetWindow("UI_Popup_Gift") as UI_Popup_Gift;
            if (giftPopup) {

                giftPopup.OnCloseEvent.AddListener(OnGiftPopupClosed);
                // Theme is applied only once the popup is open or opening, so it is not replaced
                // by the popup's own opening setup.
                yield return new WaitUntil(()=>{
                    return giftPopup.IsOpenOrOpening;
                });
                
                UI_Popup_Gift_ThemeChanger themeChanger = giftPopup.GetComponent<UI_Popup_Gift_ThemeChanger>();
                if (themeChanger != null) {
                    if (isRarePrize) {
                        themeChanger.SetTheme("Phantom Invasion Rare");
                    }else {
                        themeChanger.SetTheme("Phantom Invasion");
                    }
                }
                
                // Just exit the function here with no closer, since player can only win once per "game" play:
                yield break;
            
            }else {
                yield return null;
                // Timer is advanced after the yield, so it counts real frame time while waiting.
                timer += Time.deltaTime;
                if (timer > 10.0f) {
                    // Something is wrong if the Gift popup is not found after 10 sec:
                    StartCoroutine(LeaveGameAfterGiftUI());
                    yield break;
                }
            }
        }
    }

    IEnumerator SetupGame()
    {
        uiManager.HideAllScreens();

        yield return StartCoroutine(SetupAvatar());

        // Set the player name to the logged in player:
        uiManager.SetPlayerName(UserInfo.Me.User.GetUserName());

        // Cached at setup; Success compares against this value plus one rather than re-reading the
        // stored count.
        _currentWinCountForTrophy = MiniGameUserData.SuperSweets.GetWinCountForTrophy();

        GoToLevelSelection();
    }

    private int _currentWinCountForTrophy = 0;

	IEnumerator SetupAvatar() {

		// Destroy the current avatar (potentially w/ an animation?)
		_avatar = null;

		ActorInfo avInfo = UserInfo.Me.User.CurrentAvInfo;
        // Spawned far off-screen, then reparented to avatarSpawnPos in the callback.
        Vector3 spawnPos = new Vector3(-999,-999,-999);

        // Create an avatar
		yield return StartCoroutine(AvatarManager.CreateAvatarAndWait("22117",
            avInfo, spawnPos, Quaternion.identity,(avatarBase) => {
			_avatar = avatarBase;
			_avatar.gameObject.transform.parent = avatarSpawnPos;
			_avatar.gameObject.transform.localPosition = Vector3.zero;
			_avatar.gameObject.transform.localRotation = Quaternion.identity;
			_avatar.gameObject.transform.localScale = Vector3.one;
		}));

        GameObject superAttackFX = null;

        // Find the attract point on the avatar.  See if it has an attract point:
        _avatarAttractPoint = _avatar.gameObject.transform.FindChildByName("Waist_Accessory_Attach");

        // The super-attack effect is only created when the avatar has the waist attach point;
        // otherwise superAttackFX stays null.
        if(_avatarAttractPoint) {
            superAttackFX = GameObject.Instantiate(playerSuperAttackFXPrefab);
            if(superAttackFX) {
                superAttackFX.transform.parent = _avatar.gameObject.transform;
                superAttackFX.transform.localPosition = playerSuperAttackFXOffset;
                superAttackFX.transform.localRotation = Quaternion.identity;
                superAttackFX.SetActive(false);

                OnActivateCameraShake  a = superAttackFX.GetComponent<OnActivateCameraShake>();
                if(a) {
                    a.cameraObj = gameCamera.gameObject;
                }


            }
        }

        _avatarAnimator = _avatar.gameObject.GetComponentInChildren<Animator>();
        if(_avatarAnimator) {

            Match3AttackEffects  attackEffects = _avatarAnimator.gameObject.AddComponent<Match3AttackEffects>();
            attackEffects.effectCamera = gameCamera.gameObject;
            attackEffects.shakeCurve = attackManager.shakeCurve;
            attackEffects.shakeTime = attackManager.shakeTime;
            attackEffects.shakeIntensityScale = attackManager.shakeIntensityScale;
            attackEffects.poundAttackBig = attackManager.poundAttackBigFX;
            attackEffects.poundAttackSmall = attackManager.poundAttackSmallFX;

            Match3AttackSuperSMB   attackSuperSMB = _avatarAnimator.GetBehaviour<Match3AttackSuperSMB>();
            if(attackSuperSMB && superAttackFX) {
                // superAttackFX is null here when the attach point was missing or instantiation
                // failed.
                attackSuperSMB.AddTrailFXToToggle(superAttackFX.GetComponent<ParticleSystem>());
            }

            Match3AttackMegaSMB   attackMegaSMB = _avatarAnimator.GetBehaviour<Match3AttackMegaSMB>();
            if(attackMegaSMB) {
                // Attach the Boomseeds to the avatar's prop nodes:
                List<Transform>  boomPropNodes = _avatarAnimator.gameObject.transform.FindChildrenByName("PropNodes_Prop_Attach");

                // Boomseeds beyond the number of prop nodes found stay unattached.
                for (int boomCount = 0; boomCount < boomseeds.Length; boomCount++) {
                    if (boomCount >= boomPropNodes.Count) {
                        break;
                    }
                    boomseeds[boomCount].transform.parent = boomPropNodes[boomCount];
                    boomseeds[boomCount].transform.localPosition = Vector3.zero;
                    boomseeds[boomCount].transform.localRotation = Quaternion.identity;
                    boomseeds[boomCount].transform.localScale = Vector3.one;
                    // Hidden until the mega attack animation behaviour toggles them on.
                    boomseeds[boomCount].SetActive(false);

                    attackMegaSMB.AddObjectToToggle(boomseeds[boomCount]);
                }
            }
        }

    }

    void CleanupAvatar() {
    }

	void CleanupLevel() {
		chainer.ClearChain();
        gameBoard.CleanUp();
        waveManager.CleanUp();
        attackManager.CleanUp();
        // Pending damage must not carry into the next level.
        _playerAccumulatedDamage = 0;
	}


	public void GoToLevelSelection() {
		CleanupLevel();
		uiManager.HideAllScreens();
		uiManager.ShowDifficultyScreen();
	}

    public void GoToLevel(int inLevel)
    {
		currentLevel = inLevel;

        // Gems reset per level; Success pays only what was earned in the last level played.
        earnedGems = 0;

		// Update and show the UI hud and set it up for this level:
        if (!nightOfThePhantomsMode) {
		    uiManager.SetCurrentLevelText(inLevel);
		    uiManager.SetCurrentGemText(earnedGems);
        }

		// Get the level data:
		LevelInfo levelInfo = levelManager.GetLevel(inLevel);

        // Get the layout for the board:
        BoardLayout boardLayout = levelManager.GetBoardLayout(inLevel);

		// Setup the board:
		gameBoard.Setup(boardLayout, levelInfo.forceHeartAtStart);

		// Setup the wave manager:
		waveManager.Setup(levelInfo);

        // Setup attack manager.  This must be after waveManager.Setup(), which initializes EnemyPhantom objects, as we
        // need them to be initialized before calling this.
        attackManager.SetupAttackManager();

        // Setup player health
        _playerHealth = playerStartHealth;
        uiManager.SetPlayerHealth(1.0f);

        // Setup the power up meter to start at zero with a random power up:
        SetPowerUpMeterType((BoardTileType)UnityEngine.Random.Range(0, 5));
        // Type is set before clearing so the meter refresh shows the new tile.
        ClearPowerUpMeter();

        // The screen should already be hidden.  Show the HUD for now.
		uiManager.ShowHudScreen();

    }

    public void GoToRandomLevel() {
        int levelIndex = levelManager.GetRandomLevelIndex();
        GoToLevel(levelIndex);
    }

	public void RestartLevel()
	{
		CleanupLevel();
        Match3Audio.PlayMatch3Music();
		GoToRandomLevel();
	}

    public void OnHeartCollected() {

        // Add to player health:
        _playerHealth = Mathf.Min(_playerHealth + heartTileHP, playerStartHealth);

        // Flashup text indicating the heal amount:
        Vector3 flashUpPos = AvatarAttractPoint.position + new Vector3(0.0f, 0.5f, 0.0f);
        uiManager.ShowHealthFlashUp(heartTileHP, flashUpPos, false);

        // Update the health bar amounts:
        uiManager.SetPlayerHealth(_playerHealth / playerStartHealth);
    }

    public void ClearPowerUpMeter() {
        _playerPowerMeter = 0;
        uiManager.SetPlayerPowerUpMeter(_playerPowerMeter, powerUpAmount, false);
    }

    public void SetPowerUpMeterType(BoardTileType inPowerUpType) {
        _playerPowerUpType = inPowerUpType;
        uiManager.SetPowerUpTile(inPowerUpType);
    }

    public void OnPlayerPowerUp(int inPower) {
        // Once full, further power is ignored until ClearPowerUpMeter; the meter can overshoot
        // powerUpAmount on the filling call.
        if(_playerPowerMeter < powerUpAmount) {
            _playerPowerMeter += inPower;
            if(_playerPowerMeter >= powerUpAmount) {
                Match3Audio.PlayPlayerPowerUpFull();

            }else {
                Match3Audio.PlayPlayerPoweredUp();
            }
            uiManager.SetPlayerPowerUpMeter(_playerPowerMeter, powerUpAmount, true);

        }else {
            return; // already powered up!
        }
    }

	public void AddEarnedGems(int inGems, Vector3 inEarnedPos) {
        // Event mode earns no gems and shows no gem flashups.
        if (nightOfThePhantomsMode) {
            return;
        }

		earnedGems += inGems;

		uiManager.SetCurrentGemText(earnedGems);
		uiManager.ShowGemFlashup(inGems, inEarnedPos);
	}

    /// <summary>
    /// Damage from several hits is summed and applied in one go by ShowPlayerAttacked.
    /// </summary>
    public void PlayerAccumulateDamage(float inDamage) {
       _playerAccumulatedDamage += inDamage;
    }

    public void ShowPlayerAttacked() {
        // Reduce the player's health:
        Vector3 flashUpPos = AvatarAttractPoint.position + new Vector3(0.0f, 0.5f, 0.0f);
        // Health may go below zero here; the bar is clamped at 0 and OnPlayerDeath resets it to 0.
        _playerHealth -= _playerAccumulatedDamage;

        uiManager.ShowHealthFlashUp(_playerAccumulatedDamage * -1.0f, flashUpPos, true);
        uiManager.SetPlayerHealth(Mathf.Max(0, _playerHealth / playerStartHealth));

        _playerAccumulatedDamage = 0;

        // Check if player is dead:
        if(_playerHealth <= 0) {
            OnPlayerDeath();
        }
    }

    public void OnPlayerDeath() {
        _playerHealth = 0;
        StartCoroutine(EndTheGame(EWinCondition.FAILURE));
    }

    public void OnPhantomsDefeated() {
        StartCoroutine(EndTheGame(EWinCondition.SUCCESS));
    }

    IEnumerator EndTheGame(EWinCondition inWinCondition) {
        // So it doesn't appear that something stopped the game, insure that the board animations are stopped:
        gameBoard.OnGameOver();

        // Gives the board time to settle before the end stingers and animations play.
        yield return new WaitForSeconds(1.5f);
        Match3Audio.StopMatch3Music();
        
        if(inWinCondition == EWinCondition.SUCCESS) {
            Match3Audio.PlayGameSuccessStinger();
            attackManager.PlayCelebrateAnimation();

        }else if(inWinCondition == EWinCondition.FAILURE) {
            Match3Audio.PlayPlayerDeath();
            attackManager.PlayDeathAnimation();
            Match3Audio.PlayGameFailStinger();
        }
        
        // Wait a little bit so the end animations can play.
        yield return new WaitForSeconds(3.0f);

		// Game over:
		GameOver(inWinCondition);
    }

    public void OnBoardAttack(TileModifierType inTileModifier) {
        gameBoard.OnBoardAttack(inTileModifier);
    }
}


}
