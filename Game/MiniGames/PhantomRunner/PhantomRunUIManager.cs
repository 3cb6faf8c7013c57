/*
 * Drives the mini-game's on-screen UI from the single game manager instance fetched in Start:
 * start screen, HUD, quit popup, tutorial panels, gem flashups and the fading frame around the
 * scene. Every frame Update pulls distance, gems and health from the manager into the HUD and
 * advances the frame's fade. The manager switches screens through the Show methods, and button
 * handlers route clicks back to it by pausing, replaying, starting a run or toggling the tutorial.
 * The game manager and its pool manager must exist before Start runs here, because Start reads the
 * instance and creates the flashup pool at once.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    /// <summary>
    /// Manages all the UI elements for our Phantom Run mini-game, sets up controller
    /// functions for button presses, etc
    /// More or less completely controlled by the manager script for this mini-game
    /// </summary>
    public class PhantomRunUIManager : MonoBehaviour
    {
        /// <summary>
        /// Passed to TutorialShow and TutorialHide to pick one panel; None and TutorialComplete
        /// match no case in SetTutorialVisible, so they change nothing.
        /// </summary>
        public enum UITutorialType
        {
            None = 0,
            Treasure,                   // When the player catches their first treasure chest, an explanation of treasure will be shown
            Boomseed,                   // The first time the player picks up a boomseed, an explanation of boomseeds will be shown
            Wall_intro,                 // The first time a player encounters a wall, this message will be shown
            Wall_reminder,              // The first time a player hits a wall (presumably accidentally) this message will show up
            Bridge,                     // When the player encounters their first bridge
            Cage,                       // When the player encounters their first cage
            Watcher,                    // The first time a player uses boomseed on a watcher
            Proto_intro,                // When the player first encounters a proto
            Proto_reminder,             // If the player hits their first proto, this tutorial will show
            TutorialComplete,
        }

        public Camera uiCamera;         // This scene is set up mostly in 3D with a UI Camera at the top. Just makes it easier to do some particle FX in the background than UI does.

        [Header("Start Screen")]
        public GameObject startScreen;
        public GameObject groupTutorialOn;          // These are sibling gameobjects. We either have the
        public GameObject groupTutorialOff;         // first or the second one enabled, depending on the status of the tutorial toggle in the data
        public GameObject startScreenText_iOS;
        public GameObject startScreenText_PCMAC;

        [Header("Quit Confirmation")]
        public GameObject popup_QuitConfirmation;
        /// <summary>
        /// Tween group ids handed to UIUtils.PlayTweenGroup when the quit popup is shown and
        /// hidden.
        /// </summary>
        public int popup_QuitConfirmationTweenIn;
        public int popup_QuitConfirmationTweenOut;

        [Header("HUD")]
        public GameObject HUD;
        public UILabel hudGemLabel;
        public UILabel hudScoreLabel;
        public UILabel hudHighScoreLabel;
        /// <summary>
        /// The slider is not set straight to the health value; UpdateHUDHealthSlider eases it over
        /// half a second.
        /// </summary>
        public UISlider hudHealthSlider;
        public UITexture hudAvatarIcon;
        public GameObject hudGemIcon;
        /// <summary>
        /// Template for the gem flashup: it is pooled in InitGemFlashup, and its parent is where
        /// every spawned copy is placed.
        /// </summary>
        public GameObject hudGemFlashup;
        /// <summary>
        /// Hidden while the quit confirmation is open and shown again when it is dismissed.
        /// </summary>
        public GameObject closeButton;

        [Header("Tutorials")]
        public GameObject boomseedTutorial;
        public GameObject bridgeTutorial;
        public GameObject crateTutorial;
        public GameObject protoTutorialIntro;
        public GameObject protoTutorialReminder;
        public GameObject treasureTutorial;
        public GameObject watcherTutorial;
        /// <summary>
        /// Wall_intro and Wall_reminder drive these two web objects, and Cage drives crateTutorial.
        /// </summary>
        public GameObject webTutorialIntro;
        public GameObject webTutorialReminder;

        [Header("Phantom Frame")]
        public GameObject phantomFrame;

        public int defaultFlashupFontSize = 48;             // This is the font size if you don't provide a specific starting font size on ShowGemFlashup

        // Animated Appearance
        public float fadeInTime = 1.0f;
        /// <summary>
        /// Maps normalized fade progress (0 to 1) to the alpha written on the phantom frame's
        /// renderers.
        /// </summary>
        public AnimationCurve fadeInCurve;

        // Local Variables
        PhantomRunGameManager _game;
        /// <summary>
        /// Last health value seen, used to detect a change. It starts at 0, so the first HUD update
        /// with nonzero health also triggers SetHUDHealth.
        /// </summary>
        int _lastPlayerHealth;
        /// <summary>
        /// Health tween state: the slider eases from _lastHealthPercent to _targetHealthPercent
        /// while _healthTimer counts down from 0.5 seconds.
        /// </summary>
        float _targetHealthPercent;
        float _lastHealthPercent;
        float _healthTimer;
        Renderer[] _phantomFrameRenderers;
        /// <summary>
        /// Seconds of fade accumulated, kept between 0 and fadeInTime.
        /// </summary>
        float _phantomFrameFadeTimer;
        /// <summary>
        /// +1 fades the frame in, -1 fades it out, and 0 (the value set in Start) holds its current
        /// alpha.
        /// </summary>
        float _fadeDirection;

        // Use this for initialization
        void Start()
        {
            // Get a reference to our manager for convenience
            _game = PhantomRunGameManager.instance;

            // The slider starts out full with no tween running.
            _targetHealthPercent = 1.0f;
            _lastHealthPercent = 1.0f;
            _healthTimer = 0;

            // Renderers are gathered once, so only children present at Start are faded;
            // phantomFrame must be assigned before this runs.
            _phantomFrameRenderers = phantomFrame.GetComponentsInChildren<Renderer>();
            _fadeDirection = 0;

            // Depends on _game.poolManager, so the manager must be ready before this component's
            // Start.
            InitGemFlashup();

            // Nothing shows until the manager calls ShowStartScreen or ShowHUD.
            HideAllScreens();
        }

        /*================================================
        ================================================*/
        void Update()
        {
            // Both run every frame, whether or not the HUD object is active.
            UpdateHUD();
            UpdatePhantomFrame();
        }

        /*================================================
        ================================================*/
        void UpdateHUD()
        {
            UpdateHUDScore();
            UpdateHUDGemCount();
            UpdateHUDHealthSlider();
        }

        /*================================================
        ================================================*/
        void UpdateHUDScore()
        {
            // The distance is truncated to an int and floored at zero, so -3.7 becomes -3 and then
            // 0.
            int distanceTravelled = Mathf.Max((int)_game.GetPlayerDistance(), 0);
            // The best shown follows the current run once it passes the stored high score: for
            // example, distance 150 against a stored 120 shows 150.
            int highDistance = Mathf.Max(distanceTravelled, _game.highScore);

            if (hudScoreLabel)
            {
                hudScoreLabel.text = distanceTravelled.ToString();
            }

            if (hudHighScoreLabel)
            {
                hudHighScoreLabel.text = highDistance.ToString();
            }
        }

        /*================================================
        ================================================*/
        void UpdateHUDGemCount()
        {
            if (hudGemLabel != null)
            {
                hudGemLabel.text = _game.EarnedGems.ToString();
            }
        }

        /*================================================
        ================================================*/
        void UpdateHUDHealthSlider()
        {
            if (hudHealthSlider)
            {
                // The timer only counts down while positive, so it may stop slightly below zero;
                // Clamp01 in the lerp then holds the value at the target.
                if (_healthTimer > 0)
                {
                    _healthTimer -= Time.deltaTime;
                }

                // Progress is 1 - timer/0.5. For example, easing from 1.0 toward 0.6 with 0.25 s
                // left gives 1 - 0.5 = 0.5 and a slider value of 0.8.
                float aValue = Mathf.Lerp(_lastHealthPercent, _targetHealthPercent, 1.0f - Mathf.Clamp01(_healthTimer / 0.5f));
                hudHealthSlider.value = aValue;

                int currentHealth = _game.player.health;
                // A change in health starts a new tween from wherever the slider currently sits,
                // so a hit in the middle of an ease carries on smoothly.
                if (_lastPlayerHealth != _game.player.health)
                {
                    SetHUDHealth(currentHealth, _game.startHealth);
                }
                _lastPlayerHealth = currentHealth;
            }
        }

        /*================================================
        ================================================*/
        public void SetHUDAvatarIcon(Texture2D inIcon)
        {
            // A null icon leaves the previous texture in place.
            if (inIcon != null)
            {
                hudAvatarIcon.mainTexture = inIcon;
            }
        }

        /*================================================
        ================================================*/
        public void SetHUDHealth(int inCurrentHealth, int inMaxHealth)
        {
            if (hudHealthSlider)
            {
                // The tween starts from the displayed value rather than the old health, so no jump
                // occurs if an earlier tween is still running.
                _lastHealthPercent = hudHealthSlider.value;
                // For example, 3 of 5 health gives a target of 0.6.
                _targetHealthPercent = (float)inCurrentHealth / (float)inMaxHealth;
                _healthTimer = 0.5f;
            }
        }

        /*================================================
        ================================================*/
        public void BtnClicked_TryClose()
        {
            // The pause is only requested if the game isn't already paused, and the popup then
            // replaces the close button.
            if (!_game.IsPaused())
            {
                _game.Pause();
            }

            HideCloseButton();
            ShowQuitConfirmation();
        }

        /*================================================
        ================================================*/
        public void ShowQuitConfirmation()
        {
            if (popup_QuitConfirmation)
            {
                popup_QuitConfirmation.SetActive(true);
                // The popup is activated first so its tween group has active objects to play on.
                UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn, true);
            }
        }

        /*================================================
        ================================================*/
        public void HideQuitConfirmation()
        {
            if (popup_QuitConfirmation)
            {
                // Only the out tween is played here; this method does not deactivate the popup.
                UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenOut, true);
            }
        }

        /*================================================
        ================================================*/
        public void BtnClicked_QuitConfirmYes()
        {
            if (_game)
            {
                _game.ExitGame();
            }
        }

        /*================================================
        ================================================*/
        public void BtnClicked_QuitConfirmNo()
        {
            // This reverses BtnClicked_TryClose: unpause, dismiss the popup and restore the close
            // button.
            if (_game.IsPaused())
            {
                _game.UnPause();
            }

            HideQuitConfirmation();
            ShowCloseButton();
        }

        /*================================================
        ================================================*/
        public void BtnClicked_QuitConfirmReplay()
        {
            // The game is unpaused and the quit UI torn down before Replay is requested, so the
            // new run starts unpaused with the close button visible.
            if (_game.IsPaused())
            {
                _game.UnPause();
            }

            HideQuitConfirmation();
            ShowCloseButton();
            BtnClicked_Replay();
        }

        /*================================================
        ================================================*/
        public void BtnClicked_Replay()
        {
            if (_game)
            {
                _game.Replay();
            }
        }

        /*================================================
        ================================================*/
        public void BtnClicked_TutorialToggle()
        {
            // The new state is the inverse of the game's current flag. The on/off groups are
            // updated first, and then the game is forced to match.
            bool isOn = !_game.DoTutorial;
            SetTutorialToggle(isOn);

            if (isOn)
            {
                _game.ForceTutorialOn();
            }
            else
            {
                _game.ForceTutorialOff();
            }
        }

        /*================================================
        ================================================*/
        public void SetTutorialToggle(bool inOn)
        {
            // Exactly one of the two sibling groups is active at a time.
            groupTutorialOn.SetActive(inOn);
            groupTutorialOff.SetActive(!inOn);
        }

        /*================================================
        ================================================*/
        public void BtnClicked_BeginRun()
        {
            if (_game)
            {
                _game.BeginRun();
            }
        }

        /*================================================
        ================================================*/
        private void HideAllScreens()
        {
            // Only the start screen and HUD are touched; the quit popup and tutorial panels keep
            // their state.
            if (startScreen)
            {
                startScreen.SetActive(false);
            }
            if (HUD)
            {
                HUD.SetActive(false);
            }
        }

        /*================================================
        ================================================*/
        public void ShowStartScreen()
        {
            HideAllScreens();
            if (startScreen)
            {
                startScreen.SetActive(true);
            }
            // The toggle visuals are resynced from the game's flag every time the start screen
            // opens.
            SetTutorialToggle(_game.DoTutorial);

            // Starts fading the frame in; UpdatePhantomFrame does the actual work over fadeInTime.
            ShowPhantomFrame();
        }

        /*================================================
        ================================================*/
        public void ShowHUD()
        {
            HideAllScreens();
            if (HUD)
            {
                HUD.SetActive(true);
                // The HUD is refreshed at once so the first visible frame doesn't show stale
                // values.
                UpdateHUD();
            }
        }

        /*================================================
        ================================================*/
        public void ShowResultsPopup(int inDistance, int inPrevHighDistance, int inGems)
        {
            HideAllScreens();
            // A new best requires strictly beating the previous distance: 120 against a previous
            // 120 does not count.
            MiniGamePopupUIManager.PopupResultMultiRound(inGems, inDistance, (inDistance > inPrevHighDistance));
        }

        /*================================================
        ================================================*/
        public void TutorialShow(UITutorialType inTutorial)
        {
            SetTutorialVisible(true, inTutorial);
        }

        /*================================================
        ================================================*/
        public void TutorialHide(UITutorialType inTutorial)
        {
            SetTutorialVisible(false, inTutorial);
        }

        /*================================================
        ================================================*/
        void SetTutorialVisible(bool inVisible, UITutorialType inTutorial)
        {
            // Values without a case here, namely None and TutorialComplete, fall through without
            // effect.
            switch (inTutorial)
            {
                case UITutorialType.Treasure:
                    treasureTutorial.SetActive(inVisible);
                    break;

                case UITutorialType.Boomseed:
                    boomseedTutorial.SetActive(inVisible);
                    break;

                case UITutorialType.Bridge:
                    bridgeTutorial.SetActive(inVisible);
                    break;

                case UITutorialType.Wall_intro:
                    webTutorialIntro.SetActive(inVisible);
                    break;

                case UITutorialType.Wall_reminder:
                    webTutorialReminder.SetActive(inVisible);
                    break;

                case UITutorialType.Cage:
                    crateTutorial.SetActive(inVisible);
                    break;

                case UITutorialType.Watcher:
                    watcherTutorial.SetActive(inVisible);
                    break;

                case UITutorialType.Proto_intro:
                    protoTutorialIntro.SetActive(inVisible);
                    break;

                case UITutorialType.Proto_reminder:
                    protoTutorialReminder.SetActive(inVisible);
                    break;
            }
        }

        /*================================================
        ================================================*/
        public void TutorialHideAll()
        {
            // Hides every panel that SetTutorialVisible can show, so all nine references must be
            // assigned.
            treasureTutorial.SetActive(false);
            boomseedTutorial.SetActive(false);
            bridgeTutorial.SetActive(false);
            webTutorialIntro.SetActive(false);
            webTutorialReminder.SetActive(false);
            crateTutorial.SetActive(false);
            watcherTutorial.SetActive(false);
            protoTutorialIntro.SetActive(false);
            protoTutorialReminder.SetActive(false);
        }

        /*================================================
        ================================================*/
        void InitGemFlashup()
        {
            // Pre-creates a pool of 2 flashup instances from the HUD template.
            _game.poolManager.CreatePool(hudGemFlashup, 2, false);
        }

        //============================================================================
        // Shows the gem amount
        // Prefab uses DynamicObject and PathFollower
        // Note: We are adding instead of replacing, so send in the delta score instead of the new score
        public void ShowGemFlashup(int inGemCount, Vector3 inWorldPos, int fontSize = -1)
        {
            // The pool spawns the object at the origin; it is then placed under the template's
            // parent with its local position and scale reset, so it sits in the HUD's space.
            GameObject aFlashupObj = _game.poolManager.Spawn(hudGemFlashup, Vector3.zero, hudGemFlashup.transform.rotation);
            aFlashupObj.transform.parent = hudGemFlashup.transform.parent;
            aFlashupObj.transform.localPosition = Vector3.zero;
            aFlashupObj.transform.localScale = Vector3.one;

            UILabel_Flashup label = aFlashupObj.GetComponent<UILabel_Flashup>();
            if (label)
            {
                // The gem count is shown with a "+" prefix, for example "+5", and is placed from
                // the world position given.
                label.ShowFlashup("+" + inGemCount, inWorldPos);
            }

            UILabel plainLabel = aFlashupObj.GetComponent<UILabel>();
            if (plainLabel)
            {
                // A fontSize of zero or less, including the -1 default, uses
                // defaultFlashupFontSize; so ShowGemFlashup(5, pos) uses 48 and ShowGemFlashup(5,
                // pos, 60) uses 60.
                if (fontSize > 0)
                {
                    plainLabel.fontSize = fontSize;
                }
                else
                {
                    plainLabel.fontSize = defaultFlashupFontSize;
                }
            }

            // The object is returned to the pool later rather than now, on a timer read from the
            // flashup component.
            StartCoroutine(DespawnFlashup(label));
        }

        /*================================================*/
        private IEnumerator DespawnFlashup(UILabel_Flashup inFlashup)
        {
            // Waits 0.1 s beyond the flashup's display time so its animation can finish before the
            // object is reused.
            WaitForSeconds waitTime = new WaitForSeconds(inFlashup.displayTime + 0.1f);

            yield return waitTime;

            _game.poolManager.Despawn(inFlashup.gameObject);
        }

        /*================================================
         * Changes the opacity of the frame 
        ================================================*/
        public void ShowPhantomFrame()
        {
            _fadeDirection = 1.0f;
        }

        /*================================================
        ================================================*/
        public void HidePhantomFrame()
        {
            _fadeDirection = -1.0f;
        }

        /*================================================
        ================================================*/
        void UpdatePhantomFrame()
        {
            // Moves the timer by elapsed time in the current direction and clamps it. For example,
            // with fadeInTime 1, fading in for 0.5 s gives a progress of 0.5 before the curve is
            // applied.
            _phantomFrameFadeTimer += _fadeDirection * Time.deltaTime;
            _phantomFrameFadeTimer = Mathf.Clamp(_phantomFrameFadeTimer, 0.0f, fadeInTime);

            float aValue = _phantomFrameFadeTimer / fadeInTime;
            float curveValue = fadeInCurve.Evaluate(aValue);

            if (_phantomFrameRenderers != null)
            {
                foreach (Renderer aRenderer in _phantomFrameRenderers)
                {
                    // Only alpha is replaced; each renderer keeps its own RGB.
                    Color col = aRenderer.material.GetColor("_Color");
                    col.a = curveValue;
                    aRenderer.material.SetColor("_Color", col);
                }
            }
        }

        /*================================================
         * Makes the close button not visible
        ================================================*/
        public void HideCloseButton()
        {
            // Hidden while the quit confirmation is open.
            closeButton.SetActive(false);
        }

        /*================================================
        ================================================*/
        public void ShowCloseButton()
        {
            closeButton.SetActive(true);
        }
    }
}
