/*
 * Drives the mini-game's HUD and popups from the game manager's events, and reports UI milestones
 * back to it. When players are ready it hides the waiting panel and opens the start countdown, and
 * closing the countdown reports its completion. Gameplay start then opens the round timer, and the
 * results popup reports back when it closes. Score and gem events refresh the labels, which
 * OnResetGame sets to zero. Each group's close or confirm listener is added when the group opens
 * and removed in its own handler, so each opening leads to one report.
 */
using MiniGames.UI;
using UnityEngine;

namespace MiniGames.PVPWoodChop
{
    public class PVPWoodChopUIManager : MonoBehaviour
    {
        [Header("Close Button")]
        [SerializeField] private GameObject _closeBtn;

        [Header("Waiting for Other Player")]
        [SerializeField] private MGUIGroup _grp_waitingForOtherPlayer;

        [Header("Player 1 Name Panel")]
        [SerializeField] private GameObject _grp_player1NameBar;
        [SerializeField] private GameObject _grp_player1Gems;
        [SerializeField] private UILabel _lbl_player1Name;
        [SerializeField] private UILabel _lbl_player1Score;
        [SerializeField] private UILabel _lbl_player1GemCount;

        [Header("Player 2 Name Panel")]
        [SerializeField] private GameObject _grp_player2NameBar;
        [SerializeField] private UILabel _lbl_player2Name;
        [SerializeField] private UILabel _lbl_player2Score;

        [Header("Popup - How To Play")]
        [SerializeField] private MGUITimedGroup _grp_howToPlay;

        [Header("Start Countdown")]
        [SerializeField] private MGUIGroup _grp_startCountdown;

        [Header("Timer")]
        [SerializeField] private MGUITimerGroup _roundTimerGroup;

        [Header("CancelConfirmGroup")]
        [SerializeField] private MGUICancelConfirmGroup _cancelConfirmGroup;

        [Header("Info Text")]
        [SerializeField] private MGUIInfoGroup _infoGroup;

        [Header("Results Popup")]
        [SerializeField] private MGUIBasicResultsGroup _resultsGroup;

        /// <summary>
        /// Cached in Start; all event hookups and reports in this class go through it.
        /// </summary>
        private PVPWoodChopGameManager _game;

        /// <summary>
        /// Called when the script is being entered into.
        /// </summary>
        private void Start()
        {
            _game = MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance;

            _game.OnPlayersReady += ShowStartCountdown;
            _game.OnScoreUpdated += UpdateScoreUI;
            _game.OnGemCollected += UpdateGemUI;
            _game.OnGameplayStarted += OnGameplayStarted;
            _game.OnGameplayEnded += OnGameplayEnded;
            _game.OnResetGame += OnResetGame;

            UserInfo userMe = UserInfo.Me;
            // The player's own name label is set only when UserInfo.Me has a User; otherwise the
            // label keeps whatever text it had.
            if ( userMe.User != null )
            {
                SetPlayerUsername ( userMe.User.GetUserName ( inTrimToRequiredLength: true ) );
            }

            // Called once here so the labels show zero before any score event arrives.
            OnResetGame();
        }

        /// <summary>
        /// Called when the script is being exited.
        /// </summary>
        private void OnDestroy()
        {
            _game.OnPlayersReady -= ShowStartCountdown;
            _game.OnScoreUpdated -= UpdateScoreUI;
            _game.OnGemCollected -= UpdateGemUI;
            _game.OnGameplayStarted -= OnGameplayStarted;
            _game.OnGameplayEnded -= OnGameplayEnded;
        }

        /// <summary>
        /// Called when the delayed gameplay countdown has finished.
        /// </summary>
        private void OnGameplayStarted ()
        {
            ShowRoundTimer();
        }

        /// <summary>
        /// Called when the gameplay has completed.
        /// </summary>
        private void OnGameplayEnded ()
        {
            
        }

        /// <summary>
        /// Called when the player has hit back to Start.
        /// </summary>
        private void OnResetGame ()
        {
            if ( _lbl_player1GemCount != null )
            {
                _lbl_player1GemCount.text = "0";
            }

            if ( _lbl_player1Score != null )
            {
                _lbl_player1Score.text = "0";
            }

            if ( _lbl_player2Score != null )
            {
                _lbl_player2Score.text = "0";
            }
        }

        private void ShowStartCountdown ()
        {
            HideWaitingForPlayer();
            ShowCloseBtn();

            if ( _grp_startCountdown != null )
            {
                // Added each time the countdown opens and removed in OnStartCountdownCompleted, so
                // the manager gets one completion report per countdown.
                _grp_startCountdown.OnCloseCompleteEvent.AddListener(OnStartCountdownCompleted);
                _grp_startCountdown.Open();
            }
        }

        public void OnStartCountdownCompleted ( MGUIGroup inCountdownGroup )
        {
            _grp_startCountdown.OnCloseCompleteEvent.RemoveListener( OnStartCountdownCompleted );
            // The handler detaches before reporting, so a later reopening starts with a single
            // listener.
            _game.ReportStartCountdownComplete();
        }

        /// <summary>
        /// Updates the Score UI
        /// </summary>
        private void UpdateScoreUI ( int inPlayerScore, int inOpponentScore )
        {
            if ( _lbl_player1Score != null )
            {
                // The first argument fills the player 1 label and the second fills the player 2
                // label.
                _lbl_player1Score.text = inPlayerScore.ToString();
            }

            if ( _lbl_player2Score != null )
            {
                _lbl_player2Score.text = inOpponentScore.ToString();
            }
        }

        /// <summary>
        /// Updates the Gem UI
        /// </summary>
        private void UpdateGemUI ( int inPlayerGems, int inOpponentGems )
        {
            if ( _lbl_player1GemCount != null )
            {
                // Only the first count is shown; the opponent's gem count is not displayed here.
                _lbl_player1GemCount.text = inPlayerGems.ToString();
            }
        }

        public void ShowHowToPlay()
        {
            // With no group assigned the popup is skipped, and no how-to-play report reaches the
            // manager.
            if ( _grp_howToPlay )
            {
                // The close button is hidden while the popup is up and shown again in
                // OnHowToPlayClosed.
                HideCloseBtn();

                PVPWoodChopAudio.PlayHowToPlay();
                // The display time comes from howToPlayDuration in the game data.
                _grp_howToPlay.Open( inTimeToDisplay: MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.data.howToPlayDuration );
                _grp_howToPlay.OnCloseCompleteEvent.AddListener( OnHowToPlayClosed );
            }
        }

        private void OnHowToPlayClosed( MGUIGroup howToPlayGroup )
        {
            ShowCloseBtn();

            PVPWoodChopAudio.StopHowToPlay();
            howToPlayGroup.OnCloseCompleteEvent.RemoveListener( OnHowToPlayClosed );
            _game.ReportHowToPlayClosed();

            // The name bars and gem panel are revealed here after the popup, and nothing in this
            // class hides them again.
            _grp_player1Gems.SetActive(true);
            _grp_player1NameBar.SetActive(true);
            _grp_player2NameBar.SetActive(true);
        }

        private void SetPlayerUsername( string inUsername )
        {
            if ( _lbl_player1Name != null )
            {
                _lbl_player1Name.text = inUsername;
            }
        }

        public void SetOpponentUsername( string inUsername )
        {
            if ( _lbl_player2Name != null )
            {
                _lbl_player2Name.text = inUsername;
            }
        }

        public void ShowWaitingForPlayer()
        {
            if ( _grp_waitingForOtherPlayer != null )
            {
                _grp_waitingForOtherPlayer.Open();
            }
        }

        public void HideWaitingForPlayer()
        {
            if ( _grp_waitingForOtherPlayer != null )
            {
                _grp_waitingForOtherPlayer.Close();
            }
        }

        private void ShowRoundTimer()
        {
            if ( _roundTimerGroup != null )
            {
                // The timer reads GameplayTimer through the lambda, so it follows the manager's
                // current value, and it plays the tick and times-up sounds through the passed
                // callbacks.
                _roundTimerGroup.Open( () => { return _game.GameplayTimer; }, PVPWoodChopAudio.PlayTimerTick, PVPWoodChopAudio.PlayTimesUp );
            }
        }

        private void HideRoundTimer()
        {
            if ( _roundTimerGroup != null )
            {
                _roundTimerGroup.Close();
            }
        }

        public void BtnClicked_TryClose()
        {
            // Localized texts are fetched by id for the yes button, no button, title and body of
            // the confirmation dialog.
            string yesText = LocalizationChartData.GetString ( "27069" );
            string noText = LocalizationChartData.GetString ( "27059" );
            string titleText = LocalizationChartData.GetString ( "26672" );
            string bodyText = LocalizationChartData.GetString ( "2561" );

            _cancelConfirmGroup.Open( yesText, noText, titleText, bodyText );
            // Attached after Open and removed on the first answer, whichever it is.
            _cancelConfirmGroup.OnConfirmationReceived.AddListener( OnTryCloseConfirmationReceived );
        }

        private void OnTryCloseConfirmationReceived ( bool inResult )
        {
            _cancelConfirmGroup.OnConfirmationReceived.RemoveListener( OnTryCloseConfirmationReceived );

            // Only a confirmed answer exits; a declined one does nothing further here.
            if ( inResult == true )
            {
                _game.ExitGame();
            }
        }

        private void ShowCloseBtn()
        {
            _closeBtn.SetActive( true );
        }

        private void HideCloseBtn()
        {
            _closeBtn.SetActive( false );
        }

        public void ShowResultText ( EWinCondition inWinCondition )
        {
            // A duration of -1 passes no time, so the group shows the text for its own default time.
            _infoGroup.Open( inWinCondition, -1.0f );
        }

        /// <summary>
        /// Displays the score and gems earned.
        /// </summary>
        public void ShowResultsPopup ( int inGemAmount, int inBonusGemAmount )
        {
            // The timer and close button are hidden while results show; the close button comes
            // back only through ShowStartCountdown or the how-to-play close.
            HideRoundTimer();
            HideCloseBtn();

            // The listener removes itself on close, so each popup opening adds exactly one
            // call to ReportResultsClosed.
            _resultsGroup.OnCloseCompleteEvent.AddListener( OnResultsClosed );
            _resultsGroup.Open( inGemAmount, inBonusGemAmount );
        }

        public void OnResultsClosed ( MGUIGroup inResultsGroup )
        {
            _resultsGroup.OnCloseCompleteEvent.RemoveListener( OnResultsClosed );
            // Reports after detaching, so the manager hears once per results close.
            _game.ReportResultsClosed();
        }
    }
}
