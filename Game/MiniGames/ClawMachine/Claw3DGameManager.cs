/*
 * Runs a pay-to-play claw crane minigame whose outcome the server decides before the player
 * steers. MStart picks the machine type and calls InitGame, which shows the pay menu. MenuYes
 * sends 'cp', and the 'cp' reply in HandleMessage either shows the not-enough-gems popup or stores
 * the win flag and prize details and starts play. MUpdate then moves the crane from keyboard or
 * joystick input inside fixed bounds until DropCrane, after which it runs the drop: open, wait,
 * descend, close, hold, check the stored result, rise, show results. A winning check spawns the
 * prize in a coroutine while clawPause holds the claw at the bottom, and the server's 'cw' reply
 * restarts the round through InitGame, after any gift popup has closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.ClawMachine
{

    /// <summary>
    /// Its static instance, which comes through the generic base class, is what ClawButtonHandler
    /// polls for before it animates the physical button.
    /// </summary>
    public class Claw3DGameManager : MiniGameBase<Claw3DGameManager, Claw3DData>
    {
        #region Public Variables
        /// <summary>
        /// When true, MStart keeps the clawType set in the inspector instead of choosing one from
        /// the minigame definition ID.
        /// </summary>
        public bool forceGameMode = false;
        /// <summary>
        /// Its integer value also indexes prizeTypes in SwitchPrizeType, so PLUSHIE selects element
        /// 0 and PRIZE selects element 1.
        /// </summary>
        public CLAWTYPE clawType = CLAWTYPE.PLUSHIE;
        public enum CLAWTYPE
        {
            PLUSHIE,
            PRIZE
        }

        /// <summary>
        /// Whether the game always wins
        /// </summary>
        public bool alwayWin = false;

        /// <summary>
        /// Speed the crane moves along the X and Z axes
        /// </summary>
        public float moveSpeed;

        /// <summary>
        /// How far down the claw moves when dropping
        /// </summary>
        public float clawDropDistY;
        /// <summary>
        /// How fast the claw moves when dropping
        /// </summary>
        public float clawDropSpeed;
        /// <summary>
        /// How long to wait before dropping the claw
        /// </summary>
        public float clawDropDelay;
        /// <summary>
        /// How long to wait before opening claw
        /// </summary>
        public float clawHoldDelay;

        /// <summary>
        /// The left/right bounds of the game, where the crane stops moving
        /// </summary>
        public float boundsX;
        /// <summary>
        /// The front bounds of the game, where the crane stops moving
        /// </summary>
        public float boundsFrontZ;
        /// <summary>
        /// The back bounds of the game, where the crane stops moving
        /// </summary>
        public float boundsBackZ;
        /// <summary>
        /// X of the prize hole to move the crane to after winning
        /// </summary>
        public float moveToXPos = 0;

        /// <summary>
        /// Where the prize will be held to
        /// </summary>
        public Transform giftTrans = null;

        /// <summary>
        /// Prefab of the prize
        /// </summary>
        public GameObject prize = null;

        /// <summary>
        /// Guards CheckForWinner so the result is read and the prize spawned only once per drop;
        /// ResetCrane clears it.
        /// </summary>
        private bool _winnerCheck = false;
        /// <summary>
        /// Copied from the server's answer when the claw reaches the bottom, then read by
        /// ShowResultsText and ShowResultsTextFinished to pick the win or lose path.
        /// </summary>
        private bool _isWinner = false;

        /// <summary>
        /// True from StartMiniGame until the results finish or InitGame runs; together with
        /// _controlsActive it gates all crane logic in MUpdate.
        /// </summary>
        private bool _gameActive = false;
        /// <summary>
        /// Mirrors the last ControlsEnabled call; DropCrane also refuses to start a drop while it
        /// is false.
        /// </summary>
        private bool _controlsActive = false;

        public GameObject menuPopUp;
        public GameObject notEnoughGemsPopUp;
        public UILabel menuPopLabel;
        /// <summary>
        /// Tween group IDs passed to UIUtils.PlayTweenGroup when showing and hiding the quit
        /// confirmation popup.
        /// </summary>
        public int popup_QuitConfirmationTweenIn = 3;
        public int popup_QuitConfirmationTweenOut = 4;
        public GameObject popup_QuitConfirmation = null;
        public GameObject groupButtonFX;
        public GameObject groupCraneStarted;
        public GameObject winnerPopUp;

        public GameObject exitButton;

        /// <summary>
        /// Filled by GetPrize from the prize definition's localized name, or with fixed text when
        /// alwayWin is set.
        /// </summary>
        public string prizeName;

        /// <summary>
        /// For GCR version of Gem display
        /// </summary>
        public UI_Tick playerGems;

        public GameObject resultsObj;
        public GameObject resultsLabelLose;
        public GameObject resultsLabelWin;

        public GameObject winFX;
        public GameObject goTextObj;

        public GameObject dropButton;

        /// <summary>
        /// Crane gameobject
        /// </summary>
        public Transform crane = null;
        /// <summary>
        /// Prize touching claws
        /// </summary>
        public Transform craneClaw = null;
        /// <summary>
        /// Set once in MStart from crane; MUpdate translates and clamps this transform every
        /// steering frame.
        /// </summary>
        private Transform _cachedCraneTransform = null;


        /// <summary>
        /// Crane velocity in units per second. HandleInput adds to X and Z, MUpdate damps and
        /// applies them, and StopClaw zeroes both.
        /// </summary>
        private float _velocityX = 0;
        private float _velocityY = 0;
        private float _velocityZ = 0;

        /// <summary>
        /// Becomes true only after the claw has finished opening and clawDropDelay has passed
        /// (DropClawOnDelay); the claw moves vertically only while it is set.
        /// </summary>
        private bool _canDropClaw = false;
        /// <summary>
        /// Set by DropCrane; switches MUpdate from steering to the drop sequence until ResetCrane
        /// clears it.
        /// </summary>
        private bool _clawDropping = false;
        /// <summary>
        /// Latched at the bottom so that, once the claw starts rising back above clawDropDistY, it
        /// does not descend again.
        /// </summary>
        private bool _clawDropped = false;
        /// <summary>
        /// The claw's resting local Y, captured in MStart; the ascent stops once this height is
        /// reached.
        /// </summary>
        private float _clawStartPosY = 0;
        /// <summary>
        /// Counts down the hold time at the bottom, starting at clawHoldDelay; MStart and
        /// ResetCrane refill it.
        /// </summary>
        private float _clawDelayCounter = 0;

        public ClawButtonBlink buttonBlink;


        #region Joysick
        public UITweener clawLeft = null;
        public UITweener clawRight = null;
        /// <summary>
        /// Kinematic whenever controls are off (see ControlsEnabled); while steering it gets the
        /// same displacement as the crane via MovePosition.
        /// </summary>
        public Rigidbody clawBaseRigidBody = null;
        /// <summary>
        /// On-screen joystick input per axis: its sign moves the crane just like the keyboard axes
        /// do, and its magnitude scales the tilt of the joystick model.
        /// </summary>
        public Vector2 joystickPos = new Vector2(0, 0);
        public Transform joystick = null;
        /// <summary>
        /// Tilt of the joystick model, in degrees, at full deflection.
        /// </summary>
        public float maxJoystickAngle;
        #endregion
        #endregion

        /// <summary>
        /// One-shot latches so OpenClaw and CloseClaw start their tweens and sounds only once per
        /// drop, even though MUpdate calls them every frame; ResetCrane clears them.
        /// </summary>
        private bool clawOpen = false;
        private bool clawClose = false;

        #region Server given variables
        /// <summary>
        /// Whether the server said yes
        /// </summary>
        private bool _serverSaysWin = false;

        /// <summary>
        /// The def ID of the prize
        /// </summary>
        private string _serverPrizeDefId = null;

        /// <summary>
        /// The def type of the prize
        /// For example:
        /// - Avatar Accesory
        /// - Den Accesory
        /// </summary>
        private int _serverPrizeType = 0;

        /// <summary>
        /// Optional color IDs from a winning 'cp' reply; when the first is null, GetPrize falls
        /// back to the first color set of the prize definition.
        /// </summary>
        private string _serverPrizeColorID1 = null;
        private string _serverPrizeColorID2 = null;
        private string _serverPrizeColorID3 = null;
        private string _serverPrizeColorID4 = null;

        #endregion

        /// <summary>
        /// Claw's Gem Cost to play
        /// </summary>
        private int _costToPlay = 0;

        /// <summary>
        /// True while GetPrize is loading and attaching the prize; MUpdate keeps the claw at the
        /// bottom until it is cleared.
        /// </summary>
        private bool clawPause = false;

        public override void MAwake()
        {
            base.MAwake();

            // Takes the ID recorded when this minigame was loaded; it selects the cost definition
            // and addresses every server message.
            miniGameID = MiniGameBase.lastLoadMinigameID;
        }
        public GameObject defaultPrize;
        public GameObject[] prizeTypes;
        public GameObject[] randomPrizeObjects;
        public override void MStart()
        {
            base.MStart();
            _cachedCraneTransform = crane.transform;

            // Read before any drop can begin, because the ascent in MUpdate stops at this height.
            _clawStartPosY = craneClaw.localPosition.y;
            _clawDelayCounter = clawHoldDelay;

            // Definition ID 2931 gives the plushie machine; every other definition ID gives the
            // prize machine.
            if (!forceGameMode)
            {
                //Set clawtype based on game id
                switch (miniGameDef.defID)
                {
                    case "2931":
                        clawType = CLAWTYPE.PLUSHIE;
                        break;
                    default:
                        clawType = CLAWTYPE.PRIZE;
                        break;
                }
            }
            // Enables only the scenery for the chosen type before the pay menu appears.
            SwitchPrizeType(clawType);

            InitGame();
        }

        public override void MOnDestroy()
        {
            base.MOnDestroy();
        }

        public void SwitchPrizeType(CLAWTYPE inType)
        {
            // With an empty array there is nothing to toggle, and indexing below would fail.
            if(prizeTypes.Length <= 0)
            {
                return;
            }
            for(int i = 0; i < prizeTypes.Length; i++)
            {
                prizeTypes[i].SetActive(false);
            }
            // The enum value maps straight to an array index, and out-of-range values fall back to
            // element 0. For example, PRIZE (1) with a one-element array shows element 0.
            int index = (int)inType;
            if(index < 0 || index >= prizeTypes.Length)
            {
                index = 0;
            }
            prizeTypes[index].SetActive(true);
        }

        /// <summary>
        /// Receives messages from infrastructure
        /// </summary>
        /// <param name="inCmd"></param>
        /// <param name="inParams"></param>
        protected override void HandleMessage(string inCmd, string[] inParams)
        {
            base.HandleMessage(inCmd, inParams);

            // For both commands the reply fields handled here start at parameter index 3; index
            // advances as each field is read.
            int index = 3;
            switch (inCmd)
            {
                // Pay to play
                case "cp":

                    //not enough gems to start the machine
                    if (inParams[index] == "-1")
                    {
                        // The server sends -1 at index 3 when the player can't pay. The pay menu
                        // is swapped for the gems popup and the game stays inactive.
                        SharedUtils.SetActiveUI(menuPopUp, false);
                        SharedUtils.SetActiveUI(notEnoughGemsPopUp, true);
                    }
                    //Start the machine
                    else
                    {
                        // Cleared first so a reply without colors does not reuse the colors of an
                        // earlier win.
                        _serverPrizeColorID1 = _serverPrizeColorID2 = _serverPrizeColorID3 = _serverPrizeColorID4 = null;
                        // Reply layout from index 3: a win flag ('1' means win), then the prize
                        // type at 4 and the def ID at 5, then four color IDs at 6 to 9. The color
                        // block is read only when index 6 exists.
                        _serverSaysWin = inParams[index++] == "1";
                        if (_serverSaysWin)
                        {
                            // int.Parse throws a FormatException if the type field is not an
                            // integer.
                            _serverPrizeType = int.Parse(inParams[index++]);
                            _serverPrizeDefId = inParams[index++];
                            if (index < inParams.Length)
                            {
                                _serverPrizeColorID1 = inParams[index++];
                                _serverPrizeColorID2 = inParams[index++];
                                _serverPrizeColorID3 = inParams[index++];
                                _serverPrizeColorID4 = inParams[index++];
                            }
                        }
                        // Called for wins and losses alike; the outcome only shows once the claw
                        // comes back up.
                        StartMiniGame();
                    }

                    break;

                // Play time is up
                case "cw":
                    // In the 'cw' reply, '0' at index 3 means no gift, so the game resets at once;
                    // any other value waits for the gift popup first.
                    ControlsEnabled(false);
                    //Try again
                    if (inParams[index++] == "0")
                    {
                        InitGame();
                    }

                    //Gift
                    else
                    {
                        // Hosted on GCR.instance, so this coroutine's lifetime is tied to that
                        // object rather than to this component.
                        GCR.instance.StartCoroutine(WaitForGiftToRetry());
                    }
                    break;
            }
        }

        /// <summary>
        /// Waits for the Gift popup to close before starting the game over
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitForGiftToRetry()
        {
            // Polls once per frame, first until the gift window is registered, then until it has
            // closed and no further gift is queued. Several queued gifts therefore all show before
            // the pay menu returns.
            FENSANOR.NGUI.AJPWWindow window = null;
            //wait to receive window.
            while ((window = AJPWWindowManager.GetWindow("UI_Popup_Gift")) == null)
                yield return null;
            //wait until it closes
            while (window.IsOpen || UI_Popup_Gift.IsGiftQueued)
                yield return null;
            //game over, retry
            InitGame();
        }

        private void InitGame()
        {
            // The play cost comes from a balance definition chosen by minigame ID; if none is
            // found, the previous _costToPlay and label text stay as they were.
            MiniGameBalanceDef def = GetClawCostDef(miniGameID);

            if(def != null)
            {
                _costToPlay = def.Int;
                string costFormat = LocalizationChartData.GetString("27785");
                // Mathf.Abs shows the cost as a positive number, so a stored -50 displays as 50.
                string insert = System.String.Format(costFormat, Mathf.Abs(_costToPlay));
                menuPopLabel.text = insert;
            }

            if (playerGems)
            {
                // Setting both ends of the gem counter to the current balance leaves it showing a
                // single value while the menu is up.
                playerGems.m_max = UserInfo.Me.Gems;
                playerGems.m_min = UserInfo.Me.Gems;
                playerGems.Reset();
            }

            // Returns to the idle paying state: controls locked, every result and in-game overlay
            // hidden, and only the pay menu visible.
            _gameActive = false;
            ControlsEnabled(false);
            SharedUtils.SetActiveUI(menuPopUp, true);
            ClawAudio.PlayPayToPlay();
            SharedUtils.SetActiveUI(notEnoughGemsPopUp, false);
            SharedUtils.SetActiveUI(winnerPopUp, false);
            SharedUtils.SetActiveUI(resultsObj, false);
            SharedUtils.SetActiveUI(goTextObj, false);
            SharedUtils.SetActiveUI(winFX, false);
            SharedUtils.SetActiveUI(groupButtonFX, false);
            SharedUtils.SetActiveUI(groupCraneStarted, false);

            SharedUtils.SetActiveUI(exitButton, false);

            SharedUtils.SetActiveUI(resultsLabelWin, false);
            SharedUtils.SetActiveUI(resultsLabelLose, false);

            // Clears the drop flags and destroys any prize still held from the last round.
            ResetCrane();
        }


        /// <summary>
        /// Actually start mini game
        /// </summary>
        public void StartMiniGame()
        {
            //Starting the game
            if (!_gameActive)
            {
                // Because of the _gameActive guard, a repeated 'cp' reply during a round only
                // refreshes the gem display.
                _gameActive = true;
                ControlsEnabled(true);
                SharedUtils.SetActiveUI(goTextObj, true);
                SharedUtils.SetActiveUI(groupCraneStarted, false);  
                ClawAudio.PlayPopupGo();

            }

            if (playerGems)
            {
                // The counter range spans the balance plus the play cost down to the balance. For
                // example, 200 gems and a cost of 25 give 225 to 200.
                playerGems.m_max = UserInfo.Me.Gems + _costToPlay;
                playerGems.m_min = UserInfo.Me.Gems;
                playerGems.Reset();
            }
        }

        public override void Success()
        {
            base.Success();
            ControlsEnabled(false);

            // Tells the server the round ended; its 'cw' reply is handled in HandleMessage.
            MinigameXtHandler.SendMessage(miniGameID, new string[] { "cw" });

            ClawAudio.PlayPrize();
        }


        public override void Failure()
        {
            base.Failure();
            // Shows the pay menu and resets the crane right away, with no server round trip.
            menuPopUp.SetActive(true);
            ClawAudio.PlayPayToPlay();
            ControlsEnabled(false);
            ResetCrane();
        }

        private void ControlsEnabled(bool inEnabled)
        {
            _controlsActive = inEnabled;
            SharedUtils.SetActiveUI(dropButton, inEnabled);
            SharedUtils.SetActiveUI(exitButton, inEnabled);

            // Kinematic while disabled, so physics forces don't move the claw base between rounds
            // or while the quit dialog is open.
            clawBaseRigidBody.isKinematic = !inEnabled;
        }
        private void ResetCrane()
        {
            clawClose = false;
            clawOpen = false;
            _canDropClaw = false;
            _clawDropping = false;
            _clawDropped = false;
            _winnerCheck = false;
            _clawDelayCounter = clawHoldDelay;

            // The button stays unlit until MUpdate lights it again on the next steering frame.
            buttonBlink.SetButtonLight(false);

            // Removes the prize object left from the previous round.
            if (prize != null)
            {
                Destroy(prize);
            }
        }

        /// <summary>
        /// Check for winner, if so, give prize
        /// </summary>
        private void CheckForWinner()
        {
            if (!_winnerCheck)
            {
                // Latched first so the following frames at the bottom don't award again.
                _winnerCheck = true;

                // Winner!
                _isWinner = _serverSaysWin;
                
                if (_isWinner)
                {
                    // Only winners get a prize object; losers rise with an empty claw.
                    GivePrize();
                }
            }
        }

        /// <summary>
        /// Loads the prizes
        /// </summary>
        /// <returns></returns>
        private IEnumerator GetPrize()
        {
            // Set before the first yield, so MUpdate holds the claw at the bottom on the same
            // frame GivePrize starts this coroutine.
            clawPause = true;

            BundledDef def = null;

            DenAccessoryDef denAccDef = null;
            AvatarAccessoryDef avAccDef = null;

            // Server types 1 and 2 select the avatar and den accessory charts; any other value
            // leaves def null.
            switch (_serverPrizeType)
            {
                // Avatar accessory
                case 1:
                    avAccDef = AvatarAccessoryChartData.GetDefWithDefID(_serverPrizeDefId);
                    def = avAccDef;
                    break;

                // Den accessory
                case 2:
                    denAccDef = DenAccessoryChartData.GetDefWithDefID(_serverPrizeDefId);
                    def = denAccDef;
                    break;
            }

            float yAngle = 0;
            // Plushie machines show a model of the item actually won, while prize machines pick a
            // random decorative prefab.
            if (clawType == CLAWTYPE.PLUSHIE && !alwayWin)
            {
                GameObject loadedPrize = null;
                yield return StartCoroutine(SharedUtils.GetDenAccessoryModel(def.defID,
                    delegate (GameObject loadedAsset)
                    {
                        loadedPrize = loadedAsset;
                    }, this.gameObject));

                // Keeps waiting frame by frame until the callback has delivered a model; until
                // then the claw stays paused at the bottom.
                while (loadedPrize == null)
                    yield return null;

                if (loadedPrize != null)
                {
                    // Instantiates the loaded asset and strips its mesh and box colliders so it
                    // can ride in the claw.
                    prize = (GameObject)SharedUtils.Instance(loadedPrize);
                    // Destroy these before visual members fetch
                    Interactable.DestroyMeshCollider(prize);
                    Interactable.DestroyBoxCollider(prize);
                    // A second pass removes any MeshCollider still present on the root object.
                    MeshCollider col = prize.GetComponent<MeshCollider>();
                    if (col != null)
                        Destroy(col);

                    // Split them materials so people can't mess with them
                    prize.transform.SplitAllMaterials();

                    // Color priority: the colors the server sent, else the first color set of the
                    // den definition, else that of the avatar definition.
                    if (_serverPrizeColorID1 != null)
                    {
                        SharedUtils.ChangeColor(prize, _serverPrizeColorID1, _serverPrizeColorID2, _serverPrizeColorID3, _serverPrizeColorID4);
                    }
                    else if (denAccDef != null)
                    {
                        SharedUtils.ChangeColor(prize, denAccDef.colorDefIDs[0][0], denAccDef.colorDefIDs[0][1], denAccDef.colorDefIDs[0][2], denAccDef.colorDefIDs[0][3]);
                    }
                    else if (avAccDef != null)
                    {
                        SharedUtils.ChangeColor(prize, avAccDef.colorDefIDs[0][0], avAccDef.colorDefIDs[0][1], avAccDef.colorDefIDs[0][2], avAccDef.colorDefIDs[0][3]);
                    }
                }

                // Plushie models are turned 180 degrees about Y when attached.
                yAngle = 180;
            }
            else if (clawType == CLAWTYPE.PRIZE)
            {
                if (randomPrizeObjects.Length > 0)
                {
                    // Random.Range with int arguments excludes the maximum, so any index from 0 to
                    // Length-1 can be picked.
                    int rand = UnityEngine.Random.Range(0, randomPrizeObjects.Length);
                    GameObject prizePrefab = null;
                    // An empty slot in the list falls back to defaultPrize.
                    if (randomPrizeObjects[rand] != null)
                    {
                        prizePrefab = randomPrizeObjects[rand];
                    }
                    else
                    {
                        prizePrefab = defaultPrize;
                    }
                    prize = (GameObject)SharedUtils.Instance(prizePrefab, Vector3.zero, Quaternion.identity);
                }
            }
            // Parented to giftTrans at its local origin so the prize moves up with the claw.
            prize.transform.parent = giftTrans;
            prize.transform.localPosition = Vector3.zero;
            prize.transform.localEulerAngles = new Vector3(0, yAngle, 0);

            if (!alwayWin)
            {
                // Only a purchasable definition supplies a name; otherwise prizeName keeps its
                // previous value.
                PurchasableDef pDef = def as PurchasableDef;
                if (pDef != null)
                {
                    prizeName = LocalizationChartData.GetString(pDef.localizedNameID);
                }
            }
            else
            {
                prizeName = "Prize!";
            }

            // Lets MUpdate resume raising the claw.
            clawPause = false;
        }

        /// <summary>
        /// Give Prize
        /// </summary>
        private void GivePrize()
        {
            ClawAudio.PlayItemPickup();
            // The sound plays at once, while the prize appears only once loading finishes.
            StartCoroutine(GetPrize());
        }

        /// <summary>
        /// Show winning or losing text
        /// </summary>
        private void ShowResultsText()
        {
            // Turning controls off also stops MUpdate's drop branch, so this runs once per round.
            ControlsEnabled(false);

            if (_isWinner)
            {
                SharedUtils.SetActiveUI(resultsLabelWin, true);
                SharedUtils.SetActiveUI(resultsLabelLose, false);
                SharedUtils.SetActiveUI(winFX, true);
                ClawAudio.PlayPopupWinner();
            }
            else
            {
                SharedUtils.SetActiveUI(resultsLabelWin, false);
                SharedUtils.SetActiveUI(resultsLabelLose, true);
                ClawAudio.PlayPopupGoodTry();
            }

            SharedUtils.SetActiveUI(resultsObj, true);
        }
        public void ShowResultsTextFinished()
        {
            _gameActive = false;
            SharedUtils.SetActiveUI(resultsObj, false);

            // Re-enabling and rewinding the tween lets it play from the start the next time
            // resultsObj is shown.
            resultsObj.GetComponent<UITweener>().enabled = true;
            resultsObj.GetComponent<UITweener>().ResetToBeginning();

            SharedUtils.SetActiveUI(winFX, false);
            if (_isWinner)
            {
                // The outcome passed on is the server's decision stored at check time.
                GameOver(EWinCondition.SUCCESS);
            }
            else
            {
                GameOver(EWinCondition.FAILURE);
            }
        }
        public void GoTextFinished()
        {
            SharedUtils.SetActiveUI(goTextObj, false);
            // Rewinds the GO tween the same way, so it can play again next round.
            goTextObj.GetComponent<UITweener>().enabled = true;
            goTextObj.GetComponent<UITweener>().ResetToBeginning();

            // The button effects appear once GO has played; DropCrane hides them again.
            SharedUtils.SetActiveUI(groupButtonFX, true);
        }

        /// <summary>
        /// Crane should be dropped based on joystick input
        /// </summary>
        public void DropCrane()
        {
            // Ignored while a drop is running or controls are off, so repeated presses start only
            // one drop.
            if (!_clawDropping && _controlsActive)
            {
                _clawDropping = true;
                SharedUtils.SetActiveUI(groupCraneStarted, true);
                SharedUtils.SetActiveUI(groupButtonFX, false);
                ClawAudio.PlayDropButton();
            }
        }

        /// <summary>
        /// Accept received prize
        /// </summary>
        public void AcceptPrize()
        {
            
        }

        /// <summary>
        /// Trash a received prize
        /// </summary>
        public void DenyPrize()
        {
            
        }

        public void MenuYes()
        {
            Replay();
            SharedUtils.SetActiveUI(menuPopUp, false);
            ClawAudio.PlayInsertCoin();

            // Requests payment; the server's 'cp' reply in HandleMessage decides whether play
            // starts.
            MinigameXtHandler.SendMessage(miniGameID, new string[] { "cp" });
        }

        public void MenuNo()
        {
            ExitGame();
        }

        public override void ExitGame()
        {
            base.ExitGame();
        }

        public void LeaveGame()
        {
            // Zero time scale makes Time.deltaTime zero and pauses WaitForSeconds, which freezes
            // crane motion and the drop delay while the dialog is open.
            Time.timeScale = 0;
            SharedUtils.SetActiveUI(exitButton, false);
            ControlsEnabled(false);
            popup_QuitConfirmation.SetActive(true);
            UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn);
        }

        public void QuitConfirm_Yes()
        {
            ExitGame();
        }
        public void QuitConfirm_No()
        {
            // Undoes LeaveGame: resumes time, shows the exit button, enables controls and plays
            // the hide tween.
            Time.timeScale = 1;
            SharedUtils.SetActiveUI(exitButton, true);
            ControlsEnabled(true);
            UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenOut);
        }

        /// <summary>
        /// Close claw
        /// </summary>
        private void CloseClaw()
        {
            // MUpdate calls this every frame at the bottom, so the latch runs the close tween and
            // sound only once.
            if (!clawClose)
            {
                clawClose = true;
                ClawAudio.StopLoopingClawSounds();
                // Playing the opening tweens backwards returns both halves to their closed pose.
                clawLeft.PlayReverse();
                clawRight.PlayReverse();
                ClawAudio.PlayClose();
            }
        }

        /// <summary>
        /// Open claw
        /// </summary>
        private void OpenClaw()
        {
            // Called every frame of the drop; the latch starts the opening tween only on the
            // first.
            if (!clawOpen)
            {
                clawOpen = true;
                clawLeft.PlayForward();
                clawRight.PlayForward();
                ClawAudio.PlayOpen();
                
            }
        }

        public void OpenClawFinished()
        {
            // Once the claw is open, the descent is scheduled after clawDropDelay; this is skipped
            // if descent is already allowed.
            if (!_canDropClaw)
            {
                StartCoroutine(DropClawOnDelay(clawDropDelay));
            }
        }

        IEnumerator DropClawOnDelay(float delayTime)
        {
            // Uses scaled time, so the wait pauses while LeaveGame has stopped time.
            yield return new WaitForSeconds(delayTime);
            _canDropClaw = true;
            ClawAudio.PlayLower();
        }

        #region Input
        /// <summary>
        /// Handle keyboard input
        /// </summary>
        private void HandleInput()
        {
            //rotate
            Vector2 turn = Vector2.zero;
            // Keyboard and joystick combine: a sign from either adds moveSpeed to the velocity
            // each frame, but only joystickPos tilts the model. For example, joystickPos.x of 0.5
            // with maxJoystickAngle 20 tilts it -10 degrees about Z.
            if (Input.GetAxis("Horizontal") > 0 || joystickPos.x > 0)
            {
                _velocityX += moveSpeed;
                turn = new Vector2(turn.x, -maxJoystickAngle * joystickPos.x);
                ClawAudio.PlayServo();
            }
            else if (Input.GetAxis("Horizontal") < 0 || joystickPos.x < 0)
            {
                _velocityX -= moveSpeed;
                turn = new Vector2(turn.x, -maxJoystickAngle * joystickPos.x);
                ClawAudio.PlayServo();
            }
            if (Input.GetAxis("Vertical") > 0 || joystickPos.y > 0)
            {
                _velocityZ += moveSpeed;
                // Forward and back input tilts the joystick about X, while left and right input
                // above tilts it about Z.
                turn = new Vector2(maxJoystickAngle * joystickPos.y, turn.y);
                ClawAudio.PlayServo();
                
            }
            else if (Input.GetAxis("Vertical") < 0 || joystickPos.y < 0)
            {
                _velocityZ -= moveSpeed;
                turn = new Vector2(maxJoystickAngle * joystickPos.y, turn.y);
                ClawAudio.PlayServo();
            }
            
            joystick.eulerAngles = new Vector3(turn.x, 0, turn.y);
            // Euler angles come back in the 0–360 range, so this matches only when both tilts are
            // zero; keyboard-only input therefore stops the looping sounds each frame.
            if (joystick.eulerAngles == Vector3.zero)
            {
                ClawAudio.StopLoopingClawSounds();
            }

            // Make it drop
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
            {
                // Space or Return drops the claw, the same as the on-screen button.
                DropCrane();
            }
        }

        public void StopClaw()
        {
            // Leaves the position as it is; only horizontal velocity is cleared.
            _velocityX = 0;
            _velocityZ = 0;
        }

        #endregion
        public override void MUpdate()
        {
            base.MUpdate();

            // Nothing moves unless a round is running with controls on, which also freezes any
            // drop while the quit dialog or the results are showing.
            if (_gameActive && _controlsActive)
            {
                if (!_clawDropping)
                {
                    // Lit on every steering frame; the drop branch turns it off.
                    buttonBlink.SetButtonLight(true);

                    HandleInput();

                    // Decellerate velocity
                    if (_velocityX != 0 || _velocityZ != 0)
                    {
                        // Damping applies per frame after input adds to the velocity, so holding a
                        // direction settles at v = 0.9(v + moveSpeed), i.e. nine times moveSpeed.
                        // For example, moveSpeed 2 settles at 18.
                        _velocityX *= 0.9f;
                        _velocityZ *= 0.9f;
                    }

                    // Update position based on velocity
                    _cachedCraneTransform.Translate(_velocityX * Time.deltaTime, 0, _velocityZ * Time.deltaTime);

                    //Keep crane in bounds, stop velocity
                    if (_cachedCraneTransform.localPosition.x <= -boundsX)
                    {
                        // Clamps the crane's local position to X within ±boundsX and Z between
                        // boundsFrontZ and boundsBackZ, zeroing the velocity on a clamped axis so
                        // it stops pushing outward.
                        _cachedCraneTransform.localPosition = new Vector3(-boundsX, _cachedCraneTransform.localPosition.y, _cachedCraneTransform.localPosition.z);
                        _velocityX = 0;
                    }
                    else if (_cachedCraneTransform.localPosition.x >= boundsX)
                    {
                        _cachedCraneTransform.localPosition = new Vector3(boundsX, _cachedCraneTransform.localPosition.y, _cachedCraneTransform.localPosition.z);
                        _velocityX = 0;
                    }

                    if (_cachedCraneTransform.localPosition.z <= boundsFrontZ)
                    {
                        _cachedCraneTransform.localPosition = new Vector3(_cachedCraneTransform.localPosition.x, _cachedCraneTransform.localPosition.y, boundsFrontZ);
                        _velocityZ = 0;
                    }
                    else if (_cachedCraneTransform.localPosition.z >= boundsBackZ)
                    {
                        _cachedCraneTransform.localPosition = new Vector3(_cachedCraneTransform.localPosition.x, _cachedCraneTransform.localPosition.y, boundsBackZ);
                        _velocityZ = 0;
                    }

                    //Move rigidbody 
                    clawBaseRigidBody.MovePosition(clawBaseRigidBody.position + new Vector3(_velocityX * Time.deltaTime, 0, _velocityZ * Time.deltaTime));

                    // The rigidbody is clamped against the same bounds, but using its world
                    // position rather than the crane's local position.
                    if (clawBaseRigidBody.position.x <= -boundsX)
                    {
                        clawBaseRigidBody.MovePosition(new Vector3(-boundsX, clawBaseRigidBody.position.y, clawBaseRigidBody.position.z));
                    }
                    else if (clawBaseRigidBody.position.x >= boundsX)
                    {
                        clawBaseRigidBody.MovePosition(new Vector3(boundsX, clawBaseRigidBody.position.y, clawBaseRigidBody.position.z));
                    }

                    if (clawBaseRigidBody.position.z <= boundsFrontZ)
                    {
                        clawBaseRigidBody.MovePosition(new Vector3(clawBaseRigidBody.position.x, clawBaseRigidBody.position.y, boundsFrontZ));
                    }
                    else if (clawBaseRigidBody.position.z >= boundsBackZ)
                    {
                        clawBaseRigidBody.MovePosition(new Vector3(clawBaseRigidBody.position.x, clawBaseRigidBody.position.y, boundsBackZ));
                    }
                }

                // Dropping claw
                else
                {
                    // Drop phase: the joystick is centered, the light turned off, horizontal
                    // velocity cleared, and the claw opened through its one-shot latch.
                    joystick.eulerAngles = new Vector3(0, 0, 0);
                    buttonBlink.SetButtonLight(false);
                    StopClaw();

                    OpenClaw();

                    if (_canDropClaw)
                    {
                        // Go down until limit then go back up
                        if (craneClaw.localPosition.y >= clawDropDistY && !_clawDropped)
                        {
                            // Descends at clawDropSpeed until local Y falls below clawDropDistY.
                            // For example, a start of 2, a limit of -1 and a speed of 3 take about
                            // one second.
                            craneClaw.Translate(0, -clawDropSpeed * Time.deltaTime, 0);
                        }
                        // Stop at start height after a certain amount of time
                        else
                        {
                            // Bottom reached: this latch keeps the claw from descending again once
                            // it rises back above the limit.
                            _clawDropped = true;

                            CloseClaw();

                            //Close Delay
                            if (_clawDelayCounter <= 0)
                            {
                                // Reached every frame after the hold ends, but the _winnerCheck
                                // latch makes it act only once.
                                CheckForWinner();

                                if (!clawPause)
                                {
                                    // Move back up to start pos
                                    if (craneClaw.localPosition.y <= _clawStartPosY)
                                    {
                                        // Rises at the drop speed; the looping sound stops on the
                                        // frame it passes the start height.
                                        craneClaw.Translate(0, clawDropSpeed * Time.deltaTime, 0);
                                        if (craneClaw.localPosition.y >= _clawStartPosY)
                                        {
                                            ClawAudio.StopLoopingClawSounds();
                                        }
                                    }
                                    // Reset game
                                    else if (_gameActive)
                                    {
                                        // Called once the claw is back at its start height;
                                        // ShowResultsText disables controls, so this branch stops
                                        // running afterwards.
                                        ShowResultsText();
                                    }
                                }
                            }
                            // decrease
                            else
                            {
                                // Hold timer at the bottom. The retract sound plays on the frame
                                // it runs out, and the check and rise begin the next frame.
                                _clawDelayCounter -= Time.deltaTime;
                                if(_clawDelayCounter <= 0)
                                {
                                    ClawAudio.PlayRetract();
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps minigame IDs to cost balance definition IDs, with unlisted IDs getting a default
        /// definition; the chart lookup's result is returned as is and null-checked in InitGame.
        /// </summary>
        public MiniGameBalanceDef GetClawCostDef(string minigameID)
        {
            MiniGameBalanceDef def = null;

            switch (minigameID)
            {
                //Lasy Lotto
                case "27649":
                    def = MiniGameBalanceChartData.GetDefWithDefID("27781");
                    break;

                //True Treasure
                case "27763":
                    def = MiniGameBalanceChartData.GetDefWithDefID("27782");
                    break;

                //High Rollers
                case "27764":
                    def = MiniGameBalanceChartData.GetDefWithDefID("27775");
                    break;

                default:
                    def = MiniGameBalanceChartData.GetDefWithDefID("27778");
                    break;
            }
            return def;
        }
    }
}
