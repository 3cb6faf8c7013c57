/*
 * Runs a peg-board mini-game: the player aims a shooter, launches pill bugs at pegs and moving
 * creatures, scores each hit, and wins by clearing every blue peg before running out of bugs. A
 * round starts with SetDifficulty and then PlayLevel. PlayLevel's coroutine loads the level's data
 * and opens the HUD. OpenUI(EUI.HUD) starts SetupBoard, which places the bounds, pegs, obstacles
 * and movers, then sets _playLevel so that MUpdate takes over aiming, firing, the meter and the
 * win or loss check. Hits come back through AddScore and Sfx, and bugs in flight are tracked
 * through ActivePillBugs. Every OpenUI call clears _playLevel, so play stops whenever a panel or
 * popup opens and only resumes after a fresh board setup.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;

namespace MiniGames.PillBugs
{
    /// <summary>
    /// Holds all per-level state in fields. MUpdate reads _pillBugs, _pegsBlue and _activePillBugs
    /// every frame to choose between aiming, waiting for bugs in flight and ending the level, so
    /// any change to how those fields are filled also changes when a level ends.
    /// </summary>
    public class PillBugsGameManager : MiniGameBase<PillBugsGameManager, PillBugsGameData>
    {
        //=============================================================================================
        // interface
        //=============================================================================================
        public float                    pillbugLaunchVelocity = 10.0f;
        public float                    rotateSpeed = 25.0f;
        public float                    keyboardRotateSpeed = 50.0f;
        /// <summary>
        /// Extra vertical shift for the bottom bound in SetupBoard. It is added after the bound has
        /// already been dropped 0.5 below the view's lower edge, so the default of -3 puts the
        /// bound 3.5 world units below that edge.
        /// </summary>
        public float                    boundBOffsetY = -3.0f;

        //=============================================================================================
        // internal
        //=============================================================================================
        private float                   _holdTime = 0.2f;
        /// <summary>
        /// Degrees of shooter rotation per pixel of horizontal mouse drag. At 0.2, a drag of 50
        /// pixels within one frame turns the shooter by 10 degrees.
        /// </summary>
        private float                   _rotationMultiplier = 0.2f;
        /// <summary>
        /// Limit on how far the shooter may turn. A drag rotation whose angle from identity exceeds
        /// this is rejected outright, and keyboard aim moves toward plus or minus this value.
        /// </summary>
        private float                   _maxAngle = 85.0f;
        /// <summary>
        /// The last value passed to PlayFireworks, so repeated calls with the same value do nothing
        /// and the bonus counter is not restarted.
        /// </summary>
        private bool                    _playFireworks = false;
        /// <summary>
        /// Keeps ShowPillbugBonusScore from running twice and keeps its loop alive. The loop ends
        /// only when PlayLevelCoroutine sets this back to false.
        /// </summary>
        private bool                    _countingPillbugBonus = false;
        /// <summary>
        /// Records that the previous frame was paused, so MUpdate also skips the first frame after
        /// a pause ends.
        /// </summary>
        private bool                    _wasPaused = false;

        /// <summary>
        /// Delay between spawning board cells in SetupBoard. SetupBoard sets it to zero before
        /// spawning, so each handled cell yields only briefly.
        /// </summary>
        private float                   _waitTime = 0.0f;
        private float                   _gameplayTime = 0.0f;
        /// <summary>
        /// The current (_touch1) and previous (_touch2) mouse positions. While dragging, their
        /// horizontal difference drives rotation, and _touch2 catches up every frame so each frame
        /// adds only its own movement.
        /// </summary>
        private Vector2                 _touch1 = Vector2.zero;
        private Vector2                 _touch2 = Vector2.zero;
        /// <summary>
        /// Counts down from _holdTime (0.2 seconds) while the button is held. A release while time
        /// is left counts as a tap and fires; once it reaches zero, _holding switches on drag
        /// aiming.
        /// </summary>
        private float                   _holdTimer;
        private bool                    _holding;
        /// <summary>
        /// True only between the end of SetupBoard and the next OpenUI call. MUpdate does no
        /// gameplay while it is false.
        /// </summary>
        private bool                    _playLevel;
        private float                   _rotationAmount = 0.0f;
        /// <summary>
        /// Which meter tier (0 to 3) has already spawned a gold peg, so each tier spawns at most
        /// once per board.
        /// </summary>
        private int                     _freeBugs;
        private PillBugsData.GameData   _gameData;
        /// <summary>
        /// The number of blue pegs to place, derived from the level's peg count and the difficulty.
        /// It is also the denominator of the meter.
        /// </summary>
        private int                     _totalBugsToHit;
        /// <summary>
        /// The shooter's current z angle, shared by mouse and keyboard aim so that keyboard
        /// rotation continues from wherever dragging left the shooter.
        /// </summary>
        private float                   _lastAngle;
        private float                   _targetAngle;
        /// <summary>
        /// One node of a butterfly or spider path: the grid cell's transform plus its order value,
        /// both read from the level data in SetupBoard.
        /// </summary>
        [System.Serializable]
        public class Order
        {
            /// <summary>
            /// The sequence value taken from the level's gameboardInfo order table for this cell.
            /// </summary>
            public int order;
            public Transform trans;
        }

        //=============================================================================================
        // lists
        //=============================================================================================
        private List<Peg>               _pegsBlue = new List<Peg>();
        /// <summary>
        /// Grid slots left empty by blue pegs that were hit. SpawnFreeBug picks one of them at
        /// random and removes it once a gold peg is placed there. _pegsBlue, just above, holds the
        /// blue pegs still on the board, and its count drives both the meter and the win check.
        /// </summary>
        private List<Transform>         _pegsFree = new List<Transform>();
        /// <summary>
        /// Grows by one for each blue peg hit and goes back to 1 on each launch, so blue peg scores
        /// rise within a single shot.
        /// </summary>
        private int                     bluePegMultiplier = 1;
        /// <summary>
        /// Upper limit on a single blue peg's score, however large the multiplier gets.
        /// </summary>
        private const int               SCORE_PEG_BLUE_ACCUMULATORMAX = 5000;

        //=============================================================================================
        // score
        //=============================================================================================
        public enum EActivePillBugs
        {
            ADD,
            SUBTRACT
        }
        /// <summary>
        /// Index into pillBugsData.gamedata and the key for the stored high score. _levelIndex
        /// below is a separate 0 to 5 position that PlayNextLevel wraps on its own.
        /// </summary>
        private int                     _levelOrder = 1;
        private int                     _levelIndex = 0;
        /// <summary>
        /// Difficulty as 1, 2 or 3, set by SetDifficulty. It picks the bug allowance and the blue
        /// peg count in PlayLevelCoroutine.
        /// </summary>
        private int                     _difficulty = 1;
        private int                     _score = 0;
        private int                     _highScore = 0;
        private string                  _levelName = string.Empty;
        /// <summary>
        /// Fraction of blue pegs cleared, from 0 to 1, recomputed every playing frame in MUpdate.
        /// Crossing 0.25, 0.5 and 0.75 spawns gold pegs.
        /// </summary>
        private float                   _meter = 0.0f;
        /// <summary>
        /// Launches remaining. Each shot lowers it and each gold peg hit raises it. Reaching zero
        /// with blue pegs left and no bug in flight ends the level as a failure.
        /// </summary>
        private int                     _pillBugs;
        /// <summary>
        /// How many leftover bugs the bonus counter has shown so far. It is cleared at the start of
        /// every level.
        /// </summary>
        private int                     _countedBonusPillBugs;
        private int                     _bonusPillbugMultiplier;
        private int                     _pegsHit;
        private int                     _goldPegsHit;
        /// <summary>
        /// Set true only by OpenUI(EUI.RESULTS) and cleared by the other panels. MUpdate checks it
        /// so it does not call GameOver again while the results are up.
        /// </summary>
        private bool                    _results = false;
        /// <summary>
        /// Reads the balance chart on every access and multiplies by the current streak. For
        /// example, if the chart value were 100, the third blue peg in one shot would score 300,
        /// and the 5000 cap would be reached at a multiplier of 50.
        /// </summary>
        private int                     SCORE_PEG_BLUE
        {
            get
            {
                MiniGameBalanceDef defBlue = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("17978", true);
                return Mathf.Min(defBlue.Int * bluePegMultiplier, SCORE_PEG_BLUE_ACCUMULATORMAX);
            }
        }
        /// <summary>
        /// Purple peg score used by AddScore for size indices 0 and 1.
        /// </summary>
        private int                     SCORE_PEG_PURPLE_S
        {
            get
            {
                MiniGameBalanceDef defPurpleSmall = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("17979", true);
                return defPurpleSmall.Int;
            }
        }
        /// <summary>
        /// Purple peg score used for size index 2.
        /// </summary>
        private int                     SCORE_PEG_PURPLE_M
        {
            get
            {
                MiniGameBalanceDef defPurpleMedium = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("17981", true);
                return defPurpleMedium.Int;
            }
        }

        /// <summary>
        /// Purple peg score used for size indices 3, 4 and 5.
        /// </summary>
        private int                     SCORE_PEG_PURPLE_L
        {
            get
            {
                MiniGameBalanceDef defPurpleBig = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("17977", true);
                return defPurpleBig.Int;
            }
        }
        /// <summary>
        /// Score for hitting MULTI and RAPID pegs. Gold FREE pegs award a bug instead of points.
        /// </summary>
        private int                     SCORE_PEG_BONUS
        {
            get
            {
                MiniGameBalanceDef defBonus = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("17980", true);
                return defBonus.Int;
            }
        }
        /// <summary>
        /// Like the other scores, the creature scores re-read the balance chart on every access, so
        /// chart changes apply on the next hit.
        /// </summary>
        private int                     SCORE_BUTTERFLY
        {
            get
            {
                MiniGameBalanceDef defButterfly = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("17982", true);
                return defButterfly.Int;
            }
        }
        private int                     SCORE_SPIDER
        {
            get
            {
                MiniGameBalanceDef defSpider = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("17983", true);
                return defSpider.Int;
            }
        }

        private int                     SCORE_ANT
        {
            get
            {
                MiniGameBalanceDef defAnt = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("17984", true);
                return defAnt.Int;
            }
        }

        //=============================================================================================
        // lists
        //=============================================================================================
        private List<PillBug>           _activePillBugs = new List<PillBug>();

        //=============================================================================================
        // interface
        //=============================================================================================
        public bool                     playLevel { get { return _playLevel; } }
        public int                      levelIndex { get { return _levelIndex; } }
        public int                      levelOrder { get { return _levelOrder; } }
        public int                      difficulty { get { return _difficulty; } }
        public int                      score { get { return _score; } }
        public int                      highScore { get { return _highScore; } }
        public float                    meter { get { return _meter; } }
        public int                      pillBugs { get { return _pillBugs; } }
        public int                      countedBonusPillBugs { get { return _countedBonusPillBugs; } }
        public int                      bonusPillbugMultiplier { get { return _bonusPillbugMultiplier; } }
        public string                   levelName {  get { return _levelName; } }
        public int                      pegsHit { get { return _pegsHit; } }
        public int                      goldPegsHit { get { return _goldPegsHit; } }
        public bool                     results { get { return _results; } }
        /// <summary>
        /// Returns the live list itself, so outside code that adds to or removes from it directly
        /// changes what MUpdate sees as bugs in flight.
        /// </summary>
        public List<PillBug>            activePillBugs { get { return _activePillBugs; } }

        //=============================================================================================
        // managed objects
        //=============================================================================================
        public ParticleSystem           fxFinish;
        public int                      sessionUnlockedLevelCount = 0;

        //=============================================================================================
        // settings
        //=============================================================================================
        public PillBugsData_Scriptable  pillBugsData;

        //=============================================================================================
        // references
        //=============================================================================================
        public Camera                   pillBugCamera;
        public PillBugsAimer            aimer;
        public GameObject               shooter;
        public Transform                shooterFirePoint;
        /// <summary>
        /// Shown only while no bug is in flight and bugs remain (see MUpdate).
        /// </summary>
        public TrajectorySimulation     shooterTrajectory;

        //=============================================================================================
        // prefabs
        //=============================================================================================
        public Rigidbody2D              pillBugPrefab;
        /// <summary>
        /// Expected to hold one UIGrid row per gameboardInfo entry, each with one child cell per
        /// value. SetupBoard reaches rows and cells by index, so the hierarchy must be at least as
        /// large as the level data.
        /// </summary>
        public Transform                gameGrid;
        public GameObject               level;
        public GameObject[]             markers;

        public Peg                      pegBlue;
        public Peg                      pegPurple;
        public Peg                      pegFree;
        public Peg                      pegMulti;
        public Peg                      pegRapid;

        public GameObject               prefabSpawnFX;
        public PillBugs_Launcher        launcher;
        public PillBugsAntSpawner       prefabAntSpawner;
        public PillBugsButterfly        prefabButterfly;
        public PillBugsSpider           prefabSpider;

        public UI_PillBugs_LevelSelect      UI_LevelSelect;
        public UI_PillBugs_DifficultySelect UI_DifficultySelect;
        public UI_PillBugs_HUD              UI_HUD;
        public UI_PillBugs_Results          UI_Results;

        public UILabel                  scoreValue;
        public UILabel_Flashup          scoreBonusValue;

        public ObstacleLeaf             prefabLeafL;
        public ObstacleLeaf             prefabLeafR;
        public ObstacleFlower           prefabFlower;

        public Transform                backgroundParent;
        /// <summary>
        /// Chosen by level order modulo 5 in PlayLevelCoroutine, so the array needs at least five
        /// entries.
        /// </summary>
        public GameObject[]             backgrounds;

        /// <summary>
        /// Four edge colliders that SetupBoard moves to just outside the camera view.
        /// </summary>
        public GameObject               boundB;
        public GameObject               boundT;
        public GameObject               boundL;
        public GameObject               boundR;

        //=============================================================================================
        // LIFECYCLE
        //=============================================================================================
        public override void MStart()
        {
            base.MStart();

            // The game opens on the difficulty picker. SetDifficulty continues the flow to level
            // select.
            SharedUtils.SetActiveUI(UI_DifficultySelect.gameObject, true);

            MiniGameUserData.PillBugs.InitUserVars();

            // Play count is updated only when a level ends in success.
            UpdatePlayCountOnCondition = EWinCondition.SUCCESS;
        }

        /// <summary>
        /// Runs as a coroutine: the resets happen in this frame, while level data and UI load after
        /// the end of the frame.
        /// </summary>
        public void PlayLevel(int inLevelOrder, int inLevelIndex)
        {
            StartCoroutine(PlayLevelCoroutine(inLevelOrder, inLevelIndex));
        }

        private IEnumerator PlayLevelCoroutine(int inLevelOrder, int inLevelIndex)
        {
            // Score and hit counters are cleared before the frame wait. During the wait,
            // _playLevel is already false, so MUpdate does no gameplay.
            _playLevel = false;
            _score = 0;
            _pegsHit = 0;
            _goldPegsHit = 0;

            _meter = 0.0f;
            // Destroys any bugs still in flight from an earlier attempt and resets the hold state.
            ResetGameplay();

            yield return new WaitForEndOfFrame();

            _gameplayTime = 0.0f;

            _levelOrder = inLevelOrder;
            _levelIndex = inLevelIndex;
            // Level data is indexed by order, not by _levelIndex. The peg count read here is
            // scaled by difficulty just below.
            _gameData = pillBugsData.gamedata[_levelOrder];
            _levelName = _gameData.level;
            _highScore = MiniGameUserData.PillBugs.GetHighScore(inLevelOrder);
            _totalBugsToHit = _gameData.pegs;

            // Peg count times 4, then times 0.1, 0.2 or 0.4. For 10 pegs: 40 becomes 4 on easy, 8
            // on medium and 16 on hard, after rounding. Any other difficulty value leaves
            // _pillBugs as it was and keeps the value at 40.
            float difficultyMultiplier = _totalBugsToHit / 0.25f;
            switch (_difficulty)
            {
                case 1:
                    _pillBugs = _gameData.easy;
                    difficultyMultiplier *= 0.10f;
                    break;
                case 2:
                    _pillBugs = _gameData.medium;
                    difficultyMultiplier *= 0.20f;
                    break;
                case 3:
                    _pillBugs = _gameData.hard;
                    difficultyMultiplier *= 0.40f;
                    break;
            }
            _totalBugsToHit = Mathf.RoundToInt(difficultyMultiplier);

            // Setting this false ends a bonus-count loop left running from the previous level's
            // fireworks.
            _countingPillbugBonus = false;
            _countedBonusPillBugs = 0;

            // Opening the HUD starts SetupBoard, which reads _gameData and _totalBugsToHit, so
            // both must be set before this call.
            OpenUI(EUI.HUD);

            // Repeated subtraction gives the level order modulo 5 for non-negative orders: order
            // 12 uses background 2.
            int backgroundIdx = inLevelOrder;
            while (backgroundIdx >= 5)
            {
                backgroundIdx -= 5;
            }
            // Unity's Destroy takes effect at the end of the frame, so childCount and GetChild
            // stay valid through this loop.
            for (int i = 0; i < backgroundParent.childCount; i++)
            {
                Transform child = backgroundParent.GetChild(i);
                Destroy(child.gameObject);
            }
            // The new background is parented and put on the parent's layer, so it renders with the
            // same camera settings.
            GameObject bg = SharedUtils.Instance(backgrounds[backgroundIdx], backgroundParent.position, backgroundParent.rotation) as GameObject;
            if (bg != null)
            {
                bg.transform.parent = backgroundParent;
                bg.transform.SetLayer(backgroundParent.gameObject.layer);
            }

            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// After the last level, returns to level select on the page holding the current level,
        /// assuming six levels per page. Otherwise it starts the next level directly.
        /// </summary>
        public void PlayNextLevel()
        {
            if (_levelOrder + 1 >= pillBugsData.gamedata.Count)
            {
                OpenUI(EUI.LEVEL_SELECT);
                if (UI_LevelSelect)
                {
                    // Integer division maps orders 0 to 5 to page 0, 6 to 11 to page 1, and so on.
                    UI_LevelSelect.ShowPage(_levelOrder / 6);
                }
            }
            else
            {
                // The branch already guarantees the next order is below the count, so the modulo
                // leaves it unchanged.
                int lvlOrder = (_levelOrder + 1) % pillBugsData.gamedata.Count;
                int lvlIdx = _levelIndex + 1;
                // The index runs from 0 to 5 and wraps to 0 after 5, on its own and apart from the
                // order.
                if (lvlIdx > 5)
                {
                    lvlIdx = 0;
                }
                StartCoroutine(PlayLevelCoroutine(lvlOrder, lvlIdx));
            }
        }

        public void Cleanup()
        {
        }

        /// <summary>
        /// Picks a hit sound by what was hit. A MULTI peg hit also spawns an extra pill bug at the
        /// hitting bug's position.
        /// </summary>
        public void Sfx(PillBugsObject inObject, PillBug inPillbug)
        {
            Peg peg = inObject as Peg;
            PillBugsSpider spider = inObject as PillBugsSpider;
            PillBugsButterfly butterfly = inObject as PillBugsButterfly;
            PillBugsAnt ant = inObject as PillBugsAnt;

            if (peg != null)
            {
                switch (peg.pegType)
                {
                    // The new bug gets an impulse equal to the hitting bug's velocity plus 5
                    // upward, so it carries on from the same point with an upward kick.
                    case Peg.EPegType.MULTI:
                        {
                            Rigidbody2D rb = SharedUtils.Instance(pillBugPrefab, inPillbug.transform.position, CoreSharedUtils.Identity) as Rigidbody2D;
                            Vector3 v = inPillbug.GetComponent<Rigidbody2D>().velocity;
                            v += Vector3.up * 5.0f;
                            rb.AddForce(v, ForceMode2D.Impulse);
                            PillBugsAudio.PlayBugGreen(inPillbug.transform.position);
                            break;
                        }
                    case Peg.EPegType.FREE:
                        PillBugsAudio.PlayBugGold(inPillbug.transform.position);
                        break;
                    // Sizes 0 to 2 use the small hit sound and larger sizes use the big one.
                    case Peg.EPegType.PEG:
                        if (peg.sizeIndex <= 2)
                        {
                            PillBugsAudio.PlayBugSmall(inPillbug.transform.position);
                        }
                        else
                        {
                            PillBugsAudio.PlayBugBig(inPillbug.transform.position);
                        }
                        break;
                    case Peg.EPegType.RAPID:
                        PillBugsAudio.PlayBugGold(inPillbug.transform.position);
                        break;
                }
            }
            else if (spider != null)
            {
                PillBugsAudio.PlayBugGold(inPillbug.transform.position);
            }
            else if (butterfly != null)
            {
                PillBugsAudio.PlayBugGold(inPillbug.transform.position);
            }
            else if (ant != null)
            {
                PillBugsAudio.PlayBugGold(inPillbug.transform.position);
            }
        }

        //---------------------------------------------------------------------------------------------

        private IEnumerator SpawnFreeBug()
        {
            // Does nothing when no blue peg has been cleared yet, because no empty slot exists to
            // hold a gold peg.
            if (_pegsFree.Count > 0)
            {
                int idx = SharedUtils.Randomize(0, _pegsFree.Count - 1);

                // The spawn effect is created and the coroutine pauses once before the peg
                // appears. The chosen slot stays in the list until after that pause.
                yield return SharedUtils.Instance(prefabSpawnFX, _pegsFree[idx].position, _pegsFree[idx].rotation);
                PillBugsAudio.PlayAppear(_pegsFree[idx].position);

                Peg peg = SharedUtils.Instance(pegFree) as Peg;
                // Gold pegs are always set up with size 1 and sit at the centre of the vacated
                // slot.
                peg.Setup(1);
                peg.transform.parent = _pegsFree[idx];
                peg.transform.localPosition = CoreSharedUtils.Zero;

                // Removing the slot means a later gold peg cannot fill it again.
                _pegsFree.RemoveAt(idx);

                PillBugsAudio.PlayBugGoldAward();
            }
        }

        /// <summary>
        /// Called for each scoring hit. It adds points or awards a bug, shows a floating label,
        /// throws a visual copy of the hit object off the board and updates the hit counters.
        /// </summary>
        public void AddScore(PillBugsObject inObject)
        {
            Peg peg = inObject as Peg;
            PillBugsSpider spider = inObject as PillBugsSpider;
            PillBugsButterfly butterfly = inObject as PillBugsButterfly;
            PillBugsAnt ant = inObject as PillBugsAnt;

            Vector3 spawnPosition = inObject.transform.position;
            // Maps the hit position from the game camera's viewport into the UI camera's world
            // space, so the label shows over the hit object even though the two cameras differ.
            spawnPosition = pillBugCamera.WorldToViewportPoint(spawnPosition);
            spawnPosition = UICamera.currentCamera.ViewportToWorldPoint(spawnPosition);

            UILabel instance = SharedUtils.Instance(scoreValue, spawnPosition, CoreSharedUtils.Identity) as UILabel;
            instance.transform.parent = UI_PillBugs_HUD.instance.transform;
            instance.transform.position = spawnPosition;
            instance.transform.localScale = CoreSharedUtils.One;

            int score = 0;
            GameObject pegobject = null;
            string specialText = string.Empty;

            if (peg != null)
            {
                if (peg.pegType == Peg.EPegType.FREE || peg.pegType == Peg.EPegType.MULTI || peg.pegType == Peg.EPegType.RAPID)
                {
                    // Gold pegs award one extra launch and show localized text instead of a
                    // number, so they add no points.
                    if (peg.pegType == Peg.EPegType.FREE)
                    {
                        AddPillBug();
                        ++_goldPegsHit;

                        specialText = LocalizationChartData.GetString("17162");
                    }
                    else if (peg.pegType == Peg.EPegType.MULTI)
                    {
                        score += SCORE_PEG_BONUS;
                        specialText = LocalizationChartData.GetString("27083");
                    }
                    else
                    {
                        score += SCORE_PEG_BONUS;
                    }
                }
                else if (peg.pegType == Peg.EPegType.PEG)
                {
                    // A blue peg hit scores at the current streak, then grows the streak. Its slot
                    // becomes available for gold pegs, and its removal from _pegsBlue advances the
                    // meter and the win check.
                    if (peg.pegColor == Peg.EPegColor.BLUE)
                    {
                        // The score is read before the multiplier grows, so the first blue peg in
                        // a shot scores at multiplier 1.
                        score += SCORE_PEG_BLUE;
                        bluePegMultiplier++;
                        _pegsFree.Add(peg.transform.parent);
                        _pegsBlue.Remove(peg);
                        UI_HUD.SpinLogo();
                        PillBugsAudio.PlayMeter();
                    }
                    else if (peg.pegColor == Peg.EPegColor.PURPLE)
                    {
                        // Size indices outside 0 to 5 match no case and score zero.
                        switch (peg.sizeIndex)
                        {
                            case 0:
                                score += SCORE_PEG_PURPLE_S;
                                break;
                            case 1:
                                score += SCORE_PEG_PURPLE_S;
                                break;
                            case 2:
                                score += SCORE_PEG_PURPLE_M;
                                break;
                            case 3:
                                score += SCORE_PEG_PURPLE_L;
                                break;
                            case 4:
                                score += SCORE_PEG_PURPLE_L;
                                break;
                            case 5:
                                score += SCORE_PEG_PURPLE_L;
                                break;
                        }
                    }
                }
                // Every peg type counts toward _pegsHit, including gold, MULTI and RAPID.
                pegobject = peg.gameObject;
                _pegsHit++;
            }
            else if (spider != null)
            {
                score += SCORE_SPIDER;
                pegobject = spider.gameObject;
            }
            else if (butterfly != null)
            {
                score += SCORE_BUTTERFLY;
                pegobject = butterfly.gameObject;
            }
            else if (ant != null)
            {
                score += SCORE_ANT;
                pegobject = ant.gameObject;
            }

            // The hit object's first child is cloned as a 3D rigidbody, spun about z and pushed
            // back and up. It is destroyed after 2 seconds. The hit object itself is left
            // untouched here.
            if (pegobject != null)
            {
                // Assumes every scorable object has at least one child, the visual that gets
                // cloned.
                Transform child = pegobject.transform.GetChild(0);
                GameObject g = SharedUtils.Instance(child.gameObject, pegobject.transform.position, pegobject.transform.rotation) as GameObject;

                g.transform.localScale = pegobject.transform.localScale;

                Rigidbody rb = g.AddComponent<Rigidbody>();
                Vector3 torque = Vector3.forward;
                rb.AddTorque(torque * 5.0f, ForceMode.Impulse);
                Vector3 force = -Vector3.forward;
                force += Vector3.up * 0.5f;
                rb.AddForce(force * 5.0f, ForceMode.Impulse);

                Destroy(g, 2.0f);
            }

            // Special text, when set, replaces the number. The label is removed after 1 second
            // either way.
            if (specialText.Length == 0)
            {
                instance.text = SharedUtils.FormatNumber(score);
            }
            else
            {
                instance.text = specialText;
            }

            Destroy(instance.gameObject, 1.0f);

            _score += score;
        }

        //---------------------------------------------------------------------------------------------
        // Board Setup
        //---------------------------------------------------------------------------------------------
        private IEnumerator SetupBoard()
        {
            // Waits for the HUD to exist, since OpenUI(EUI.HUD) starts this coroutine in the same
            // call that activates the HUD.
            while (UI_PillBugs_HUD.instance == null)
            {
                yield return null;
            }
            UI_PillBugs_HUD.instance.Reset();

            // Flattened indices of cells whose data is PEG or PEG_POWERUP. Some of these are
            // turned into powerups or blue pegs further down.
            List<int> pegSwappableList = new List<int>();
            int pegIndex = 0;

            // bounds
            Vector3 b = pillBugCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.0f, -pillBugCamera.transform.position.z));
            // Each bound sits 0.5 units outside its view edge. The bottom one is then moved
            // further by boundBOffsetY.
            b.y -= 0.5f;
            b.y += boundBOffsetY;
            // The top bound ends up 0.6 units above the upper edge.
            Vector3 t = pillBugCamera.ViewportToWorldPoint(new Vector3(0.5f, 1.0f, -pillBugCamera.transform.position.z));
            t.y += 0.5f;
            t.y += 0.1f;
            // Left and right bounds move 0.5 out and then 1.29 in, a net 0.79 units inside each
            // side edge.
            Vector3 l = pillBugCamera.ViewportToWorldPoint(new Vector3(0.0f, 0.5f, -pillBugCamera.transform.position.z));
            l.x -= 0.5f;
            l.x += 1.29f;
            Vector3 r = pillBugCamera.ViewportToWorldPoint(new Vector3(1.0f, 0.5f, -pillBugCamera.transform.position.z));
            r.x += 0.5f;
            r.x -= 1.29f;

            boundT.transform.position = t;
            boundB.transform.position = b;
            boundL.transform.position = l;
            boundR.transform.position = r;

            // sizing
            float spaces = 38.0f;
            // Cell size splits twice the left bound's x distance (and twice the top bound's y
            // distance) into 38 spaces. For l.x of -9.5, each column is 19 / 38 = 0.5 units wide.
            float sizeX = Mathf.Abs(l.x * 2.0f) / spaces;
            float sizeY = Mathf.Abs(t.y * 2.0f) / spaces;

            // The shooter sits 0.8 units below the top bound.
            Vector3 shooterPos = t;
            shooterPos.y -= 0.8f;
            shooter.transform.position = shooterPos;

            // Only the grid's y is taken from the level data; x and z stay as they were.
            Vector3 boardOffset = gameGrid.localPosition;
            boardOffset.y = _gameData.boardOffset;
            gameGrid.localPosition = boardOffset;

            UIGrid gameGridGrid = gameGrid.GetComponent<UIGrid>();
            gameGridGrid.cellHeight = sizeY;
            gameGridGrid.repositionNow = true;

            // First pass: sizes each row, clears old cell contents and collects swappable peg
            // indices. pegIndex counts every cell, empty ones included.
            for (int i = 0; i < _gameData.gameboardInfo.Length; i++)
            {
                Transform row = gameGrid.GetChild(i);
                UIGrid rowGrid = row.GetComponent<UIGrid>();
                rowGrid.cellWidth = sizeX;
                for (int j = 0; j < _gameData.gameboardInfo[i].value.Length; j++)
                {
                    Transform column = row.transform.GetChild(j);
                    // Old pieces are removed at the end of the frame, so pieces spawned into the
                    // same cell later in this coroutine are not affected.
                    for (int k = 0; k < column.childCount; k++)
                    {
                        Destroy(column.GetChild(k).gameObject);
                    }

                    int idx = _gameData.gameboardInfo[i].value[j];
                    if (idx != 0)
                    {
                        PillBugsData.EBoardData effect = (PillBugsData.EBoardData)idx;
                        if (effect == PillBugsData.EBoardData.PEG || effect == PillBugsData.EBoardData.PEG_POWERUP)
                        {
                            pegSwappableList.Add(pegIndex);
                        }
                    }

                    // Counting empty cells too keeps these indices in line with the spawn pass
                    // below, which walks the same rows and columns in the same order.
                    pegIndex++;
                }
                rowGrid.repositionNow = true;
            }

            _waitTime = 0.0f;

            // Shuffling picks at random which swappable cells become powerups and blue pegs.
            pegSwappableList = Shuffle(pegSwappableList);

            List<int> pegPowerups = new List<int>();
            List<int> pegBlues = new List<int>();

            // With totalPowerups at 3, entries 0 and 1 become MULTI powerups, and entries 2 up to
            // _totalBugsToHit + 1 become blue. For 4 bugs to hit, entries 2 to 5 are blue. Any
            // remaining entries fall through to purple pegs. If there are too few swappable cells,
            // fewer blue pegs exist than _totalBugsToHit and the meter starts above zero.
            int totalPowerups = 3;
            for (int i = 0; i < pegSwappableList.Count; i++)
            {
                int bluePegIndex = i - totalPowerups;
                if (i < (totalPowerups - 1))
                {
                    pegPowerups.Add(pegSwappableList[i]);
                }
                else if (bluePegIndex < (_totalBugsToHit - 1))
                {
                    pegBlues.Add(pegSwappableList[i]);
                }
            }

            // Cleared here, before spawning, because the meter and win check read _pegsBlue as
            // soon as _playLevel is true.
            _pegsBlue.Clear();
            _pegsFree.Clear();
            _freeBugs = 0;

            // Reset so the spawn pass produces the same indices as the first pass.
            pegIndex = 0;

            // One list of path nodes for each of the six butterfly and six spider paths, filled
            // before any mover is spawned.
            List<Order> pathButterfly1 = new List<Order>();
            List<Order> pathButterfly2 = new List<Order>();
            List<Order> pathButterfly3 = new List<Order>();
            List<Order> pathButterfly4 = new List<Order>();
            List<Order> pathButterfly5 = new List<Order>();
            List<Order> pathButterfly6 = new List<Order>();

            List<Order> pathSpider1 = new List<Order>();
            List<Order> pathSpider2 = new List<Order>();
            List<Order> pathSpider3 = new List<Order>();
            List<Order> pathSpider4 = new List<Order>();
            List<Order> pathSpider5 = new List<Order>();
            List<Order> pathSpider6 = new List<Order>();

            // Paths are gathered fully before spawning because a mover's cell can come before some
            // of its path cells in row order.
            int rows = _gameData.gameboardInfo.Length;
            for (int i = 0; i < rows; i++)
            {
                Transform row = gameGrid.GetChild(i);
                int columns = _gameData.gameboardInfo[i].value.Length;
                for (int j = 0; j < columns; j++)
                {
                    PillBugsData.EBoardData effect = (PillBugsData.EBoardData)_gameData.gameboardInfo[i].value[j];
                    switch (effect)
                    {
                        case PillBugsData.EBoardData.BUTTERFLY_PATH1:
                            addToPath(row.transform.GetChild(j), _gameData.gameboardInfo[i].order[j], ref pathButterfly1);
                            break;
                        case PillBugsData.EBoardData.BUTTERFLY_PATH2:
                            addToPath(row.transform.GetChild(j), _gameData.gameboardInfo[i].order[j], ref pathButterfly2);
                            break;
                        case PillBugsData.EBoardData.BUTTERFLY_PATH3:
                            addToPath(row.transform.GetChild(j), _gameData.gameboardInfo[i].order[j], ref pathButterfly3);
                            break;
                        case PillBugsData.EBoardData.BUTTERFLY_PATH4:
                            addToPath(row.transform.GetChild(j), _gameData.gameboardInfo[i].order[j], ref pathButterfly4);
                            break;
                        case PillBugsData.EBoardData.BUTTERFLY_PATH5:
                            addToPath(row.transform.GetChild(j), _gameData.gameboardInfo[i].order[j], ref pathButterfly5);
                            break;
                        case PillBugsData.EBoardData.BUTTERFLY_PATH6:
                            addToPath(row.transform.GetChild(j), _gameData.gameboardInfo[i].order[j], ref pathButterfly6);
                            break;
                        case PillBugsData.EBoardData.SPIDER_PATH1:
                            addToPath(row.transform.GetChild(j), _gameData.gameboardInfo[i].order[j], ref pathSpider1);
                            break;
                        case PillBugsData.EBoardData.SPIDER_PATH2:
                            addToPath(row.transform.GetChild(j), _gameData.gameboardInfo[i].order[j], ref pathSpider2);
                            break;
                        case PillBugsData.EBoardData.SPIDER_PATH3:
                            addToPath(row.transform.GetChild(j), _gameData.gameboardInfo[i].order[j], ref pathSpider3);
                            break;
                        case PillBugsData.EBoardData.SPIDER_PATH4:
                            addToPath(row.transform.GetChild(j), _gameData.gameboardInfo[i].order[j], ref pathSpider4);
                            break;
                        case PillBugsData.EBoardData.SPIDER_PATH5:
                            addToPath(row.transform.GetChild(j), _gameData.gameboardInfo[i].order[j], ref pathSpider5);
                            break;
                        case PillBugsData.EBoardData.SPIDER_PATH6:
                            addToPath(row.transform.GetChild(j), _gameData.gameboardInfo[i].order[j], ref pathSpider6);
                            break;
                    }
                }
            }

            // Spawn pass, in priority order: powerup, then blue peg, then the cell's own type, and
            // finally a purple peg for any other non-zero value.
            for (int i = 0; i < _gameData.gameboardInfo.Length; i++)
            {
                Transform row = gameGrid.GetChild(i);
                for (int j = 0; j < _gameData.gameboardInfo[i].value.Length; j++)
                {
                    Transform column = row.transform.GetChild(j);
                    int idx = _gameData.gameboardInfo[i].value[j];

                    bool isHandled = false;

                    // Powerup cells always use the MULTI prefab with size 1, whatever size the
                    // data gives for that cell.
                    for (int k = 0; k < pegPowerups.Count; k++)
                    {
                        if (pegIndex == pegPowerups[k])
                        {
                            isHandled = true;

                            SpawnEffect(column);

                            Peg peg = SharedUtils.Instance(pegMulti) as Peg;
                            peg.Setup(1);
                            peg.transform.parent = column;
                            peg.transform.localPosition = Vector3.zero;
                            break;
                        }
                    }

                    if (!isHandled)
                    {
                        // Blue pegs take their size from the cell's data value and are tracked in
                        // _pegsBlue.
                        for (int k = 0; k < pegBlues.Count; k++)
                        {
                            if (pegIndex == pegBlues[k])
                            {
                                isHandled = true;

                                SpawnEffect(column);

                                Peg peg = SharedUtils.Instance(pegBlue) as Peg;
                                peg.Setup(idx);
                                peg.transform.parent = column;
                                peg.transform.localPosition = CoreSharedUtils.Zero;
                                _pegsBlue.Add(peg);
                                break;
                            }
                        }
                    }

                    if (!isHandled)
                    {
                        PillBugsData.EBoardData effect = (PillBugsData.EBoardData)idx;
                        switch (effect)
                        {
                            case PillBugsData.EBoardData.BUTTERFLY1:
                                addMover(column, prefabButterfly, pathButterfly1);
                                isHandled = true;
                                break;
                            case PillBugsData.EBoardData.BUTTERFLY2:
                                addMover(column, prefabButterfly, pathButterfly2);
                                isHandled = true;
                                break;
                            case PillBugsData.EBoardData.BUTTERFLY3:
                                addMover(column, prefabButterfly, pathButterfly3);
                                isHandled = true;
                                break;
                            case PillBugsData.EBoardData.BUTTERFLY4:
                                addMover(column, prefabButterfly, pathButterfly4);
                                isHandled = true;
                                break;
                            case PillBugsData.EBoardData.BUTTERFLY5:
                                addMover(column, prefabButterfly, pathButterfly5);
                                isHandled = true;
                                break;
                            case PillBugsData.EBoardData.BUTTERFLY6:
                                addMover(column, prefabButterfly, pathButterfly6);
                                isHandled = true;
                                break;
                            case PillBugsData.EBoardData.SPIDER1:
                                addMover(column, prefabSpider, pathSpider1);
                                isHandled = true;
                                break;
                            case PillBugsData.EBoardData.SPIDER2:
                                addMover(column, prefabSpider, pathSpider2);
                                isHandled = true;
                                break;
                            case PillBugsData.EBoardData.SPIDER3:
                                addMover(column, prefabSpider, pathSpider3);
                                isHandled = true;
                                break;
                            case PillBugsData.EBoardData.SPIDER4:
                                addMover(column, prefabSpider, pathSpider4);
                                isHandled = true;
                                break;
                            case PillBugsData.EBoardData.SPIDER5:
                                addMover(column, prefabSpider, pathSpider5);
                                isHandled = true;
                                break;
                            case PillBugsData.EBoardData.SPIDER6:
                                addMover(column, prefabSpider, pathSpider6);
                                isHandled = true;
                                break;

                            // Both ant values share one spawner prefab, and the value is passed to
                            // Setup.
                            case PillBugsData.EBoardData.ANT_LEFT:
                            case PillBugsData.EBoardData.ANT_RIGHT:
                                {
                                    SpawnEffect(column);

                                    PillBugsAntSpawner ant = SharedUtils.Instance(prefabAntSpawner) as PillBugsAntSpawner;
                                    ant.Setup(effect);
                                    ant.transform.parent = column;
                                    ant.transform.localPosition = CoreSharedUtils.Zero;
                                    isHandled = true;
                                }
                                break;

                            case PillBugsData.EBoardData.FLOWER:
                                {
                                    SpawnEffect(column);

                                    ObstacleFlower flower = SharedUtils.Instance(prefabFlower) as ObstacleFlower;
                                    PillBugsAudio.PlayAppearLeaf();
                                    flower.transform.parent = column;
                                    flower.transform.localPosition = CoreSharedUtils.Zero;
                                    isHandled = true;
                                }
                                break;

                            case PillBugsData.EBoardData.LEAF_LEFT:
                                {
                                    SpawnEffect(column);

                                    ObstacleLeaf leafL = SharedUtils.Instance(prefabLeafL) as ObstacleLeaf;
                                    PillBugsAudio.PlayAppearLeaf();
                                    leafL.transform.parent = column;
                                    leafL.transform.localPosition = CoreSharedUtils.Zero;
                                    isHandled = true;
                                }
                                break;

                            case PillBugsData.EBoardData.LEAF_RIGHT:
                                {
                                    SpawnEffect(column);

                                    ObstacleLeaf leafR = SharedUtils.Instance(prefabLeafR) as ObstacleLeaf;
                                    PillBugsAudio.PlayAppearLeaf();
                                    leafR.transform.parent = column;
                                    leafR.transform.localPosition = CoreSharedUtils.Zero;
                                    isHandled = true;
                                }
                                break;

                            // Path-only cells spawn nothing. They count as handled so no purple
                            // peg is placed there and the cell still pauses below.
                            case PillBugsData.EBoardData.BUTTERFLY_PATH1:
                            case PillBugsData.EBoardData.BUTTERFLY_PATH2:
                            case PillBugsData.EBoardData.BUTTERFLY_PATH3:
                            case PillBugsData.EBoardData.BUTTERFLY_PATH4:
                            case PillBugsData.EBoardData.SPIDER_PATH1:
                            case PillBugsData.EBoardData.SPIDER_PATH2:
                            case PillBugsData.EBoardData.SPIDER_PATH3:
                            case PillBugsData.EBoardData.SPIDER_PATH4:
                            case PillBugsData.EBoardData.SPIDER_PATH5:
                            case PillBugsData.EBoardData.SPIDER_PATH6:
                            case PillBugsData.EBoardData.BUTTERFLY_PATH5:
                            case PillBugsData.EBoardData.BUTTERFLY_PATH6:
                                isHandled = true;
                                break;
                        }

                        // Any non-zero value not matched above, such as an unchosen PEG or
                        // PEG_POWERUP cell, becomes a purple peg set up with that value.
                        if (!isHandled && idx != 0)
                        {
                            isHandled = true;

                            SpawnEffect(column);

                            Peg peg = SharedUtils.Instance(pegPurple) as Peg;
                            peg.Setup(idx);
                            peg.transform.parent = column;
                            peg.transform.localPosition = CoreSharedUtils.Zero;
                        }

                    }

                    // Pauses only after cells that spawned something or are path cells, so the
                    // board appears piece by piece.
                    if (isHandled)
                    {
                        yield return new WaitForSeconds(_waitTime);
                    }

                    pegIndex++;
                }
            }

            // Gameplay starts only after the HUD's startup sequence finishes.
            yield return StartCoroutine(UI_PillBugs_HUD.instance.Startup());

            _playLevel = true;
        }

        //---------------------------------------------------------------------------------------------

        private void addMover(Transform inPos, PillBugsPathFollower inMover, List<Order> inPath)
        {
            // The mover is parented to its own cell, but its path starts at the path node nearest
            // that cell. The spawn effect plays at that node.
            int nearestIndex = 0;
            Transform nearest = PillBugsPathFollower.GetNearestPathTransform(inPos, inPath, ref nearestIndex);

            SpawnEffect(nearest);

            PillBugsPathFollower mover = SharedUtils.Instance(inMover) as PillBugsPathFollower;
            mover.transform.parent = inPos;
            mover.transform.localPosition = CoreSharedUtils.Zero;
            mover.SetPath(inPath, nearestIndex, nearest.position);
        }

        private void addToPath(Transform inColumn, int inOrder, ref List<Order> refPath)
        {
            // Records the cell and its order value in the given path list.
            Order order = new Order();
            order.trans = inColumn;
            order.order = inOrder;
            refPath.Add(order);
        }

        //---------------------------------------------------------------------------------------------
        private void SpawnEffect(Transform inTransform)
        {
            // Plays the shared spawn effect and sound at a board position.
            SharedUtils.Instance(prefabSpawnFX, inTransform.position, inTransform.rotation);
            PillBugsAudio.PlayAppear(inTransform.position);
        }

        //---------------------------------------------------------------------------------------------

        private List<int> Shuffle(List<int> inList)
        {
            // Fisher-Yates shuffle done in place: the list passed in is changed and returned.
            // Next(0, n) already returns a value below n, so the modulo changes nothing.
            int n = inList.Count;
            System.Random rnd = new System.Random();
            while (n > 1)
            {
                int k = (rnd.Next(0, n) % n);
                n--;
                int value = inList[k];
                inList[k] = inList[n];
                inList[n] = value;
            }

            return inList;
        }

        //---------------------------------------------------------------------------------------------

        private void AddPillBug()
        {
            _pillBugs++;
        }

        private void UsePillBug()
        {
            _pillBugs--;
        }

        /// <summary>
        /// ADD registers a bug as in flight. SUBTRACT unregisters it and destroys its GameObject.
        /// Firing is blocked while any bug is registered.
        /// </summary>
        public void ActivePillBugs(EActivePillBugs inMath, PillBug inPillBug)
        {
            if (inMath == EActivePillBugs.ADD)
            {
                _activePillBugs.Add(inPillBug);
            }

            if (inMath == EActivePillBugs.SUBTRACT)
            {
                _activePillBugs.Remove(inPillBug);
                Destroy(inPillBug.gameObject);
            }
        }

        /// <summary>
        /// Clears the hold state and removes every bug in flight. From MUpdate's input code the
        /// list is always empty, so there it only resets the hold.
        /// </summary>
        private void ResetGameplay()
        {
            _holding = false;
            _holdTimer = _holdTime;

            // Iterates backward because each SUBTRACT removes the current element from the list.
            for (int i = _activePillBugs.Count - 1; i >= 0; i--)
            {

                ActivePillBugs(EActivePillBugs.SUBTRACT, _activePillBugs[i]);
            }
        }

        /// <summary>
        /// Per-frame game loop: pause handling, meter and gold spawns, win or loss, then aiming and
        /// firing when no bug is in flight.
        /// </summary>
        public override void MUpdate()
        {
            // Skips while paused and for one frame after: the paused frame sets _wasPaused true,
            // the first unpaused frame clears it and still returns, and the frame after that runs.
            if (IsPaused() == true || _wasPaused == true)
            {
                _wasPaused = IsPaused();
                return;
            }

            base.MUpdate();

            // Between levels, the shooter is held at zero rotation.
            if (!_playLevel)
            {
                shooter.transform.eulerAngles = CoreSharedUtils.Zero;
                return;
            }

            _gameplayTime += Time.deltaTime;

            // For 8 blue pegs with 2 left, (8 - 2) / 8 gives 0.75.
            float difference = (float)(_totalBugsToHit - _pegsBlue.Count) / _totalBugsToHit;
            _meter = difference;

            // Checks the highest tier first. If the meter jumps from 0.2 to 0.8 in one frame, only
            // the tier 3 gold peg spawns and tiers 1 and 2 are skipped.
            if (_meter >= 0.75f)
            {
                if (_freeBugs != 3)
                {
                    StartCoroutine(SpawnFreeBug());
                    _freeBugs = 3;
                }
            }
            else if (_meter >= 0.50f)
            {
                if (_freeBugs != 2)
                {
                    StartCoroutine(SpawnFreeBug());
                    _freeBugs = 2;
                }
            }
            else if (_meter >= 0.25f)
            {
                if (_freeBugs != 1)
                {
                    StartCoroutine(SpawnFreeBug());
                    _freeBugs = 1;
                }
            }

            // Ends the level only when no bug is in flight: all blue pegs cleared means success,
            // and no launches left means failure.
            if (_activePillBugs.Count == 0)
            {
                if (_pegsBlue.Count <= 0)
                {
                    if (!_results)
                    {
                        GameOver(EWinCondition.SUCCESS);
                    }
                }
                else
                {
                    if (_pillBugs == 0 && !_results)
                    {
                        GameOver(EWinCondition.FAILURE);
                    }
                }
            }

            // The aim preview shows only when a shot is actually possible.
            CoreSharedUtils.SetActive(shooterTrajectory.gameObject, _activePillBugs.Count == 0 && _pillBugs > 0);

            // Input is ignored while out of bugs or while a bug is in flight.
            if (_pillBugs <= 0)
            {
                return;
            }

            if (_activePillBugs.Count > 0)
            {
                return;
            }

            // A press stores both touch positions, so the first drag frame has no jump.
            bool fire = false;
            if (Input.GetMouseButtonDown(0))
            {
                _touch1 = Input.mousePosition;
                _touch2 = Input.mousePosition;
                ResetGameplay();
            }

            // The tap check reads _holdTimer before ResetGameplay restores it. ResetGameplay also
            // clears _holding, so the fire branch below runs in this same frame.
            if (Input.GetMouseButtonUp(0))
            {
                if (_holdTimer > 0.0f)
                {
                    fire = true;
                }
                ResetGameplay();
            }

            // Holding longer than _holdTime switches from tap-to-fire to drag aiming.
            if (Input.GetMouseButton(0))
            {
                if (_holdTimer > 0.0f)
                {
                    _holdTimer -= Time.deltaTime;
                    if (_holdTimer <= 0.0f)
                    {
                        _holding = true;
                    }
                }
            }

            // True when the pointer is over an NGUI widget, not the fall-through object, so a tap
            // on UI does not fire.
            var hoveredRaw = UICamera.hoveredObject != UICamera.fallThrough;

            // Drag aiming takes priority over keyboard aiming. While either is active, no shot can
            // fire.
            if (_holding || Input.GetAxisRaw("Horizontal") != 0.0f)
            {
                _touch1 = Input.mousePosition;

                if (_holding)
                {
                    // Only horizontal drag distance rotates the shooter.
                    Vector2 v = _touch1 - _touch2;

                    Vector3 euler = shooter.transform.localEulerAngles;
                    euler.z += v.x * _rotationMultiplier;

                    Quaternion q0 = Quaternion.identity;
                    Quaternion q1 = Quaternion.Euler(euler);
                    // Rotations past _maxAngle from identity are rejected for this frame and not
                    // clamped, so the shooter stays at its last valid angle.
                    if (Quaternion.Angle(q1, q0) <= _maxAngle)
                    {
                        shooter.transform.localRotation = q1;
                        _lastAngle = shooter.transform.localEulerAngles.z;
                    }

                    _touch2 = _touch1;
                }
                else if (Input.GetAxisRaw("Horizontal") != 0.0f)
                {
                    // Keyboard aim turns toward the full limit on the pressed side, at
                    // data.keyboardRotateSpeed degrees per second, starting from _lastAngle.
                    float dir = Input.GetAxis("Horizontal");
                    _targetAngle = dir < 0.0f ? -_maxAngle : _maxAngle;

                    _lastAngle = Mathf.MoveTowardsAngle(_lastAngle, _targetAngle, data.keyboardRotateSpeed * Time.deltaTime);
                    shooter.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, _lastAngle);
                }
            }
            else
            {
                // Fires on a tap away from UI or on Space or Return. The streak resets, one bug is
                // used, and a new bug is launched from the fire point.
                if ((fire && !hoveredRaw)
                    || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
                {

                    bluePegMultiplier = 1;

                    launcher.Fire();
                    UsePillBug();

                    Rigidbody2D rb = SharedUtils.Instance(pillBugPrefab, shooterFirePoint.position, CoreSharedUtils.Identity) as Rigidbody2D;
                    // Assigning to a 2D velocity keeps only the x and y of the fire point's
                    // forward direction, scaled by pillbugLaunchVelocity.
                    rb.velocity = shooterFirePoint.forward * pillbugLaunchVelocity;

                    PillBugsAudio.PlayBallLaunch();
                }
            }
        }

        /// <summary>
        /// For both outcomes, plays the fail stinger and turns the fireworks off after the base
        /// handling.
        /// </summary>
        public override void GameOver(EWinCondition inWinCondition)
        {
            base.GameOver(inWinCondition);

            PillBugsAudio.PlayStingerFail();
            PlayFireworks(false);
        }

        /// <summary>
        /// Acts only when the state changes. Turning fireworks on also starts counting the
        /// remaining-bug bonus.
        /// </summary>
        public void PlayFireworks(bool inActive)
        {
            if (_playFireworks != inActive)
            {
                if (inActive)
                {
                    PillBugsAudio.PlayStarExplode();
                    StartCoroutine(ShowPillbugBonusScore());
                }
                CoreSharedUtils.SetActive(fxFinish.gameObject, inActive);
                _playFireworks = inActive;
            }
        }

        /// <summary>
        /// Counts leftover bugs one by one at 0.1-second steps, showing a flashup of the chart's
        /// bonus value for each. With 3 bugs left, three flashups appear over about 0.3 seconds.
        /// The loop then keeps polling until PlayLevelCoroutine clears _countingPillbugBonus.
        /// </summary>
        IEnumerator ShowPillbugBonusScore()
        {
            if (_countingPillbugBonus)
            {
                yield break;
            }

            _countingPillbugBonus = true;

            MiniGameBalanceDef defBonus = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("17985", true);
            _bonusPillbugMultiplier = defBonus.Int;

            while (_countingPillbugBonus)
            {
                // Compares against the live bug count, so bugs gained while counting are also
                // shown.
                if (_countedBonusPillBugs < pillBugs)
                {
                    _countedBonusPillBugs++;

                    // calc score animation
                    UILabel_Flashup clone = GameObject.Instantiate(scoreBonusValue);
                    if (clone)
                    {
                        clone.transform.SetParentUI(scoreBonusValue.transform.parent);
                        clone.transform.localPosition = Vector3.zero;
                        clone.transform.localScale = Vector3.one;

                        clone.ShowFlashup(_bonusPillbugMultiplier.ToString());

                        PillBugsAudio.PlayGemTotalBlueStart();
                    }
                }
                yield return new WaitForSeconds(0.1f);
            }

            _countingPillbugBonus = false;
        }

        //=============================================================================================
        // continue methods
        //=============================================================================================
        public override void Success()
        {
            base.Success();

            PillBugsAudio.PlayStingerSuccess();
            SetHasPlayed();
            // Both success and failure end by showing the level's fun-fact popup.
            OpenUI(EUI.FACTS);
        }
        public override void Failure()
        {
            base.Failure();

            PillBugsAudio.PlayStingerFail();
            OpenUI(EUI.FACTS);
        }
        /// <summary>
        /// Restarts the same level order and index at the current difficulty.
        /// </summary>
        public override void Replay()
        {
            base.Replay();

            PlayLevel(_levelOrder, _levelIndex);
        }
        public override void ExitGame()
        {
            base.ExitGame();
        }

        private void SetHasPlayed()
        {
        }

        /// <summary>
        /// Stores the difficulty used by the next PlayLevel, moves on to level select and has the
        /// aimer recompute its marker count.
        /// </summary>
        public void SetDifficulty(int inDifficulty)
        {
            _difficulty = inDifficulty;

            OpenUI(EUI.LEVEL_SELECT);

            aimer.CalculateMaxMarkers();
        }

        //=============================================================================================
        // ui
        //=============================================================================================
        public enum EUI
        {
            DIFFICULTY,
            LEVEL_SELECT,
            HUD,
            RESULTS,
            FACTS
        }
        /// <summary>
        /// Switches between the game's panels. Difficulty, level select and HUD each show only
        /// their own panel. Results shows its panel without hiding the others, and facts only opens
        /// a popup.
        /// </summary>
        public void OpenUI(EUI inUI)
        {
            switch (inUI)
            {
                case EUI.DIFFICULTY:
                    {
                        CoreSharedUtils.SetActive(level, false);
                        SharedUtils.SetActiveUI(UI_HUD.gameObject, false);
                        SharedUtils.SetActiveUI(UI_Results.gameObject, false);
                        SharedUtils.SetActiveUI(UI_LevelSelect.gameObject, false);
                        SharedUtils.SetActiveUI(UI_DifficultySelect.gameObject, true);

                        _results = false;
                        break;
                    }

                case EUI.HUD:
                    {
                        SharedUtils.SetActiveUI(UI_Results.gameObject, false);
                        SharedUtils.SetActiveUI(UI_LevelSelect.gameObject, false);
                        SharedUtils.SetActiveUI(UI_DifficultySelect.gameObject, false);
                        SharedUtils.SetActiveUI(UI_HUD.gameObject, true);
                        CoreSharedUtils.SetActive(level, true);

                        _results = false;
                        break;
                    }

                case EUI.LEVEL_SELECT:
                    {
                        CoreSharedUtils.SetActive(level, false);
                        SharedUtils.SetActiveUI(UI_HUD.gameObject, false);
                        SharedUtils.SetActiveUI(UI_Results.gameObject, false);
                        SharedUtils.SetActiveUI(UI_DifficultySelect.gameObject, false);
                        SharedUtils.SetActiveUI(UI_LevelSelect.gameObject, true);

                        _results = false;
                        break;
                    }

                // Only this case sets _results true, which stops MUpdate from calling GameOver
                // again.
                case EUI.RESULTS:
                    {
                        SharedUtils.SetActiveUI(UI_Results.gameObject, true);
                        UI_Results.Results();

                        _results = true;
                        break;
                    }

                case EUI.FACTS:
                    MiniGamePopupUIManager.PopupResultSingleLevelFunFact();
                    break;
            }

            // Every call stops gameplay, including opening results or facts. Play resumes only
            // when a HUD open runs SetupBoard to completion.
            _playLevel = false;

            // Opening the HUD always rebuilds the board, so PlayLevelCoroutine must set up level
            // data before calling OpenUI(EUI.HUD).
            if (inUI == EUI.HUD)
            {
                StartCoroutine(SetupBoard());
            }
        }
    }
}
