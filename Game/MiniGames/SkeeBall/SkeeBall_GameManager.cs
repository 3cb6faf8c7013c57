/*
 * Runs one round of skee-ball: it builds the board, sweeps the top cup, turns touches into
 * launcher steps, scores each ball by the trigger it reaches, and ends with a results screen and a
 * ticket payout. StartGame loads the high score and starts setUpBoard, which spawns the game ball
 * and feed balls and then calls ResetGame. Update and LateUpdate do nothing until setGameRunning
 * moves gameState to gameRunning. Update moves the launcher from aiming to charging to off, and
 * LateUpdate steers the camera while doCam is set. ScoreIt takes the trigger the ball hit, adds
 * points times the multiplier, then readies the next ball or shows results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace MiniGames.SkeeBall {
    public class SkeeBall_GameManager : MiniGameBase<SkeeBall_GameManager, SkeeBall_ChartData> {
        /// <summary>
        /// Update and LateUpdate return at once in any state other than gameRunning; results is
        /// entered after the last ball is scored.
        /// </summary>
        public enum EgameState {
            title,
            gameRunning,
            gamePaused,
            results
        }

        public Camera gameCamera;
        public SkeeBall_UIManager uiManager;
        public SkeeBall_GameBall gameBallPrefab;
        public SkeeBall_FeedBall feedBallPrefab;
        public SkeeBall_Launcher launcher;


        /// <summary>
        /// Seconds the board lights stay animated each time the multiplier rises.
        /// </summary>
        public float bonusFlashTime = 1f;
        /// <summary>
        /// Half-width of the top cup's sweep in its local x; Update reverses the cup once it passes
        /// either end.
        /// </summary>
        public float topCupMoveDistance = 2f;
        public float topCupMoveSpeed = 1f;
        /// <summary>
        /// Set per launch in Update and cleared when results show; while true, LateUpdate follows
        /// the ball and the top cup moves in scaled time.
        /// </summary>
        public bool doCam;
        public float zoomFOV = 35f;
        public float zoomSpeed = 10f;

        public Transform cameraFollowPositionLeft;
        public Transform cameraFollowPositionRight;
        public Transform topCup;
        public Transform topCupRingHiLight;

        /// <summary>
        /// Slots of the feed track: feed balls spawn at the last slot and step toward index 0,
        /// where feedBall hides a ball that is already there.
        /// </summary>
        public Transform[] feedLocators;
        /// <summary>
        /// Indexed 0 to 6 by pickHiLight, matching the bonus checks in ScoreIt, so it needs at
        /// least seven entries.
        /// </summary>
        public GameObject[] ringHiLights;

        public Collider gameBoardCollider;

        public Collider triggerGravityEnable;
        public Collider triggerPoints10;
        public Collider triggerPoints25;
        public Collider triggerPoints50;
        public Collider triggerPoints100;
        public Collider triggerPoints250center;
        public Collider triggerPoints250left;
        public Collider triggerPoints250right;
        public Collider triggerPoints300;

        public int totalBalls = 10;

        public MeshRenderer lightsMesh;
        public MeshRenderer lightsFlashMesh;

        public ParticleSystem holeInOneFX;
        public GameObject bonusHoleInOneFX;

        float _frameTime;

        float _gameFOV;
        float _zoomScaler;

        /// <summary>
        /// Seconds for one slot step, and also the stagger between balls in ResetGame; the chaining
        /// check in feedBall depends on these two being equal.
        /// </summary>
        float _feedSpeed = 0.45f;

        int _ballsRemaining;
        int _highScore;
        int _lastRingHiLightIndex;
        int _score;
        int _scoreCounter;
        /// <summary>
        /// Reset to 0 by ResetGame, whose updateMultiplyer call raises it to 1 before any ball is
        /// scored.
        /// </summary>
        int _scoreMultiplier;
        int _ringHiLightIndex;
        /// <summary>
        /// Result code from launcher.Off: 99 always triggers the follow camera, and 0 to 2 trigger
        /// it only when equal to _ringHiLightIndex.
        /// </summary>
        int _launchResult;
        int _topCupDirection = 1;

        SkeeBall_GameBall _gameBall;
        SkeeBall_FeedBall[] _feedBalls;

        Vector3 _cameraFollowPosition;

        /// <summary>
        /// Camera pose and field of view captured in MStart; LateUpdate blends away from them and
        /// resetCamera restores them.
        /// </summary>
        Vector3 _cameraGamePosition;
        Quaternion _cameraGameRotation;
        Quaternion _camerToBallRotation;

        Transform _cameraTransform;

        ParticleSystem _holeInOneFX;
        List<ParticleSystem> _bonusHoleInOneFX;

        /// <summary>
        /// Starts play and puts the launcher into aiming.
        /// </summary>
        public void setGameRunning() {
            this.gameState = EgameState.gameRunning;
            this.launcher.Aiming();
        }

        public bool firstTime { get; set; }
        public int ticketsWon { get; set; }
        public EgameState gameState { get; set; }

        // INIT
        #region INIT
        public override void MStart() {
            base.MStart();

            this.firstTime = true;
            this.gameState = EgameState.title;

            // The camera must be at its play pose here, because this pose is what every later
            // camera reset returns to.
            this._cameraTransform = gameCamera.transform;
            this._cameraGamePosition = this._cameraTransform.position;
            this._cameraGameRotation = this._cameraTransform.rotation;
            this._gameFOV = this.gameCamera.fieldOfView;

            // The effects are instantiated once as children and reused by moving them to the ball
            // for each hole-in-one.
            this._holeInOneFX = Instantiate(holeInOneFX, transform, false);
            this._bonusHoleInOneFX = new List<ParticleSystem>();
            foreach (ParticleSystem tempPs in bonusHoleInOneFX.GetComponentsInChildren<ParticleSystem>()) {
                this._bonusHoleInOneFX.Add(Instantiate(tempPs, transform, false));
            }
        }

        protected override void StartGame() {
            base.StartGame();

            this._highScore = MiniGameUserData.SkeeBall.GetHighScore();

            // gameState is still title here, so nothing responds to touches until setGameRunning
            // is called.
            this.uiManager.ShowAskToPlay();

            this.StartCoroutine(this.setUpBoard());
        }

        /// <summary>
        /// Yields a frame after the game ball and after each feed ball and each highlight,
        /// spreading the setup work across frames.
        /// </summary>
        IEnumerator setUpBoard() {
            this._gameBall = Instantiate(gameBallPrefab, launcher.transform.position, Quaternion.identity);
            this._gameBall.Init();

            yield return null;

            this._feedBalls = new SkeeBall_FeedBall[this.feedLocators.Length];

            int i = 0;
            int count = this._feedBalls.Length;

            for (; i < count; i++) {
                // Every feed ball starts at the last locator; ResetGame moves them into the queue.
                this._feedBalls[i] = Instantiate(feedBallPrefab, this.feedLocators[this.feedLocators.Length - 1].position, Quaternion.identity);
                yield return null;
            }

            i = 0;
            count = this.ringHiLights.Length;

            for (; i < count; i++) {
                this.ringHiLights[i].SetActive(false);
                yield return null;
            }

            // Parenting the top-cup highlight and the 300 trigger under topCup makes them follow
            // its sweep.
            Transform trig10Trans = triggerPoints300.transform;

            Transform cupTrans = this.topCup;
            this.topCupRingHiLight.parent = cupTrans;
            trig10Trans.parent = cupTrans;

            this.ResetGame();
        }

        /// <summary>
        /// Restores score, balls and multiplier, then queues the feed balls; _gameBall and
        /// _feedBalls must already exist, so this only runs after setUpBoard.
        /// </summary>
        public void ResetGame() {
            this.uiManager.lbl_mainHUD_score.text = this.uiManager.lbl_mainHUD_score_back.text = "0";
            this.uiManager.lbl_mainHUD_hiScore.text = this.uiManager.lbl_mainHUD_hiScore_back.text = this._highScore.ToString();

            this._ballsRemaining = this.totalBalls;
            this._scoreMultiplier = 0;
            this._score = 0;

            this.StartCoroutine(this.updateMultiplyer());

            this._gameBall.Reset();

            this.pickHiLight();

            SkeeBall_FeedBall tempFB;

            int i = 0;
            int count = this._feedBalls.Length;
            for (; i < count; i++) {
                tempFB = this._feedBalls[i];
                tempFB.feedPositionIndex = this.feedLocators.Length - 1;
                tempFB.transform.position = this.feedLocators[tempFB.feedPositionIndex].position;
                tempFB.transform.rotation = Quaternion.identity;
                tempFB.gameObject.SetActive(true);

                // Every ball except the last is fed, with a delay of i times _feedSpeed, so ball 0
                // leaves at 0 s, ball 1 at 0.45 s, ball 2 at 0.9 s.
                if (i != this._feedBalls.Length - 1) {
                    this.StartCoroutine(this.feedBall(i, i * this._feedSpeed));
                    SkeeBall_Audio.PlayFeedRoll();
                }
            }
        }

        /// <summary>
        /// Moves one feed ball a single slot toward index 0 over _feedSpeed seconds, rolling it a
        /// full turn about x.
        /// </summary>
        IEnumerator feedBall(int inBallIndex, float inDelay) {
            SkeeBall_FeedBall fb = this._feedBalls[inBallIndex];

            int feedPositionIndex = fb.feedPositionIndex;

            // A ball already at the front slot is hidden instead of moved.
            if (feedPositionIndex == 0) {

                fb.gameObject.SetActive(false);
                yield break;
            }

            yield return new WaitForSeconds(inDelay);

            // If the ball ahead sits in the next slot, it is pushed on at once, so each feed
            // cascades down the queue like a chain.
            if (inBallIndex > 0 && feedPositionIndex != 0 && this._feedBalls[inBallIndex - 1].feedPositionIndex == feedPositionIndex - 1) {
                this.StartCoroutine(this.feedBall(inBallIndex - 1, 0));
            }

            Vector3 startPosition = this.feedLocators[feedPositionIndex].position;
            Vector3 endPosition = this.feedLocators[--fb.feedPositionIndex].position;
            Transform trans = fb.transform;
            Vector3 rotate = trans.eulerAngles;

            for (float time = 0; time < 1; time += Time.deltaTime / this._feedSpeed) {
                trans.position = Vector3.Lerp(startPosition, endPosition, time);

                rotate.x = Mathf.Lerp(0, -360, time);
                trans.eulerAngles = rotate;

                yield return null;
            }

            // The ball has reached its resting slot when its index equals its array index minus
            // the balls already thrown; then the roll sound stops.
            if (fb.feedPositionIndex == inBallIndex - (this.totalBalls - this._ballsRemaining)) {
                if (fb.feedPositionIndex > 0) {
                    SkeeBall_Audio.PlayBallOnBall();
                }
                SkeeBall_Audio.StopFeedRoll();
            }
        }

        /// <summary>
        /// Picks a highlighted ring other than the current one and shows only that one.
        /// </summary>
        void pickHiLight() {
            this._lastRingHiLightIndex = this._ringHiLightIndex;
            this.ringHiLights[this._ringHiLightIndex].SetActive(false);

            while (this._lastRingHiLightIndex == this._ringHiLightIndex) {
                // Range(0, 100) gives 0 to 99, so 9 of 100 draws pick among 3 to 6 and the rest
                // pick among 0 to 2. Because the index starts at 0, the first pick is never 0.
                if (UnityEngine.Random.Range(0, 100) > 90) {
                    this._ringHiLightIndex = UnityEngine.Random.Range(3, 7);
                } else {
                    this._ringHiLightIndex = UnityEngine.Random.Range(0, 3);
                }
            }

            this.ringHiLights[this._ringHiLightIndex].SetActive(true);
            SkeeBall_Audio.PlayHighlight();
        }

        public void Exit() {
            this.UnPause();
            this.ExitGame();
        }
        #endregion INIT

        // UPDATE
        #region UPDATE
        void Update() {
            if (this.gameState != EgameState.gameRunning) { return; }

            // Dividing by Time.timeScale cancels the time scale in Time.deltaTime, keeping the cup
            // at a steady real-time speed unless doCam is set.
            if (this.doCam) {
                this.topCup.Translate(this._topCupDirection * Time.deltaTime * this.topCupMoveSpeed, 0, 0);
            } else {
                this.topCup.Translate(this._topCupDirection * Time.deltaTime * (this.topCupMoveSpeed / Time.timeScale), 0, 0);
            }

            // After reversing, the cup takes one step back in the new direction so it is inside
            // the range again on the next frame.
            if (this.topCup.localPosition.x < -this.topCupMoveDistance || this.topCup.localPosition.x > this.topCupMoveDistance) {
                this._topCupDirection *= -1;

                if (this.doCam) {
                    this.topCup.Translate(this._topCupDirection * Time.deltaTime * this.topCupMoveSpeed, 0, 0);
                } else {
                    this.topCup.Translate(this._topCupDirection * Time.deltaTime * (this.topCupMoveSpeed / Time.timeScale), 0, 0);
                }
            }

            if (this.launcher.launchState != SkeeBall_Launcher.ELauncherState.OFF && Input.touchCount != 0) {
                if (Input.GetTouch(0).phase == TouchPhase.Began) {
                    // A touch that starts on the X button does not act on the launcher.
                    if (UICamera.hoveredObject == null || UICamera.hoveredObject != this.uiManager.obj_xButton) {
                        if (this.launcher.launchState == SkeeBall_Launcher.ELauncherState.Aiming) {
                            this.launcher.Charging();
                        } else {
                            this._launchResult = this.launcher.Off();

                            // Off must run before LaunchBall, since it stops the launcher and
                            // reads its final angle and charge.
                            this.doCam = this._launchResult == 99 || this._launchResult == this._ringHiLightIndex ? true : false;

                            this.triggerGravityEnable.gameObject.SetActive(true);
                            this.triggerPoints10.gameObject.SetActive(false);

                            this._gameBall.LaunchBall();

                            // The last ball always gets the follow camera.
                            if (this._ballsRemaining == 1 || this.doCam) {
                                this.doCam = true;
                                this.uiManager.ShowScore(false);

                                this._zoomScaler = 0;
                                // localRotation.y is the quaternion's y component, so its sign
                                // picks the right or left follow point.
                                this._cameraFollowPosition = this.launcher.transform.localRotation.y > 0 ? this.cameraFollowPositionRight.position : this.cameraFollowPositionLeft.position;
                            }

                            if (this.doCam) {
                                SkeeBall_Audio.PlayStngrSlowMo();
                            }
                        }
                    }
                }
            }
        }

        void LateUpdate() {
            if (this.gameState != EgameState.gameRunning) { return; }

            if (this.doCam && this.launcher.launchState == SkeeBall_Launcher.ELauncherState.OFF) {
                if (this._gameBall.ballState == SkeeBall_GameBall.EBallState.Launched) {
                    // While the ball is in Launched, launchDistanceScaler blends both position and
                    // rotation from the play pose toward the follow pose.
                    this._cameraTransform.position = Vector3.Lerp(this._cameraGamePosition, this._cameraFollowPosition, this._gameBall.launchDistanceScaler);
                    this._cameraTransform.LookAt(this._gameBall.mTransform);

                    this._camerToBallRotation = this._cameraTransform.rotation;

                    this._cameraTransform.rotation = Quaternion.Slerp(this._cameraGameRotation, this._camerToBallRotation, this._gameBall.launchDistanceScaler);
                } else {
                    this._cameraTransform.LookAt(this._gameBall.mTransform);

                    // Zooms in until the ball lands and out afterwards; Mathf.Lerp clamps its
                    // factor, so the field of view stays between _gameFOV and zoomFOV.
                    if (this._gameBall.ballState != SkeeBall_GameBall.EBallState.Landed) {
                        this._zoomScaler += Time.deltaTime * this.zoomSpeed;
                    } else {
                        this._zoomScaler -= Time.deltaTime * this.zoomSpeed;
                    }

                    this.gameCamera.fieldOfView = Mathf.Lerp(this._gameFOV, this.zoomFOV, this._zoomScaler);
                }
            }
        }
        #endregion UPDATE

        public override void MOnDestroy() {
            // Puts back the gravity the game ball stored in gravityHolder.
            Physics.gravity = this._gameBall.gravityHolder;
            base.MOnDestroy();
        }

        /// <summary>
        /// Also restores Time.timeScale to 1 and shows the score again.
        /// </summary>
        void resetCamera() {
            Time.timeScale = 1;
            this._cameraTransform.position = this._cameraGamePosition;
            this._cameraTransform.rotation = this._cameraGameRotation;
            this.gameCamera.fieldOfView = this._gameFOV;
            this.uiManager.ShowScore(true);
        }

        /// <summary>
        /// Scores one ball: it picks points from the trigger, and each ring 25 to 300 is a bonus
        /// when its index matches _ringHiLightIndex.
        /// </summary>
        public void ScoreIt(Collider inTrigger, bool inHoleInOne) {
            bool bonus = false;

            if (inTrigger == this.triggerPoints10) {
                SkeeBall_Audio.PlayStngr10();
                this._scoreCounter = 10;
            } else if (inTrigger == this.triggerPoints25) {
                SkeeBall_Audio.PlayStngr25();
                bonus = this._ringHiLightIndex == 0;
                this._scoreCounter = 25;
            } else if (inTrigger == this.triggerPoints50) {
                SkeeBall_Audio.PlayStngr50();
                bonus = this._ringHiLightIndex == 1;
                this._scoreCounter = 50;
            } else if (inTrigger == this.triggerPoints100) {
                SkeeBall_Audio.PlayStngr100();
                bonus = this._ringHiLightIndex == 2;
                this._scoreCounter = 100;
            } else if (inTrigger == this.triggerPoints250center) {
                SkeeBall_Audio.PlayStngr250();
                bonus = this._ringHiLightIndex == 3;
                this._scoreCounter = 250;
            } else if (inTrigger == this.triggerPoints250left) {
                SkeeBall_Audio.PlayStngr250();
                bonus = this._ringHiLightIndex == 4;
                this._scoreCounter = 250;
            } else if (inTrigger == this.triggerPoints250right) {
                SkeeBall_Audio.PlayStngr250();
                bonus = this._ringHiLightIndex == 5;
                this._scoreCounter = 250;
            } else if (inTrigger == this.triggerPoints300) {
                SkeeBall_Audio.PlayStngr300();
                bonus = this._ringHiLightIndex == 6;
                this._scoreCounter = 300;
            }

            // updateMultiplyer raises the multiplier before it first yields, so the bonus ball is
            // already counted at the new value.
            if (bonus) {
                this.StartCoroutine(this.updateMultiplyer());
                SkeeBall_Audio.PlayHighlightStinger();
            }

            if (inHoleInOne) {
                SkeeBall_Audio.PlayStngrHIO();

                if (bonus) {
                    for (int i = 0, count = this._bonusHoleInOneFX.Count; i < count; i++) {
                        this._bonusHoleInOneFX[i].transform.position = this._gameBall.transform.position;
                        this.StartCoroutine(this._bonusHoleInOneFX[i].EmitBurstCycle());
                    }
                } else {
                    this._holeInOneFX.transform.position = this._gameBall.transform.position;
                    this.StartCoroutine(this._holeInOneFX.EmitBurstCycle());
                }
            }

            // Example: multiplier 1, highlighted 100 ring hit, so the multiplier becomes 2 and 100
            // × 2 = 200 points are added.
            this._score += this._scoreCounter * this._scoreMultiplier;

            if (this._score > this._highScore) {
                this._highScore = this._score;
                this.uiManager.lbl_mainHUD_hiScore.text = this.uiManager.lbl_mainHUD_hiScore_back.text = this._highScore.ToString();
                UIUtils.PlayTweenGroup(this.uiManager.obj_mainHUD_score, 100022, true, true);

                // The high score is saved as soon as it is beaten, during the round.
                MiniGameUserData.SkeeBall.SetHighScore(this._highScore);
            }

            this.uiManager.lbl_mainHUD_score.text = this.uiManager.lbl_mainHUD_score_back.text = this._score.ToString();
            UIUtils.PlayTweenGroup(this.uiManager.obj_mainHUD_score, 10002, true, true);

            if (this._scoreMultiplier > 1) {
                this.uiManager.ShowPointBurst(this._gameBall.mTransform.position, this._scoreCounter, this._scoreMultiplier);
            } else {
                this.uiManager.ShowPointBurst(this._gameBall.mTransform.position, this._scoreCounter);
            }

            if (this.doCam) { this.resetCamera(); }

            // Decrements first: with one ball left before this ball, the count reaches 0 and the
            // round ends.
            if (--this._ballsRemaining > 0) {
                this._gameBall.Reset();
                this.launcher.Aiming();
                if (this._ballsRemaining > 1) {
                    SkeeBall_Audio.PlayFeedRoll();
                }
                // Feeding the last feed ball cascades the queue forward, and the front ball is
                // hidden.
                this.StartCoroutine(this.feedBall(this._feedBalls.Length - 1, 0));
                this.pickHiLight();
            } else {
                this.gameState = EgameState.results;
                this.StartCoroutine(this.uiManager.ShowResults(this._score, this.ticketsToAward()));
                this.doCam = false;
                this._gameBall.gameObject.SetActive(false);
            }
        }

        public int ticketsToAward() {
            // Truncated toward zero; for example, a score of 1250 with payoutAdjustment 0.05 gives
            // 62.
            return (int)(this._score * data.payoutAdjustment);
        }

        public void awardTickets(int inTicketsToAward) {
            // Zero or negative amounts give nothing.
            if (inTicketsToAward > 0) {
                this.GiveGems(inTicketsToAward);
            }
        }

        /// <summary>
        /// Raises the multiplier by one and flashes the board lights for bonusFlashTime.
        /// </summary>
        IEnumerator updateMultiplyer() {
            // The single-digit display is used from 1 to 9, and the double-digit display from the
            // step from 9 to 10 onward.
            if (this._scoreMultiplier == 0) {
                this.uiManager.obj_mainHUD_multiplyer_singleDigitMultiplyer.SetActive(true);
                this.uiManager.obj_mainHUD_multiplyer_doubleDigitMultiplyer.SetActive(false);
            } else if (this._scoreMultiplier == 9) {
                this.uiManager.obj_mainHUD_multiplyer_singleDigitMultiplyer.SetActive(false);
                this.uiManager.obj_mainHUD_multiplyer_doubleDigitMultiplyer.SetActive(true);
            }

            if (++this._scoreMultiplier < 10) {
                this.uiManager.lbl_mainHUD_multiplyer.text = this._scoreMultiplier.ToString();
            } else {
                this.uiManager.lbl_mainHUD_multiplyer_doubleDigitMultiplyer.text = this._scoreMultiplier.ToString();
            }

            // Renderer.material gives this renderer its own material instance, so the other boards
            // are unaffected.
            this.lightsMesh.material.SetInt("_UVAnimateFramerate", 200);
            this.lightsFlashMesh.material.SetInt("_UVAnimateFramerate", 200);

            this.lightsMesh.material.SetInt("_UVAnimateFrameCount", 50);
            this.lightsFlashMesh.material.SetInt("_UVAnimateFrameCount", 50);

            yield return new WaitForSeconds(this.bonusFlashTime);

            // Framerate 0 and a single frame leave the lights static again.
            this.lightsMesh.material.SetInt("_UVAnimateFramerate", 0);
            this.lightsFlashMesh.material.SetInt("_UVAnimateFramerate", 0);

            this.lightsMesh.material.SetInt("_UVAnimateFrameCount", 1);
            this.lightsFlashMesh.material.SetInt("_UVAnimateFrameCount", 1);
        }

    }
}
