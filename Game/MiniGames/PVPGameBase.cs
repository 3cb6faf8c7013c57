/*
 * Adds two-player bookkeeping on top of MiniGameBase. It remembers the opponent's avatar info,
 * tracks whether the opponent quit mid-game or left after it ended, records a post-game result
 * with PostPVPManager and runs a rematch handshake. GameOver marks the game ended and routes to
 * Success, SuccessFromQuit, Failure or Tie, each of which reports a result against the opponent
 * picked in SetUpAvatars, so SetUpAvatars has to run first. Rematches go through an "mr" message:
 * sending one starts a polling coroutine, and receiving one sets a flag that the coroutine picks
 * up before calling the DoRematch hook.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MiniGames
{
	public class PVPGameBase<T, U> : MiniGameBase<T, U>
			where T : MiniGameBase<T, U>
			where U : MiniGameData, new()
	{
        // these have to be defined here because de-serialized PVPGameBases have their protected fields reset to default,
        // so the post-pvp fields wouldn't be set (but can't be protected in MiniGameBase)
		private MiniGameBase.MiniGameAvatarInfo _opponentInfo;
        private bool _opponentQuit = false;
		private bool _gameHasEnded = false;
		private bool _opponentLeft = false;
        private bool _opponentRematchRequested = false;

        #region Properties
        /// <summary> Whether the opponent has quit the game. </summary>
        public bool OpponentQuit
		{
			get
			{
                return _opponentQuit;
			}
		}

		/// <summary> Whether the game has ended. </summary>
		public bool GameHasEnded
		{
			get
			{
				return _gameHasEnded;
			}
		}
		
		/// <summary>
		/// Whether the opponent has left the pvp game and gone back to TPW.
		/// </summary>
		public bool OpponentLeft
		{
			get { return _opponentLeft; }
		}

        public bool OpponentRematchRequested
        {
            get { return _opponentRematchRequested; }
        }
        #endregion

        #region MiniGameBase Methods

        public override void MStart()
        {
            // Assigned before the base start runs.
            this.ExitGameIfFocusChange = true;
            base.MStart();
        }

        public override void OnOpponentLeave()
        {
            base.OnOpponentLeave();

            // The same leave event counts as a quit before GameOver and as a plain departure after
            // it. The quit flag later turns a win into WON_BY_QUIT and blocks the rematch offer.
            if (!_gameHasEnded)
            {
                _opponentQuit = true;
            }
            else
            {
                _opponentLeft = true;
            }
        }

        protected override void HandleMessage(string inCmd, string[] inParams)
        {
            base.HandleMessage(inCmd, inParams);

            switch (inCmd)
            {
                // The opponent's rematch request may arrive before or after this player asks, and
                // WaitForOpponentRematch handles both orders.
                case "mr":
                    _opponentRematchRequested = true;
                    break;
            }
        }

		public void SetUpAvatars(MiniGameBase.MiniGameAvatarInfo[] inGameAvInfo)
		{
            // Takes the first avatar whose user name differs from the local player's as the
            // opponent, and the loop stops there.
            for (int i = 0; i < inGameAvInfo.Length; ++i)
            {
                if (inGameAvInfo[i].userName != UserInfo.Me.UserName)
                {
                    _opponentInfo = inGameAvInfo[i];
                    break;
                }
            }
			
			base.SetUpAvatars(inGameAvInfo);
		}

        public override void GameOver(EWinCondition inWinCondition)
		{
			// _gameHasEnded is set before the result methods run, so a later leave counts as
			// OpponentLeft and ExitGame no longer reports QUIT.
			_winCondition = inWinCondition;
			_gameHasEnded = true;

            // we'll use this to set the user data values.
            switch (inWinCondition)
            {
                // we lost.
                case EWinCondition.FAILURE:
                    Failure();
                    break;
                // we won.
                case EWinCondition.SUCCESS:
					
					// if our opponent hasn't quit, we won. other wise it's a success... from a quit.
                    if (!_opponentQuit)
                    {
                        Success();
                    }
                    else
                    {
                        SuccessFromQuit();                        
                    }
					
					// these acheievements need to change if the ship achievements change to pvp wins per ship

                    AchievementXtHandler.RequestAchievementProgress(new string[] { "45200", "45199" }, this.miniGameDef.defID, 1);

                    break;
                // we tied.
                case EWinCondition.TIE:
                    Tie();
                    break;
            }


            // Runs for every win condition, including values that have no case above.
            UpdatePlayCount(inWinCondition);
        }

        public override void Success()
        {
            base.Success();
            PostPVPManager.instance.SetPostPVPResult(this.miniGameID, _opponentInfo.userName, PostPVPManager.PostPVPResult.PVPResult.WON);
        }

        public virtual void SuccessFromQuit()
        {
            // Unlike Success, this does not call base.Success; it only records WON_BY_QUIT.
            PostPVPManager.instance.SetPostPVPResult(this.miniGameID, _opponentInfo.userName, PostPVPManager.PostPVPResult.PVPResult.WON_BY_QUIT);
        }

        public override void Failure()
        {
            base.Failure();
            PostPVPManager.instance.SetPostPVPResult(this.miniGameID, _opponentInfo.userName, PostPVPManager.PostPVPResult.PVPResult.LOST);
        }

        public override void Tie()
        {
            base.Tie();
            PostPVPManager.instance.SetPostPVPResult(this.miniGameID, _opponentInfo.userName, PostPVPManager.PostPVPResult.PVPResult.TIED);
        }

        public void ShowRematchWindow()
        {
            // The rematch choice is offered only while the opponent is still in the session;
            // otherwise the game exits at once.
            if (!_opponentLeft && !_opponentQuit)
            {
                MiniGamePopupUIManager.PopupAlertRematch(new EventDelegate.Callback(SendRematchRequest), new EventDelegate.Callback(ExitGame));
            }
            else
            {
                // they left the game
                ExitGame();
            }
        }

        private void SendRematchRequest()
        {
            // Hides the choice popup, sends the request, then waits. The coroutine runs on
            // GCR.instance rather than on this object.
            MiniGamePopupUIManager.Instance.popupAlertChoiceRematch.gameObject.SetActive(false);
            MinigameXtHandler.SendMessage(this.miniGameID, "mr");

            GCR.instance.StartCoroutine(WaitForOpponentRematch());
        }

        private IEnumerator WaitForOpponentRematch()
        {
            MiniGamePopupUIManager.PopupAlertWaitingForRematch(new EventDelegate.Callback(ExitGame));

            bool _waiting = true;
            // Polls once per frame. An opponent who left or quit ends the wait with a notice whose
            // button exits the game. A pending request, including one received before this player
            // asked, starts the rematch at once without yielding.
            while (_waiting)
            {
                if (_opponentLeft || _opponentQuit)
                {
                    _waiting = false;
                    string title = LocalizationChartData.GetString("43093");
                    string message = LocalizationChartData.GetString("33319");
                    MiniGamePopupUIManager.PopupAlertSimple(title, message, new EventDelegate.Callback(ExitGame));
                }
                else if (_opponentRematchRequested)
                {
                    _waiting = false;
                    HandleRematch();
                }
                else
                {
                    yield return null;
                }
            }

            
            // Hides the waiting popup on both exits from the loop.
            if(!_waiting)
                MiniGamePopupUIManager.Instance.popupAlertWaitingForRematch.gameObject.SetActive(false);
        }

        private void HandleRematch()
        {
            // Resets these flags so the next GameOver and the next rematch round start fresh;
            // _opponentQuit and _opponentLeft are left as they are.
            _opponentRematchRequested = false;
            _gameHasEnded = false;

            // DoRematch is an empty virtual hook here, for derived games to fill.
            DoRematch();
        }

        public virtual void DoRematch()
        {

        }
		
		public override void ExitGame ()
		{
			// Leaving before GameOver records QUIT for this player; after GameOver, the result
			// already recorded stands.
			if ( !_gameHasEnded )
			{
                PostPVPManager.instance.SetPostPVPResult(this.miniGameID, _opponentInfo.userName, PostPVPManager.PostPVPResult.PVPResult.QUIT);
			}
			base.ExitGame ();
		}
		
		public override void MOnDestroy()
		{
			base.MOnDestroy ();		
		}

		protected virtual void SpoofMiniGameStartForFakeServer()
		{}
		
		protected virtual void SpoofCustomMiniGameStartForFakeServer(params string[] inParams)
		{}
		
		protected virtual void SpoofMiniGameMessageForFakeServer(params string[] inParams)
		{}
        #endregion
	}
}
