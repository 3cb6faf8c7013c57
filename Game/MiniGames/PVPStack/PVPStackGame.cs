/*
 * Runs a two-player cake-stacking match, from the server's start parameters to the judged result
 * and gem payout. HandleStartMessage puts the local user on player1 and the other player on
 * player2, then SetupGame loads the avatars, records camera poses and shows the how-to-play panel.
 * Closing that panel sends "ready". The "start" message seeds and builds one shared layer list and
 * places the bonus-height markers. When the countdown completes, both stackers start and the round
 * timer runs in MUpdate. Local stacks and drops are sent to the server and the opponent's arrive
 * as messages; when the timer ends, the cameras pull back and BeginJudging scores three categories
 * and pays gems.
 */
using DG.DeInspektor.Attributes;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


namespace MiniGames.PVPStack
{
    /// <summary>
    /// Holds the two Player records, the shared layer list and the round timer. The public On...
    /// and Report... methods turn stack, drop, fall, combo and UI events into camera moves, gem
    /// awards and network messages.
    /// </summary>
    public class PVPStackGame : PVPGameBase<PVPStackGame, PVPStackData>
    {
        #region Serialized Fields

        /// <summary>
        /// Checked for null only in HandleStartMessage, SetupGame and ReportHowToPlayClosed; every
        /// other use calls it directly.
        /// </summary>
        [SerializeField]
        private PVPStackUI _uiManager;

        [Header("Debug")]

        public bool allow2ndPlayerInput = false;

        /// <summary>
        /// Copied from the local stacker every frame while the round timer runs; BeginJudging
        /// compares these two copies, not the stackers, for the accuracy category.
        /// </summary>
        [DeDisabled(disabledFieldName: nameof(disabledBool), condition: Condition.NotOptional)]
        [DeComment("*Accuracy = lower score wins")]
        [DeBeginGroup]
        public float accuracyPlayer;

        [DeDisabled(disabledFieldName: nameof(disabledBool), condition: Condition.NotOptional)]
        public float accuracyOpponent;

        /// <summary>
        /// Mirrors each stacker's StackComboScore when a combo change is reported and is zeroed by
        /// the start message; judging does not read it.
        /// </summary>
        [DeDisabled(disabledFieldName: nameof(disabledBool), condition: Condition.NotOptional)]
        [DeComment("*Stack Combo = higher score wins")]
        public int stackComboPlayer;

        [DeDisabled(disabledFieldName: nameof(disabledBool), condition: Condition.NotOptional)]
        [DeEndGroup]
        public int stackComboOpponent;
        /// <summary>
        /// Named by the DeDisabled attributes above as their controlling field; NonSerialized keeps
        /// it out of saved scene data, so it is true at start.
        /// </summary>
        [System.NonSerialized]
        public bool disabledBool = true;

        /// <summary>
        /// Turned off while the how-to-play panel shows in SetupGame and turned back on by the
        /// start message.
        /// </summary>
        public Camera avatarUICam;

        public ParticleSystem cakeFallFxPrefab;

        /// <summary>
        /// When null, SetBonusHeights returns early and no height bonus markers are built.
        /// </summary>
        public GameObject bonusHeightIndicatorPrefab;

        [Header("Cake Layer Groups")]

        public float baseSpeedMin = 0.5f;
        public float baseSpeedMax = 1.5f;
        /// <summary>
        /// Layers per group in BuildLayerMovements; the final group gets 50 more.
        /// </summary>
        public int layersPerGroup = 7;
        /// <summary>
        /// Layer size for the first group; each later group subtracts a shrink amount that itself
        /// is scaled by 0.88 per group.
        /// </summary>
        public float groupStartSize = 1.5f;
        public float groupStartShrinkSize = 0.2f;
        public float groupShrinkSizeDeccel = 0.01f;
        /// <summary>
        /// Speed multiplier for the first group; groupSpeedMultiplierAccel is added after every
        /// group and also inside a group each time the layer counter reaches a non-zero multiple of
        /// layers.Count.
        /// </summary>
        public float groupStartSpeedMultiplier = 1.0f;
        public float groupSpeedMultiplierAccel = 0.25f;

        #endregion

        #region Private Fields

        /// <summary>
        /// The local user's side of the scene, whatever order the server lists players in;
        /// HandleStartMessage always assigns _me to player1 and _opponent to player2.
        /// </summary>
        public Player player1 = new Player();
        public Player player2 = new Player();

        /// <summary>
        /// Null until HandleStartMessage runs, so the methods that use them depend on the start
        /// message having arrived.
        /// </summary>
        private Player _me;
        private Player _opponent;

        /// <summary>
        /// Two entries in server order, filled in HandleStartMessage and passed to SetUpAvatars;
        /// Player.playerInfoIndex points into it.
        /// </summary>
        private MiniGameAvatarInfo[] _storedPlayerInfo;

        /// <summary>
        /// Built from the start-message seed; both stackers are handed this same instance when the
        /// countdown ends.
        /// </summary>
        private List<LayerMovementInfo> _layerMovements;
        /// <summary>
        /// layers, cakeColors and frostingColors are indexed by the same shuffled positions 0 to
        /// layers.Count-1, so both colour lists need at least as many entries as layers.
        /// </summary>
        public List<LayerType> layers;
        public List<Color> cakeColors;
        public List<Color> frostingColors;

        /// <summary>
        /// True from the start message until the timer runs out; while it is false and no result is
        /// set, an opponent leaving ends the session.
        /// </summary>
        private bool _gameplayStarted;
        /// <summary>
        /// Seconds left in the round; zero means no round is running, which also turns off the
        /// per-frame work and the debug keys in MUpdate.
        /// </summary>
        private float _gameplayTimer;

        #endregion



        #region Properties

        /// <summary>
        /// Whole seconds for display, rounded up, so 9.2 seconds reads as 10 and only an exact 0
        /// reads as 0.
        /// </summary>
        public int GameplayTimer
        {
            get { return Mathf.CeilToInt(_gameplayTimer); }
        }

        #endregion



        #region MonoBehaviour

        public override void MAwake()
        {
            base.MAwake();


            // Baseline heights for UpdatePlayerCamera, captured before any tween moves the
            // cameras.
            player1.startCameraHeight = player1.gameCam.transform.position.y;
            player2.startCameraHeight = player2.gameCam.transform.position.y;
        }

        public override void MStart()
        {
            base.MStart();
        }

        public override void MUpdate()
        {
            base.MUpdate();

            if (_gameplayTimer > 0)
            {
                // Comparing the rounded value before and after the decrement makes the
                // final-seconds cue fire once, on the frame the display first drops to 10: for
                // example, 10.02 rounds to 11 and 9.99 rounds to 10.
                int prevTime = GameplayTimer;
                _gameplayTimer -= Time.deltaTime;

                int curTime = GameplayTimer;
                // OnGameFinished runs once, because the clamp below leaves the timer at 0 and this
                // block is skipped on later frames.
                if (_gameplayTimer <= 0)
                {
                    OnGameFinished();
                }
                if (prevTime != curTime && curTime == 10)
                {
                    _uiManager.OnFinalSeconds();
                }
                _gameplayTimer = Mathf.Max(0.0f, _gameplayTimer);

                // Refreshed every frame, so the judged values match the stackers at the moment the
                // timer stops.
                accuracyPlayer = _me.stacker.StackAccuracy;
                accuracyOpponent = _opponent.stacker.StackAccuracy;

                // While the opponent's stacker is enabled, debug keys inject opponent events
                // through SpoofMiniGameMessageForFakeServer. The array mirrors the received
                // layout, with the height at index 3 and the offset at index 4, which is where
                // RecieveOpponentStacked reads it.
                if (_opponent.stacker.enabled)
                {
                    if (Input.GetKeyDown(KeyCode.Space))
                    {
                        int height = _opponent.stacker.StackHeight;
                        float stackOffset = 0;
                        SpoofMiniGameMessageForFakeServer(new string[] { "mm", "", "stacked", height.ToString(), stackOffset.ToString() });
                    }
                    else if (Input.GetKeyDown(KeyCode.D))
                    {
                        SpoofMiniGameMessageForFakeServer(new string[] { "mm", "", "dropped" });
                    }
                }
            }
        }

        public override void MOnDestroy()
        {
            base.MOnDestroy();

        }

        #endregion




        #region Message Handlers

        protected override void StartGame()
        {
            base.StartGame();

            SpoofMiniGameStartForFakeServer();
        }

        /// <summary>
        /// Restores the cameras to the poses saved by InitPlayerCameras, empties both stacks and
        /// seats both avatars. It then repeats the ready handshake through ReportHowToPlayClosed,
        /// which also hides the previous winner effects.
        /// </summary>
        public override void DoRematch()
        {
            base.DoRematch();

            ResetPlayerCameras();
            player1.stacker.ClearStack();
            player2.stacker.ClearStack();

            SetAvatarAnimation(player1.playerInfoIndex, "Action_Sit", false);
            SetAvatarAnimation(player2.playerInfoIndex, "Action_Sit", false);

            ReportHowToPlayClosed();
        }

        /// <summary>
        /// Parses the start parameters, maps the local user onto player1, builds the avatar info
        /// and starts SetupGame.
        /// </summary>
        protected override void HandleStartMessage(string[] inParams)
        {
            base.HandleStartMessage(inParams);

            // Indices 0 to 2 are not read here and index 3 holds the room id, so reading starts at
            // 4. Player ids are at 4 and 5, then the avatar id and user name for server entry 0 at
            // 6 and 7, and for entry 1 at 8 and 9.
            int paramIndex = 3;
            paramIndex++;   // room id
            
            int playerID1 = int.Parse(inParams[paramIndex++]);
            int playerID2 = int.Parse(inParams[paramIndex++]);

            _storedPlayerInfo = new MiniGameAvatarInfo[2];
            _storedPlayerInfo[0].avatarInvId = int.Parse(inParams[paramIndex++]);
            _storedPlayerInfo[0].userName = inParams[paramIndex++];
            // Display names come from UserInfo lookups by user name.
            _storedPlayerInfo[0].userNameForDisplay = UserInfo.GetByUserName(_storedPlayerInfo[0].userName).GetUserName(true);
            _storedPlayerInfo[0].parentToTransform = true;
            _storedPlayerInfo[0].avatarActorDefID = "27400";

            _storedPlayerInfo[1].avatarInvId = int.Parse(inParams[paramIndex++]);
            _storedPlayerInfo[1].userName = inParams[paramIndex++];
            _storedPlayerInfo[1].userNameForDisplay = UserInfo.GetByUserName(_storedPlayerInfo[1].userName).GetUserName(true);
            _storedPlayerInfo[1].parentToTransform = true;
            _storedPlayerInfo[1].avatarActorDefID = "27400";

            _me = player1;
            _opponent = player2;
            // player1 is always the local view and player2 the opponent's. Only the server index
            // order is swapped when the local user is listed second. The local user is found by
            // comparing against entry 0.
            if (_storedPlayerInfo[0].userName == UserInfo.Me.UserName)
            {
                _me.playerId = playerID1;
                _me.playerInfoIndex = 0;
                _opponent.playerId = playerID2;
                _opponent.playerInfoIndex = 1;
            }
            else
            {
                _me.playerId = playerID2;
                _me.playerInfoIndex = 1;
                _opponent.playerId = playerID1;
                _opponent.playerInfoIndex = 0;
            }
            // Each avatar entry gets its side's position transform: the local user's entry gets
            // player1's and the other entry gets player2's, whatever the server order.
            _storedPlayerInfo[_me.playerInfoIndex].avatarTransform = player1.position;
            _storedPlayerInfo[_opponent.playerInfoIndex].avatarTransform = player2.position;

            if (_uiManager)
            {
                _uiManager.SetPlayerNameText(PVPPlayer.Player1, _storedPlayerInfo[_me.playerInfoIndex].userNameForDisplay);
                _uiManager.SetPlayerNameText(PVPPlayer.Player2, _storedPlayerInfo[_opponent.playerInfoIndex].userNameForDisplay);
            }

            if (player1.glowLineRenderer)
            {
                // Renderer.material returns a per-renderer material instance, so fading it in
                // DoGreatStackLineFx affects only this side.
                player1.glowLineMat = player1.glowLineRenderer.material;
            }
            if (player2.glowLineRenderer)
            {
                player2.glowLineMat = player2.glowLineRenderer.material;
            }

            // Setup continues over later frames so that avatar loading can be awaited.
            StartCoroutine(SetupGame());
        }

        protected override void HandleLeaveMessage(string[] inParams)
        {
            base.HandleLeaveMessage(inParams);

            // Leaves automatically only before the round begins and while no result is set; after
            // that, this handler adds nothing to the base behaviour.
            if (!_gameplayStarted && winCondition == EWinCondition.NOT_AVAILABLE)
            {
                // Stops SetupGame and any other coroutine on this component before scheduling the
                // exit.
                StopAllCoroutines();
                StartCoroutine(LeaveGame());
            }
        }

        private IEnumerator LeaveGame()
        {
            yield return new WaitForSeconds(0.5f);
            ExitGame();
        }

        /// <summary>
        /// Loads the avatars and waits for them, then sets their render layers, records camera
        /// poses, flags the opponent's stacker and opens the how-to-play panel. It stops early if
        /// the opponent has left at either check.
        /// </summary>
        private IEnumerator SetupGame()
        {
            // One frame passes before the first OpponentLeft check.
            yield return null;
            if (OpponentLeft)
            {
                yield break;
            }

            SetUpAvatars(_storedPlayerInfo);

            while (!AllAvatarsFinishedLoading())
            {
                yield return null;
            }

            if (OpponentLeft)
            {
                yield break;
            }

            // put in the proper layer. It should match the layer of the nametag.  Note that the Nametag is ALWAYS a child of the avatar.
            SetAvatarLayer(_me.playerInfoIndex, _me.position.gameObject.layer);
            SetAvatarLayer(_opponent.playerInfoIndex, _opponent.position.gameObject.layer);

            // Camera poses are recorded here, after setup, and ResetPlayerCameras restores them on
            // rematch.
            InitPlayerCameras();
            SetupPlayerStackers();

            if (_uiManager)
            {
                avatarUICam.gameObject.SetActive(false);
                _uiManager.ShowHowToPlay();
            }

            yield return null;
        }

        /// <summary>
        /// Sends "ready" to the server, clears old winner effects, then shows the waiting state
        /// until the start message arrives.
        /// </summary>
        public void ReportHowToPlayClosed()
        {
            MinigameXtHandler.SendMessage(miniGameID, new string[] { "ready" });
            HideWinnerFX();

            if (_uiManager)
            {
                _uiManager.ShowWaitingForPlayer();
                _uiManager.ShowCloseButton();
            }

            PVPStackAudio.PlayMusicGameplayIntro();
            SpoofMiniGameMessageForFakeServer(new string[] { "mm", "", "start" });
        }

        /// <summary>
        /// Both stackers receive the same layer list, so each side faces the same sequence of
        /// sizes, speeds, directions and colours. The round timer starts from data.roundLength,
        /// which also activates MUpdate's countdown.
        /// </summary>
        public void ReportCountdownComplete()
        {
            player1.stacker.BeginStack(_layerMovements);
            player2.stacker.BeginStack(_layerMovements);

            _gameplayTimer = data.roundLength;
            _uiManager.ShowRoundTimer();
            PVPStackAudio.PlayMusicGameplay();
        }

        /// <summary>
        /// Resets scores, reads an optional seed at index 3, builds the layer list, positions the
        /// cameras, places the bonus markers and starts the ready-go countdown.
        /// </summary>
        [MinigameMessage("start")]
        public void ReceiveStartMessage(string[] data)
        {
            ResetPlayerSpecificValues();
            stackComboPlayer = 0;
            stackComboOpponent = 0;

            _uiManager.HideWaitingForPlayer();
            _uiManager.ShowHUD();
            avatarUICam.gameObject.SetActive(true);

            // Without a fourth element the seed stays -1 and Random is not reseeded; a non-numeric
            // value makes TryParse write 0, so InitState(0) is used.
            int seed = -1;
            if (data.Length > 3)
            {
                int.TryParse(data[3], out seed);
            }
            BuildLayerMovements(seed);
            UpdatePlayerCamera(player1);
            UpdatePlayerCamera(player2);

            // Rebuilds the bonus markers for both sides, destroying any left from an earlier
            // round.
            SetBonusHeights(_me);
            SetBonusHeights(_opponent);

            _uiManager.ShowReadyGoCountdown();
            // From here on, an opponent leaving no longer triggers the early exit in
            // HandleLeaveMessage.
            _gameplayStarted = true;
        }

        /// <summary>
        /// Reads the offset at index 4 in invariant culture, matching the formatting in
        /// SendStackedMessage; the height at index 3 is not used here.
        /// </summary>
        [MinigameMessage("stacked")]
        public void RecieveOpponentStacked(string[] data)
        {
            float stackOffset = float.Parse(data[4], CultureInfo.InvariantCulture);

            _opponent.stacker.QueueStackPosition(stackOffset);
        }

        [MinigameMessage("dropped")]
        public void RecieveOpponentDropped(string[] data)
        {
            _opponent.stacker.QueueDropped();
        }

        /// <summary>
        /// The offset uses invariant culture, so it is written with a decimal point in any locale.
        /// </summary>
        private void SendStackedMessage(int inStackHeight, float inStackOffset)
        {
            MinigameXtHandler.SendMessage(miniGameID, new string[] { "stacked", inStackHeight.ToString(), inStackOffset.ToString(CultureInfo.InvariantCulture) });
        }

        private void SendDroppedMessage()
        {
            MinigameXtHandler.SendMessage(miniGameID, new string[] { "dropped" });
        }


        /// <summary>
        /// Local and opponent stack events share OnStackedLayer. Only the local one is sent to the
        /// server, because the opponent's stacks already arrive as messages.
        /// </summary>
        public void OnPlayerStackedLayer()
        {
            OnStackedLayer(_me, true);
        }

        public void OnOpponentStackedLayer()
        {
            OnStackedLayer(_opponent, false);
        }

        /// <summary>
        /// Moves the camera up, pays any bonus height just reached, sends the stack to the server
        /// when asked, and plays the stacked sound.
        /// </summary>
        private void OnStackedLayer(Player inPlayer, bool sendMessage)
        {
            UpdatePlayerCamera(inPlayer);

            int height = inPlayer.stacker.StackHeight;

            for (int i = 0; i < data.stackBonusHeights.Length; i++)
            {
                // A bonus pays only while this side's marker for that height is still active.
                // ClearBonusHeightIndicator later deactivates it and the other side's marker, so a
                // claimed height cannot pay again. For example, with bonus heights {10, 20},
                // reaching height 10 pays stackBonusGemAmounts[0].
                if (height == data.stackBonusHeights[i] && inPlayer.heightIndicators[i].activeSelf)
                {
                    int gemsEarned = data.stackBonusGemAmounts[i];
                    inPlayer.earnedGems += gemsEarned;

                    PVPStackAudio.PlayHeightBonus();

                    StartCoroutine(ClearBonusHeightIndicator(inPlayer, i));

                    //Update the UI
                    PVPPlayer playerRole = (PVPPlayer)(inPlayer == _me ? 0 : 1);
                    // PVPPlayer.Player1 is the local user, because _me is always player1's side.
                    _uiManager.ShowHeightBonusGems(playerRole, gemsEarned);

                    if (inPlayer == _me)
                    {
                        _uiManager.UpdatePlayerGemText(inPlayer.earnedGems);
                    }
                    else if (inPlayer == _opponent)
                    {
                        _uiManager.UpdateOpponentGemText(inPlayer.earnedGems);
                    }
                }
            }

            if (sendMessage)
            {
                // StackHeight and LastStackOffset are read after the layer has landed.
                SendStackedMessage(inPlayer.stacker.StackHeight, inPlayer.stacker.LastStackOffset);
            }
            PVPStackAudio.PlayLayerStacked();
        }

        /// <summary>
        /// Flips the active state of every child of the marker, hides the other side's marker for
        /// the same height after 0.5 s, then hides this side's marker after another 0.25 s.
        /// </summary>
        private IEnumerator ClearBonusHeightIndicator(Player inPlayer, int inIndicatorIndex)
        {
            foreach (Transform child in inPlayer.heightIndicators[inIndicatorIndex].transform)
            {
                child.gameObject.SetActive(!child.gameObject.activeSelf);
            }

            var otherPlayer = inPlayer == _me ? _opponent : _me;

            yield return new WaitForSeconds(0.5f);

            otherPlayer.heightIndicators[inIndicatorIndex].SetActive(false);

            yield return new WaitForSeconds(0.25f);

            inPlayer.heightIndicators[inIndicatorIndex].SetActive(false);
        }

        /// <summary>
        /// The target is the stack's camera world height plus the height recorded in MAwake, for
        /// example 3.2 + 5 = 8.2. Killing tweens on the transform first stops an earlier
        /// half-second move from competing with the new one when layers land quickly.
        /// </summary>
        private void UpdatePlayerCamera(Player inPlayer)
        {
            float camHeight = inPlayer.stacker.StackCameraWorldHeight + inPlayer.startCameraHeight;

            DOTween.Kill(inPlayer.gameCam.transform);
            inPlayer.gameCam.transform.DOMoveY(camHeight, 0.5f).SetEase(Ease.OutSine);
        }

        /// <summary>
        /// Only the local side's drop is sent; opponent drops arrive through
        /// RecieveOpponentDropped.
        /// </summary>
        public void OnPlayerDropped()
        {
            SendDroppedMessage();
        }

        public void OnPlayerStackFall(Vector3 inPos)
        {
            OnStackFall(_me, inPos);
        }

        public void OnOpponentStackFall(Vector3 inPos)
        {
            OnStackFall(_opponent, inPos);
        }

        /// <summary>
        /// Tints every particle system under the fall effect, inactive ones included, with the
        /// current cake colour. The object is deactivated before the change and reactivated after
        /// it, so the effect is re-enabled with the new colour.
        /// </summary>
        private void OnStackFall(Player inPlayer, Vector3 inPos)
        {
            Color cakeColor = inPlayer.stacker.GetCurrentCakeColor();

            inPlayer.cakeFallCamFX.gameObject.SetActive(false);

            var childParticles = inPlayer.cakeFallCamFX.gameObject.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var particleSystem in childParticles)
            {
                var main = particleSystem.main;
                main.startColor = cakeColor;
            }

            inPlayer.cakeFallCamFX.gameObject.SetActive(true);
        }

        /// <summary>
        /// Keeps the inspector mirror in step with the stacker before combo gems are awarded.
        /// </summary>
        public void OnPlayerComboScoreChange(int inChange)
        {
            stackComboPlayer = _me.stacker.StackComboScore;
            OnComboScoreChange(_me, inChange);
        }

        public void OnOpponentComboScoreChange(int inChange)
        {
            stackComboOpponent = _opponent.stacker.StackComboScore;
            OnComboScoreChange(_opponent, inChange);
        }

        /// <summary>
        /// PVPPlayer.Player1 maps to the local side. The glow fades to full alpha over 0.25 s and
        /// back once through a two-loop yoyo; killing earlier tweens first avoids overlapping
        /// fades.
        /// </summary>
        public void DoGreatStackLineFx(PVPPlayer inPlayer)
        {
            Player player = inPlayer == PVPPlayer.Player1 ? _me : _opponent;
            if (player.glowLineMat)
            {
                DOTween.Kill(player.glowLineMat);
                player.glowLineMat.DOFade(1.0f, 0.25f)
                    .SetLoops(2, LoopType.Yoyo)
                    .SetEase(Ease.OutCubic);
            }
        }

        /// <summary>
        /// A positive change extends the streak and pays the gem amount for the highest combo level
        /// reached. Zero or a negative change resets the streak, and only non-zero changes show
        /// text.
        /// </summary>
        private void OnComboScoreChange(Player inPlayer, int inChange)
        {
            int gemAmount = 0;

            if (inChange > 0)
            {
                inPlayer.comboStreak++;
                int comboLevelIndex;
                // Searches from the top level down and stops at the first threshold the streak
                // meets, reading gemComboLevels and gemComboLevelAmounts in parallel. For example,
                // levels {1, 3, 5} with amounts {1, 2, 4} and a streak of 4 stop at index 1 and
                // pay 2 gems.
                for (comboLevelIndex = data.gemComboLevelAmounts.Length - 1; comboLevelIndex >= 0; comboLevelIndex--)
                {
                    if (inPlayer.comboStreak >= data.gemComboLevels[comboLevelIndex])
                    {
                        break;
                    }
                }
                gemAmount = data.gemComboLevelAmounts[comboLevelIndex];
                inPlayer.earnedGems += gemAmount;

                if (inPlayer == _me)
                {
                    _uiManager.UpdatePlayerGemText(inPlayer.earnedGems);
                }
                else if (inPlayer == _opponent)
                {
                    _uiManager.UpdateOpponentGemText(inPlayer.earnedGems);
                }
            }
            else
            {
                inPlayer.comboStreak = 0;
            }

            if (inChange != 0)
            {
                PVPPlayer player = (PVPPlayer)(inPlayer == _me ? 0 : 1);
                _uiManager.ShowComboChangeText(player, inChange, gemAmount);
            }
        }

        #endregion



        #region Gameplay

        /// <summary>
        /// Marks which stacker belongs to the opponent; it does nothing until HandleStartMessage
        /// has assigned both sides.
        /// </summary>
        private void SetupPlayerStackers()
        {
            if (_me != null && _opponent != null && _me.stacker != null && _opponent.stacker != null)
            {
                _me.stacker.isOpponentStack = false;
                _opponent.stacker.isOpponentStack = true;
            }
        }

        private void InitPlayerCameras()
        {
            player1.startCameraPos = player1.gameCam.transform.position;
            player1.startCameraRot = player1.gameCam.transform.rotation;
            player2.startCameraPos = player2.gameCam.transform.position;
            player2.startCameraRot = player2.gameCam.transform.rotation;
        }
        private void ResetPlayerCameras()
        {
            player1.gameCam.transform.position = player1.startCameraPos;
            player1.gameCam.transform.rotation = player1.startCameraRot;
            player2.gameCam.transform.position = player2.startCameraPos;
            player2.gameCam.transform.rotation = player2.startCameraRot;
        }

        /// <summary>
        /// Builds the full layer list for a round in 2 × layers.Count groups. Group i uses layer
        /// type and colour set i % layers.Count from two independently shuffled index lists, so
        /// each type appears in two groups, always paired with the same colours.
        /// </summary>
        private void BuildLayerMovements(int inSeed = -1)
        {
            // -1 keeps the current Random state; any other seed makes the Random.Range and
            // Random.value draws below repeat for that seed.
            if (inSeed != -1)
            {
                UnityEngine.Random.InitState(inSeed);
            }

            List<int> cakeIndices = new List<int>();
            List<int> colorIndices = new List<int>();

            for (int i = 0; i < layers.Count; i++)
            {
                cakeIndices.Add(i);
                colorIndices.Add(i);
            }
            SharedUtils.ShuffleList(cakeIndices);
            SharedUtils.ShuffleList(colorIndices);

            _layerMovements = new List<LayerMovementInfo>();
            // With 4 layer types this gives 8 groups.
            int totalGroups = layers.Count * 2;
            float currentSpeedMultiplier = groupStartSpeedMultiplier;
            float currentStartSize = groupStartSize;
            float currentShrink = groupStartShrinkSize;
            // The shrink amount falls to 88% after each group. With the defaults, group sizes run
            // 1.5, 1.3, 1.124 and about 0.969, with shrinks of 0.2, 0.176 and about 0.155.
            float currentShrinkDeccel = 0.88f;




            for (int i = 0; i < totalGroups; i++)
            {
                //fudge: add 50 layers for the last group
                int count = layersPerGroup;
                if (i == totalGroups - 1)
                {
                    count += 50;
                }

                int index = i % layers.Count;

                for (int j = 0; j < count; j++)
                {
                    // Speed is the multiplier minus 0.2, plus 0.0 to 0.4 in steps of 0.1, because
                    // Range's int upper bound is exclusive; with a multiplier of 1.0 that spans
                    // 0.8 to 1.2.
                    float speedMod = currentSpeedMultiplier - 0.2f;
                    float dS = speedMod + UnityEngine.Random.Range(0, 5) * 0.1f;
                    Direction randDir = UnityEngine.Random.value > 0.5f ? Direction.Left : Direction.Right;

                    LayerMovementInfo movementInfo = new LayerMovementInfo(currentStartSize, dS, randDir, layers[cakeIndices[index]],
                    cakeColors[colorIndices[index]], frostingColors[colorIndices[index]]);


                    _layerMovements.Add(movementInfo);

                    // Inside a group the speed also rises after each non-zero multiple of
                    // layers.Count. With layersPerGroup 7 and 4 types it rises after the layer at
                    // j = 4, so the layers at j = 5 and 6 are faster.
                    if (j != 0 && j % layers.Count == 0)
                    {
                        // increase speed slightly
                        currentSpeedMultiplier += groupSpeedMultiplierAccel;
                    }
                }

                currentSpeedMultiplier += groupSpeedMultiplierAccel;
                // decrease start size slightly
                currentStartSize -= currentShrink;
                // decrease the shrink slightly
                currentShrink *= currentShrinkDeccel;
            }
        }

        /// <summary>
        /// Clears _gameplayStarted and starts judging; MUpdate calls it when the timer reaches
        /// zero.
        /// </summary>
        public void OnGameFinished()
        {
            _gameplayStarted = false;

            TransitionToStackJudging();
        }

        private void TransitionToStackJudging()
        {
            player1.stacker.StopStack();
            player2.stacker.StopStack();

            ClearBonusHeightIndicators();

            // A tie picks player1. Both cameras are framed from the taller stack, so the two views
            // share one scale.
            Player tallerPlayer = player1.stacker.StackWorldHeight >= player2.stacker.StackWorldHeight ? player1 : player2;

            float targetHeight = tallerPlayer.stacker.StackWorldHeight;
            float worldOffset = targetHeight / 2;
            // Degrees to radians. The distance is (height + 4) / tan(fov): height 10 at a 60°
            // field of view gives 14 / 1.732, about 8.1 units back, centred at height 5.
            float fovyRadians = 0.017453292f * tallerPlayer.gameCam.fieldOfView;
            float backDist = 1.0f / Mathf.Tan(fovyRadians) * (targetHeight + 4);

            Vector3 localPos = new Vector3(0.0f, worldOffset, -backDist);

            MovePlayerCameraForJudging(player1, localPos);
            MovePlayerCameraForJudging(player2, localPos);

            StartCoroutine(BeginJudging());
        }

        /// <summary>
        /// After a 1 s delay, tweens local Y and Z to the framing position and the rotation to
        /// identity over 1 s; local X is left as it is.
        /// </summary>
        private void MovePlayerCameraForJudging(Player inPlayer, Vector3 localPos)
        {
            inPlayer.gameCam.transform
                .DOLocalMoveY(localPos.y, 1.0f)
                .SetEase(Ease.OutSine)
                .SetDelay(1.0f);
            inPlayer.gameCam.transform
                .DOLocalMoveZ(localPos.z, 1.0f)
                .SetEase(Ease.OutSine)
                .SetDelay(1.0f);
            inPlayer.gameCam.transform
                .DORotateQuaternion(Quaternion.identity, 1.0f)
                .SetEase(Ease.OutSine)
                .SetDelay(1.0f);
        }

        /// <summary>
        /// Waits for the camera move, then scores height (higher wins), accuracy (lower wins) and
        /// gem count (more wins), and shows each category result in turn before the overall winner.
        /// </summary>
        private IEnumerator BeginJudging()
        {
            yield return new WaitForSeconds(1.0f);

            //tween the gem icons
            _uiManager.TweenGemUIPositions(true);

            PVPStackAudio.PlayCameraZoomOut();

            yield return new WaitForSeconds(2.0f);

            //turn off round timer
            _uiManager.HideRoundTimer();
            _uiManager.HideJudgementContinueButton();
            //turn judgement UI on. 
            _uiManager.ShowJudgementScreen();

            int myScore = 0;
            int opponentScore = 0;

            int myGemsWon = 0;
            int opponentGemsWon = 0;

            // Each category gives its winner one point and gemsPerCategoryWin; a tie gives both
            // sides the gems and neither side the point.
            PVPPlayer categoryWinner = PVPPlayer.Player1;

            if (_me.stacker.StackHeight > _opponent.stacker.StackHeight)
            {
                myScore++;
                myGemsWon += data.gemsPerCategoryWin;
                categoryWinner = PVPPlayer.Player1;
            }
            else if (_opponent.stacker.StackHeight > _me.stacker.StackHeight)
            {
                opponentScore++;
                opponentGemsWon += data.gemsPerCategoryWin;
                categoryWinner = PVPPlayer.Player2;
            }
            else
            {
                myGemsWon += data.gemsPerCategoryWin;
                opponentGemsWon += data.gemsPerCategoryWin;
                categoryWinner = PVPPlayer.Both;
            }

            yield return StartCoroutine(_uiManager.ShowCategory(JudgingCategory.Height, categoryWinner, 1.0f, true));

            if (accuracyPlayer < accuracyOpponent)
            {
                myScore++;
                myGemsWon += data.gemsPerCategoryWin;
                categoryWinner = PVPPlayer.Player1;
            }
            else if (accuracyOpponent < accuracyPlayer)
            {
                opponentScore++;
                opponentGemsWon += data.gemsPerCategoryWin;
                categoryWinner = PVPPlayer.Player2;
            }
            else
            {
                myGemsWon += data.gemsPerCategoryWin;
                opponentGemsWon += data.gemsPerCategoryWin;
                categoryWinner = PVPPlayer.Both;
            }

            yield return StartCoroutine(_uiManager.ShowCategory(JudgingCategory.Accuracy, categoryWinner, 1.0f, true));

            // Compares earnedGems from height bonuses and combos, before any judging gems are
            // added.
            if (_me.earnedGems > _opponent.earnedGems)
            {
                myScore++;
                myGemsWon += data.gemsPerCategoryWin;
                categoryWinner = PVPPlayer.Player1;
            }
            else if (_opponent.earnedGems > _me.earnedGems)
            {
                opponentScore++;
                opponentGemsWon += data.gemsPerCategoryWin;
                categoryWinner = PVPPlayer.Player2;
            }
            else
            {
                myGemsWon += data.gemsPerCategoryWin;
                opponentGemsWon += data.gemsPerCategoryWin;
                categoryWinner = PVPPlayer.Both;
            }

            yield return StartCoroutine(_uiManager.ShowCategory(JudgingCategory.GemCount, categoryWinner, 1.0f, true));

            string myAnim = "PVP_Fail";
            string opponentAnim = "PVP_Fail";
            // This local is passed to GameOver below; the winCondition tested in
            // HandleLeaveMessage is a separate member.
            EWinCondition winCondition = EWinCondition.NOT_AVAILABLE;

            

            // More category points takes the win payout. For example, a 2 to 1 result for the
            // local user gives myGemsWon = 2 × gemsPerCategoryWin + gemPayoutWin and the opponent
            // gemsPerCategoryWin + gemPayoutLose.
            if (myScore > opponentScore)
            {
                categoryWinner = PVPPlayer.Player1;
                myGemsWon += data.gemPayoutWin;
                myAnim = "PVP_Celebrate";
                opponentGemsWon += data.gemPayoutLose;
                winCondition = EWinCondition.SUCCESS;
            }
            else if (opponentScore > myScore)
            {
                categoryWinner = PVPPlayer.Player2;
                myGemsWon += data.gemPayoutLose;
                opponentGemsWon += data.gemPayoutWin;
                opponentAnim = "PVP_Celebrate";
                winCondition = EWinCondition.FAILURE;
            }
            else
            {
                // On an overall tie both avatars celebrate, and each side gets the win payout
                // unless its stack height is zero or less.
                categoryWinner = PVPPlayer.Both;
                myAnim = "PVP_Celebrate";
                if (_me.stacker.StackHeight <= 0)
                {
                    myGemsWon += data.gemPayoutLose;
                }
                else
                {
                    myGemsWon += data.gemPayoutWin;
                }
                if (_opponent.stacker.StackHeight <= 0)
                {
                    opponentGemsWon += data.gemPayoutLose;
                }
                else
                {
                    opponentGemsWon += data.gemPayoutWin;
                }
                opponentAnim = "PVP_Celebrate";
                winCondition = EWinCondition.TIE;
            }

            // GiveGems receives the local total, including gems earned during play; the opponent's
            // total only updates the display.
            _me.earnedGems += myGemsWon;
            GiveGems(_me.earnedGems);
            _opponent.earnedGems += opponentGemsWon;

            ShowWinnerFX(categoryWinner);

            yield return StartCoroutine(_uiManager.ShowCategory(JudgingCategory.Winner, categoryWinner, 2.0f, false));
            GameOver(winCondition);

            _uiManager.UpdatePlayerGemText(_me.earnedGems);
            _uiManager.UpdateOpponentGemText(_opponent.earnedGems);

            SetAvatarAnimation(_me.playerInfoIndex, myAnim, false);
            SetAvatarAnimation(_opponent.playerInfoIndex, opponentAnim, false);

            yield return new WaitForSeconds(2.0f);

            _uiManager.ShowJudgementContinueButton();
        }

        /// <summary>
        /// Adds the success results sound to the base tie handling.
        /// </summary>
        public override void Tie()
        {
            base.Tie();

            MiniGameAudioBase.PlayResultsSucceed();
        }

        #region Length Bonus

        /// <summary>
        /// Rebuilds one marker per entry in data.stackBonusHeights under the player's stacker,
        /// destroying markers from an earlier round. Each marker sits at bonus height ×
        /// stackObjectHeight in the stacker's local space: height 10 with layers 0.3 tall gives y =
        /// 3.
        /// </summary>
        public void SetBonusHeights(Player inPlayer)
        {
            if (bonusHeightIndicatorPrefab == null)
            {
                return;
            }

            int indicatorCount = data.stackBonusHeights.Length;

            float cakeHeight = inPlayer.stacker.stackObjectHeight;

            if (inPlayer.heightIndicators == null)
            {
                inPlayer.heightIndicators = new List<GameObject>(indicatorCount);
            }
            else
            {
                foreach (var indicator in inPlayer.heightIndicators)
                {
                    Destroy(indicator);
                }
                inPlayer.heightIndicators.Clear();
            }

            for (int i = 0; i < indicatorCount; i++)
            {
                GameObject indicator = Instantiate(bonusHeightIndicatorPrefab, inPlayer.stacker.transform);
                Vector3 pos = Vector3.zero;
                pos.y = data.stackBonusHeights[i] * cakeHeight;
                indicator.transform.localPosition = pos;

                inPlayer.heightIndicators.Add(indicator);
            }
        }

        /// <summary>
        /// Hides every marker on both sides at round end; it relies on both lists holding one
        /// marker per bonus height.
        /// </summary>
        private void ClearBonusHeightIndicators()
        {
            int indicatorCount = data.stackBonusHeights.Length;
            for (int i = 0; i < indicatorCount; i++)
            {
                _me.heightIndicators[i].SetActive(false);
                _opponent.heightIndicators[i].SetActive(false);
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Zeroes gems, combo streaks and both gem displays; it runs on each start message, so
        /// rematches begin from zero.
        /// </summary>
        private void ResetPlayerSpecificValues()
        {
            _me.earnedGems = 0;
            _me.comboStreak = 0;

            _opponent.earnedGems = 0;
            _opponent.comboStreak = 0;

            _uiManager.UpdatePlayerGemText(0);
            _uiManager.UpdateOpponentGemText(0);
        }

        /// <summary>
        /// Both lights both effects after a tied result; HideWinnerFX turns them off when the ready
        /// handshake is repeated.
        /// </summary>
        private void ShowWinnerFX(PVPPlayer inPlayer)
        {
            switch (inPlayer)
            {
                case PVPPlayer.Player1:
                    _me.winnerFX.gameObject.SetActive(true);
                    break;
                case PVPPlayer.Player2:
                    _opponent.winnerFX.gameObject.SetActive(true);
                    break;
                case PVPPlayer.Both:
                    _me.winnerFX.gameObject.SetActive(true);
                    _opponent.winnerFX.gameObject.SetActive(true);
                    break;
            }
        }

        private void HideWinnerFX()
        {
            _me.winnerFX.gameObject.SetActive(false);
            _opponent.winnerFX.gameObject.SetActive(false);
        }

        #endregion

        /// <summary>
        /// Per-side record. Scene references are set in the inspector, while the NonSerialized
        /// fields hold round state that starts at default values each session.
        /// </summary>
        [System.Serializable]
        public class Player
        {
            public Transform position;
            public Camera gameCam;
            public Stacker stacker;
            public ParticleSystem cakeFallCamFX;
            public ParticleSystem winnerFX;
            public Renderer glowLineRenderer;

            /// <summary>
            /// Index into _storedPlayerInfo for this side's avatar.
            /// </summary>
            [System.NonSerialized]
            public int playerInfoIndex;
            [System.NonSerialized]
            public int playerId;
            /// <summary>
            /// Captured in MAwake and added to the stack height in UpdatePlayerCamera.
            /// </summary>
            [System.NonSerialized]
            public float startCameraHeight;
            /// <summary>
            /// Saved by InitPlayerCameras and restored by ResetPlayerCameras on rematch.
            /// </summary>
            [System.NonSerialized]
            public Vector3 startCameraPos;
            [System.NonSerialized]
            public Quaternion startCameraRot;
            /// <summary>
            /// One marker per bonus height, in data.stackBonusHeights order; null until
            /// SetBonusHeights runs.
            /// </summary>
            [System.NonSerialized]
            public List<GameObject> heightIndicators;
            /// <summary>
            /// Gems from height bonuses and combos, plus the judging payouts once BeginJudging adds
            /// them.
            /// </summary>
            [System.NonSerialized]
            public int earnedGems;
            /// <summary>
            /// Count of consecutive positive combo changes; any zero or negative change resets it.
            /// </summary>
            [System.NonSerialized]
            public int comboStreak;
            /// <summary>
            /// Instance taken from glowLineRenderer.material in HandleStartMessage and faded by
            /// DoGreatStackLineFx.
            /// </summary>
            [System.NonSerialized]
            public Material glowLineMat;
        }

        #endregion
    }
}
