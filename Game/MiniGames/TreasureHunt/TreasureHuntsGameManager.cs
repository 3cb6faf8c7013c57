/*
 * Runs a treasure-hunt mini game on a 5-column by 4-row board where the player spends a fixed
 * number of keys to clear fog from cells and uncover chests or gem bursts. Server messages arrive
 * through HandleMessage: "start" builds the fog grid, reads the key count and chest layout, and
 * places the avatar, after which taps through HandleTouchTap call RevealFog. Revealed chests are
 * numbered from 100 in _revealedStatus, and the PlayGame coroutine opens them one at a time in
 * that order through DetectOpenChest, sending "collect" for each after a half-second timer. The
 * server replies "collected" or "pac" release the current chest, and DetectEndGame shows the
 * congratulations popup once every key is spent and no revealed chest is left unopened.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace MiniGames.TreasureHunt
{
    public class TreasureHuntsGameManager : MiniGameBase<TreasureHuntsGameManager, TreasureHuntData>
    {
        #region Variables
        #region Constants
        /// <summary>
        /// Board width; cell codes sent to and read from the server use a literal 5, which must
        /// stay equal to this value.
        /// </summary>
        private const int GRID_SIZE_COLUMNS = 5;
        /// <summary>
        /// Board height; every grid is indexed [row, column], so [GRID_SIZE_ROWS,
        /// GRID_SIZE_COLUMNS] holds 20 cells.
        /// </summary>
        private const int GRID_SIZE_ROWS = 4;
        #endregion
        #region Components
        public UnityEngine.Camera gameCamera = null;        //!<Camera displaying the game
        public TreasureHunts_UI_Manager uiManager;
        /// <summary>
        /// Disabled in Init and after the PlayGame loop ends; enabled only while that loop runs.
        /// </summary>
        public TreasureHuntsInputHandler input;
        public TreasureHuntsCollider inputCollider;
        #endregion
        #region Game Parameters
        /// <summary>
        /// Set by ExitGame; the PlayGame loop stops the next time it checks this flag.
        /// </summary>
        public bool _gameFinished = false;                  //!<True if game is finished
        #endregion
        #region References
        public GameObject _gameBoard;
        public GameObject _objTreasureChestSapphire;
        public GameObject _objTreasureChestItem;
        public GameObject _objTreasureChest;
        public GameObject _objTreasureGemsSmall;
        public GameObject _objTreasureGemsMedium;
        public GameObject _objTreasureGemsLarge;
        public GameObject[] _objGroundcover;
        public GameObject[] _objFog;
        public GameObject[] _objFX;
        public GameObject _avatarPos;
        public GameObject _keyPF;
        public GameObject _selectionHighlight;
        #endregion
        #region Local data
        private GameState _gameState;                       //!<The state the game is currently in
        private TreasureHuntDef _treasureHuntDef;
        private GameObject[,] _gamePieces;                  //!<stores the 2D array of gameobjects
        private int[,] _revealedStatus;                     //!<0 = fog, 2 = empty or collected, 100 and up = revealed chest in reveal order
        private EChestType[,] _chestPositions;              //!<stores the types of chest
        /// <summary>
        /// Next reveal number to hand out; it starts at 100 so chest values never collide with the
        /// 0 and 2 status codes.
        /// </summary>
        private int _treasureIndex;                         //!<The order of the chest indexes
        /// <summary>
        /// Reveal number of the next chest to open; while it is below _treasureIndex, at least one
        /// revealed chest waits to be opened. Example: after two chest reveals _treasureIndex is
        /// 102, and this walks 100 then 101.
        /// </summary>
        private int _currentTreasure;                       //!<The current chest about to be collected
        private float _movingTimer = 0.0f;                   //!<pauses chest opening while a reveal is playing
        private int _turnsTotal = 0;                        //!<How many turns the player is allowed to have
        private int _turnsUsed = 0;                         //!<How many turns the player is currently using
        private bool _processingCurrentChest = false;       //!<true if the chest is open and the avatar is celebrating, and we can't make the avatar do anything else
        /// <summary>
        /// Cell roots created by "start"; destroyed and cleared when the next "start" arrives.
        /// </summary>
        private List<GameObject> _placeholderObjects = new List<GameObject>();
        /// <summary>
        /// Fog instances created by "start"; destroyed and cleared when the next "start" arrives.
        /// </summary>
        private List<GameObject> _placeholderFog = new List<GameObject>();
        /// <summary>
        /// Cell whose chest waits on _collectTreasureTimer; set to -1 once its "collect" message is
        /// sent.
        /// </summary>
        private int _collectTreasureX = 0;
        private int _collectTreasureY = 0;
        /// <summary>
        /// Counts down in PlayGame; at zero it either sends "collect" for the stored cell or checks
        /// for game end.
        /// </summary>
        private float _collectTreasureTimer = 0.0f;
        /// <summary>
        /// At most one gem burst exists at a time; RevealFog destroys the previous one before
        /// making the next.
        /// </summary>
        private GameObject _gemEffect;
        /// <summary>
        /// Holds one entry, the local player, filled in when "start" is handled.
        /// </summary>
        private MiniGameBase.MiniGameAvatarInfo[] _avInfo;
        #endregion
        #endregion
        #region MonoBehaviors
        public override void MStart()
        {
            base.MStart();

            Init();
		}

        public override void MOnDisable()
        {
            
        }

        public override void MOnDestroy()
        {
            base.MOnDestroy();
        }

        private void Init()
        {
            // Input stays off until PlayGame turns it on.
            input.enabled = false;

            InitHunt();
        }

        /// <summary>
        /// Resets counters and timers to the waiting state; the board arrays themselves are rebuilt
        /// only by the "start" message.
        /// </summary>
        public void InitHunt()
        {
            _gameState = GameState.GameState_WaitForStart;
            _movingTimer = 0.0f;
            _gameTime = 0.0f;
            uiManager.labelKeys.text = "0";
            _collectTreasureTimer = 0.0f;
            // Both counters start at 100 and equal, so no chest counts as pending until RevealFog
            // hands out 100.
            _treasureIndex = 100;
            _currentTreasure = 100;
            _processingCurrentChest = false;
        }

        public void ResetHunt()
        {
            // Hides the avatar, then detaches and deactivates every cell root before resetting the
            // counters; the cells are destroyed only by a later "start".
            if (_avInfo != null)
                _avInfo[0].avatar.gameObject.SetActive(false);

            if (_gamePieces != null)
            {
                for (int y = 0; y < GRID_SIZE_ROWS; y++)
                {
                    for (int x = 0; x < GRID_SIZE_COLUMNS; x++)
                    {
                        GameObject piece = _gamePieces[y,x];
                        if (piece != null)
                        {
                            piece.transform.parent = null;
                            piece.SetActive(false);
                        }
                    }
                }
            }

            InitHunt();
        }

        protected override void StartGame()
        {
            base.StartGame();

            StartCoroutine(PlayGame());
        }

        /// <summary>
        /// Frame loop of the game. _movingTimer holds back chest opening for half a second after a
        /// reveal or a "collected" reply; once it has run out, DetectOpenChest opens the next
        /// pending chest.
        /// </summary>
        IEnumerator PlayGame()
        {
            input.enabled = true;

            _gameFinished = false;
            
            TreasureHuntsAudio.PlayTreasureHuntsAmbLPSFX();

            while (!_gameFinished)
            {
                if (_movingTimer > 0.0f)
                {
                    _movingTimer -= Time.deltaTime;
                }
                else
                {
                    if (_currentTreasure < _treasureIndex)
                    {
                        DetectOpenChest();
                    }
                }

                // When the collect timer runs out, a cell that still has a "Treasure" child gets
                // its "collect" request; otherwise (coordinates already -1, or no chest under that
                // cell) only the end check runs.
                if (_collectTreasureTimer > 0.0f)
                {
                    _collectTreasureTimer -= Time.deltaTime;
                    if (_collectTreasureTimer <= 0.0f)
                    {
                        Transform collectTransform = _collectTreasureY >= 0 ? _gamePieces[_collectTreasureY, _collectTreasureX].transform.Find("Treasure") : null;
                        if (collectTransform != null)
                        {
                            // Cell code is row * 5 + column, the same encoding "start" decodes;
                            // row 2, column 3 gives 13.
                            int position = (_collectTreasureY * 5) + _collectTreasureX;
                            MinigameXtHandler.SendMessage(miniGameID, new string[] { "collect", position.ToString() });
                            // Clearing to -1 stops a second "collect" for this cell and sends the
                            // next timer expiry to DetectEndGame instead.
                            _collectTreasureY = -1;
                            _collectTreasureX = -1;
                        }
                        else
                        {
                            DetectEndGame();
                        }
                    }
                }

                yield return null;
            }
            TreasureHuntsAudio.StopTreasureHuntsAmbLPSFX();
            input.enabled = false;
        }

        public override void ExitGame()
        {
            // Stops the PlayGame loop before the base class exit runs.
            _gameFinished = true;

            base.ExitGame();
        }
        #endregion

        #region Message Handling
        protected override void HandleMessage(string inCmd, string[] inParams)
        {
            base.HandleMessage(inCmd, inParams);

            // Each command reads its own parameters in order from this index; entries before it
            // are not read here.
            int index = 3; //this is used to walk the params array

            switch (inCmd)
            {
                // Server confirmed a collect: frees the avatar for the next chest, waits half a
                // second before that chest may open, and checks for game end.
                case "collected":
                {
                    _processingCurrentChest = false;
                    _movingTimer = 0.5f;
                    DetectEndGame();
                    break;
                }
                // Server refused to start: hides the loading indicator and reads the reason code.
                case "nostart":
                {
                    uiManager.Loading(false);
                    string error_reason = inParams[index++];
                    switch (error_reason)
                    {
                        case "0":
                            break;
                        case "1":
                            break;
                        case "2":
                            break;
                        case "3":
                            break;
                    }
                    break;
                }
                // Parameter order from index 3: hunt def id, key count, player name, chest count,
                // then one pair of cell code and chest type per chest. Old cells and fog are
                // destroyed before the new board is built.
                case "start":
                {
                    if (_gamePieces != null)
                    {
                        for (int y = 0; y < _gamePieces.GetLength(0); y++)
                        {
                            for (int x = 0; x < _gamePieces.GetLength(1); x++)
                            {
                                Destroy(_gamePieces[y, x]);
                            }
                        }
                    }

                    for (int count = 0; count < _placeholderObjects.Count; count++)
                    {
                        Destroy(_placeholderObjects[count]);
                    }
                    _placeholderObjects.Clear();

                    for (int count = 0; count < _placeholderFog.Count; count++)
                    {
                        Destroy(_placeholderFog[count]);
                    }
                    _placeholderFog.Clear();

                    uiManager.Loading(false);
                    SharedUtils.SetActiveUI(uiManager.popup_treasureHuntSelectionWindow, false);
                    if (!UserInfo.Me.GetUserVarBit("20515", 4))
                    {
                        // Remember that we've seen the instructions once.
                        UserInfo.Me.SetUserVar("20515", 4, true, false);
                        SharedUtils.SetActiveUI(uiManager.popup_treasureHuntInstructions, true);
                        TreasureHuntsAudio.PlayTapBoxesPopUpSFX();
                    }
                    string id = inParams[index++];
                    // With no matching def the hunt is not recorded, no avatar hint is shown, and
                    // the worn avatar is used without an allowed-list check.
                    _treasureHuntDef = ChartDataObject<TreasureHuntDef, TreasureHuntChartData>.GetDefWithDefID(id, true);
                    if (_treasureHuntDef != null)
                        UserInfo.Me.SetTreasureHunt(id, NetworkManager.instance.GetCurrentJamaaTime());

                    // Keys and turns are the same count; the label shows the keys left.
                    _turnsTotal = int.Parse(inParams[index++]);
                    _turnsUsed = 0;

                    uiManager.labelKeys.text = "" + _turnsTotal;

                    // Initialize the 2D grid of game pieces
                    _gamePieces = new GameObject[GRID_SIZE_ROWS, GRID_SIZE_COLUMNS];
                    // Fresh arrays start every cell at status 0, meaning fogged and tappable.
                    _revealedStatus = new int[GRID_SIZE_ROWS, GRID_SIZE_COLUMNS];
                    _chestPositions = new EChestType[GRID_SIZE_ROWS, GRID_SIZE_COLUMNS];

                    CoreSharedUtils.ClearAssets(true, true);

                    // Each cell gets an empty root under the board at local zero, with a randomly
                    // picked fog prefab offset to (x, 0, -y); row y thus runs along negative z,
                    // which HandleTouchTap reverses.
                    for (int y = 0; y < GRID_SIZE_ROWS; y++)
                    {
                        for (int x = 0; x < GRID_SIZE_COLUMNS; x++)
                        {
                            GameObject emptyObject = new GameObject("Placeholder " + x + " " + y);
                            emptyObject.transform.parent = _gameBoard.transform;
                            emptyObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                            _gamePieces[y, x] = emptyObject;
                            _placeholderObjects.Add(emptyObject);

                            GameObject fog = SharedUtils.Instance(_objFog[UnityEngine.Random.Range(0, _objFog.Length)]) as GameObject;
                            Vector3 position = new Vector3(x, 0.0f, -y);
                            fog.transform.parent = emptyObject.transform;
                            fog.transform.localPosition = position;
                            fog.SetActive(true);
                            fog.name = "Fog";
                            _placeholderFog.Add(fog);
                        }
                    }

                    // Hints at the one avatar allowed only when exactly one is allowed;
                    // a missing _treasureHuntDef shows no hint.
                    SharedUtils.SetActiveUI(uiManager.moreInfo.gameObject, _treasureHuntDef != null && _treasureHuntDef.allowedAvatars.Count == 1);
                    // Fills the hint label with the single allowed avatar's localized name.
                    if (_treasureHuntDef != null && _treasureHuntDef.allowedAvatars.Count == 1)
                    {
                        AvatarDef def = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(_treasureHuntDef.allowedAvatars[0], true);
                        uiManager.moreInfo.label.text = LocalizationChartData.Format("36665", new object[] { LocalizationChartData.GetString(def.localizedNameID) });
                    }

                    if (!UserInfo.Me.GetUserVarBit("20515", 4))
                    {
                        // Remember that we've seen the instructions once.
                        UserInfo.Me.SetUserVar("20515", 4, true, false);
                        SharedUtils.SetActiveUI(uiManager.popup_treasureHuntInstructions, true);
                        TreasureHuntsAudio.PlayTapBoxesPopUpSFX();
                    }

                    // Keeps the worn avatar when it is allowed or when no def was found; otherwise
                    // takes the first allowed one in the avatar list, and if none is allowed the
                    // worn one stays.
                    int myAvInvId = UserInfo.Me.User.CurrentAvInfo.invId; //start with the av the player is currently wearing
                    if (_treasureHuntDef != null && !_treasureHuntDef.allowedAvatars.Contains(UserInfo.Me.User.CurrentAvInfo.defID))
                    { //it's not a valid av, so use the first of their av inv that is valid
                        for (int count = 0; count < UserInfo.Me.User.AvatarList.Count; count++)
                        {
                            if (_treasureHuntDef.allowedAvatars.Contains(UserInfo.Me.User.AvatarList[count].defID))
                            {
                                myAvInvId = UserInfo.Me.User.AvatarList[count].invId;
                                break;
                            }
                        }
                    }

                    // A single avatar slot for the local player, placed at _avatarPos.
                    _avInfo = new MiniGameBase.MiniGameAvatarInfo[1];
                    _avInfo[0].userName = inParams[index++];
                    _avInfo[0].avatarInvId = myAvInvId;
                    _avInfo[0].avatarTransform = _avatarPos.transform;
                    _avInfo[0].avatarActorDefID = "22116";

                    SetUpAvatars(_avInfo);

                    // Cell codes decode as row = code / 5 and column = code % 5, so indexX holds
                    // the row and indexY the column; code 7 lands at row 1, column 2. Cells not
                    // listed keep the default chest type.
                    int setupCount = int.Parse(inParams[index++]);

                    while (setupCount > 0)
                    {
                        setupCount--;
                        int chestIndex = int.Parse(inParams[index++]);
                        int indexX = chestIndex / 5;
                        int indexY = chestIndex % 5;
                        _chestPositions[indexX, indexY] = (EChestType)int.Parse(inParams[index++]);
                    }

                    // Only from here on are taps accepted.
                    _gameState = GameState.GameState_Started;

                    break;
                }
                case "pac":
                {
                    // Clears the busy flag and checks for game end without the half-second pause
                    // that "collected" adds.
                    _processingCurrentChest = false;
                    DetectEndGame();
                    break;
                }
                case "jf":
                {
                    break;
                }
                case "exit":
                {
                    ExitGame();
                    break;
                }
            }
        }
        #endregion
        #region Local Functions
        public void HandleTouchDown(Vector3 inTouchPoint)
        {
        }

        public bool CanTouchTap()
        {
            // Taps count only after "start" has been handled.
            return (_gameState == GameState.GameState_Started);
        }

        /// <summary>
        /// Maps a point back to a cell by rounding x to the column and -z to the row: (2.4, 0,
        /// -1.6) gives column 2 and z -2, so row 2. Only fogged cells (status 0) take a tap, each
        /// costing one key; with no keys left the tap does nothing.
        /// </summary>
        public void HandleTouchTap(Vector3 inTouchPoint)
        {
            if (CanTouchTap() == true)
            {
                int boardX = Mathf.RoundToInt(inTouchPoint.x);
                if (boardX >= 0 && boardX < GRID_SIZE_COLUMNS)
                {
                    float roundZ = Mathf.RoundToInt(inTouchPoint.z);
                    int boardY = (int)-roundZ;
                    if (boardY >= 0 && boardY < GRID_SIZE_ROWS)
                    {
                        int status = _revealedStatus[boardY, boardX];
                        if (status == 0)
                        {
                            if (_turnsUsed < _turnsTotal)
                            {
                                _turnsUsed++;
                                int turnsLeft = _turnsTotal - _turnsUsed;
                                uiManager.labelKeys.text = "" + turnsLeft;
                                
                                RevealFog(boardX, boardY);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the chest whose reveal number equals _currentTreasure, unless one is still being
        /// processed. Reveal numbers are handed out once each, so at most one cell matches even
        /// though the break leaves only the inner loop.
        /// </summary>
        public void DetectOpenChest()
        {
            if (_processingCurrentChest == false)
            {
                bool found = false;
                for (int y = 0; y < GRID_SIZE_ROWS; y++)
                {
                    for (int x = 0; x < GRID_SIZE_COLUMNS; x++)
                    {
                        if (_revealedStatus[y, x] == _currentTreasure)
                        {
                            _collectTreasureX = x;
                            _collectTreasureY = y;
                            found = true;
                            break;
                        }
                    }
                }

                if (found == true)
                {
                    // Marks the cell collected (2) at once, blocks further openings until
                    // "collected" or "pac" clears the busy flag, and arms the half-second timer
                    // after which PlayGame sends "collect".
                    _collectTreasureTimer = 0.5f;
                    _currentTreasure++;
                    _processingCurrentChest = true;
                    _revealedStatus[_collectTreasureY, _collectTreasureX] = 2;

                    TreasureHuntsAudio.PlayChestOpenSFX();
                    SetAvatarAnimation(0, "PVP_Celebrate", true);

                    Transform chestTransform = _gamePieces[_collectTreasureY, _collectTreasureX].transform.Find("Treasure");
                    if (chestTransform != null)
                    {
                        GameObject chest = chestTransform.FindChildByName("Treasure_Chest").gameObject;
                        if (chest != null)
                        {
                            Animator anim = chest.GetComponent<Animator>();
                            if (anim != null)
                            {
                                anim.SetTrigger("Open");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plays the lock box opening on the cell's fog, then handles what lies beneath. Chest
        /// types get a "Treasure" chest with the next reveal number and a half-second hold before
        /// it may open; any other type is an empty cell marked 2 that shows a gem burst, reports
        /// "empty" with the burst size, and arms the collect timer so the end check runs.
        /// </summary>
        public void RevealFog(int x, int y)
        {
            Transform fogTransform = _gamePieces[y, x].transform.Find("Fog");
            if (fogTransform != null)
            {
                GameObject lockBox = fogTransform.FindChildByName("Lock_Box").gameObject;
                if (lockBox != null)
                {
                    Animator anim = lockBox.GetComponent<Animator>();
                    if (anim != null)
                    {
                        anim.SetTrigger("Open");
                    }
                }
            }

            GameObject chest = null;
            switch (_chestPositions[y,x])
            {
                case EChestType.GEMS:
                    chest = SharedUtils.Instance(_objTreasureChest) as GameObject;
                    chest.name = "Treasure";
                    _movingTimer = 0.5f;
                    _revealedStatus[y, x] = _treasureIndex++;
                    TreasureHuntsAudio.PlayUnlockBox();
                    break;
                case EChestType.AVATAR_ACCESSORY:
                case EChestType.DEN_ACCESSORY:
                    chest = SharedUtils.Instance(_objTreasureChestItem) as GameObject;
                    chest.name = "Treasure";
                    _movingTimer = 0.5f;
                    _revealedStatus[y, x] = _treasureIndex++;
                    TreasureHuntsAudio.PlayUnlockBox();
                    break;
                case EChestType.SAPPHIRES:
                    chest = SharedUtils.Instance(_objTreasureChestSapphire) as GameObject;
                    chest.name = "Treasure";
                    _movingTimer = 0.5f;
                    _revealedStatus[y, x] = _treasureIndex++;
                    TreasureHuntsAudio.PlayUnlockBox();
                    break;
                default:
                    _revealedStatus[y, x] = 2;
                    if (_gemEffect != null)
                    {
                        Destroy(_gemEffect);
                        _gemEffect = null;
                    }

                    // Range with int bounds excludes the max, so count is 0, 1 or 2, picking
                    // small, medium or large; the same number is sent in the "empty" message.
                    int count = UnityEngine.Random.Range(0, 3);
                    switch (count)
                    {
                        case 0:
                            _gemEffect = _objTreasureGemsSmall;
                            TreasureHuntsAudio.PlayPlus5GemsSFX();
                            break;
                        case 1:
                            _gemEffect = _objTreasureGemsMedium;
                            TreasureHuntsAudio.PlayPlus10GemsSFX();
                            break;
                        default:
                            _gemEffect = _objTreasureGemsLarge;
                            TreasureHuntsAudio.PlayPlus15GemsSFX();
                            break;
                    }
                    // Replaces the prefab reference with a fresh instance placed on the cell and
                    // laid flat by the 90 degree rotation about x.
                    _gemEffect = SharedUtils.Instance(_gemEffect) as GameObject;
                    _gemEffect.name = "GemEffect";
                    Vector3 gemPosition = new Vector3(x, 0.0f, -y);
                    _gemEffect.transform.parent = _gamePieces[y, x].transform;
                    _gemEffect.transform.localPosition = gemPosition;
                    _gemEffect.transform.localRotation = Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f));
                    _gemEffect.SetActive(true);
                    MinigameXtHandler.SendMessage(miniGameID, new string[] { "empty", count.ToString() });
                    _collectTreasureTimer = 0.5f;
                    break;
            }

            // Chests use the same (x, 0, -y) offset under the cell root as the fog, so tiles and
            // the touch mapping line up.
            if (chest != null)
            {
                Vector3 position = new Vector3(x, 0.0f, -y);
                chest.transform.parent = _gamePieces[y, x].transform;
                chest.transform.localPosition = position;
                chest.SetActive(true);
            }
        }

        /// <summary>
        /// Ends the hunt only when no chest is being processed, every key is spent, and no cell
        /// holds a reveal number (a value above 0 other than 2), so no revealed chest is still
        /// unopened. Example: if the last key reveals a chest, its status 104 blocks the end until
        /// it is opened and the server reply clears the busy flag.
        /// </summary>
        public void DetectEndGame()
        {
            if (_processingCurrentChest == false && _turnsUsed >= _turnsTotal)
            {
                bool done = true;
                for (int y = 0; y < GRID_SIZE_ROWS; y++)
                {
                    for (int x = 0; x < GRID_SIZE_COLUMNS; x++)
                    {
                        if (_revealedStatus[y, x] > 0 && _revealedStatus[y, x] != 2)
                        {
                            done = false;
                            break;
                        }
                    }
                }
                if (done == true)
                {
                    GCR.instance.StartCoroutine(ShowGreatJob());
                }
            }
        }

        public IEnumerator ShowGreatJob()
        {
            // Waits while the gift popup is open or a gift is queued, so the congratulations popup
            // appears only after it.
            var giftWindow = AJPWWindowManager.GetWindow("UI_Popup_Gift");
            while (giftWindow != null && (giftWindow.IsOpen || UI_Popup_Gift.IsGiftQueued))
            {
                yield return null;
            }

            TreasureHuntsAudio.PlayGreatJobSFX();
            SharedUtils.SetActiveUI(uiManager.popup_treasureHuntCongratulations, true);
        }
        #endregion

        #region Constants
        /// <summary>
        /// Taps are gated on GameState_Started; InitHunt puts the game back to
        /// GameState_WaitForStart.
        /// </summary>
        enum GameState
        {
            GameState_WaitForStart = 0,
            GameState_Started = 1,
            GameState_Ended = 2
        }
        #endregion
    }
}
