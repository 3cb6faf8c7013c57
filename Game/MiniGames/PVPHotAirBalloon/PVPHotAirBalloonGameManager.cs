/*
 * Runs a two-player balloon match on top of PVPGameBase. It parses the start message into two
 * players, loads their avatars and shows the how-to-play screen. It sends "ready" once that screen
 * is closed, either by the button or automatically after _howToPlayDuration seconds. During play
 * it sends the local player's pumps, rope cuts and swipes as string messages, and turns incoming
 * ones into OnOpponentPump, OnOpponentRopeCut and OnOpponentSwipe events for the remote-side
 * components. HandleEndGame shows the result, waits, ends the game and pays gems from
 * PVPHotAirBalloonData; console commands push made-up messages through the receive handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using EWinCondition = MiniGames.EWinCondition;

namespace MiniGames.PVPHotAirBalloon
{
	[System.Serializable]
	public class PVPHotAirBalloonData : MiniGameData
	{
		/// <summary>
		/// Gem amounts that HandleEndGame pays for a win, a loss and a tie.
		/// </summary>
		public int gemPayoutWin = 250;
		public int gemPayoutLose = 100;
		public int gemPayoutTie = 125;
	}

	public class PVPHotAirBalloonGameManager : PVPGameBase<PVPHotAirBalloonGameManager, PVPHotAirBalloonData> 
	{
		[SerializeField] PVPHotAirBalloonUIManager _uiManager;
		[SerializeField] PVPHotAirBalloonGestureTrail _gestureTrail;

		public PVPHotAirBalloonGestureTrail GestureTrail { get { return _gestureTrail; } }


		[System.Serializable]
		public class Player
		{
			public Transform position;

			/// <summary>
			/// Not serialized because HandleStartMessage fills these in for each match.
			/// </summary>
			[System.NonSerialized] public int playerInfoIndex;
			[System.NonSerialized] public int playerId;
		}
		public Player player1 = new Player();
		public Player player2 = new Player();

		Player _me;
		Player _opponent;

		MiniGameBase.MiniGameAvatarInfo[] _storedPlayerInfo;

		/// <summary>
		/// Counts down in MUpdate while the how-to-play screen is open. ReportHowToPlayClosed sets
		/// it to -1, which stops the countdown.
		/// </summary>
		float _autoCloseHowToPlayTimer = 0;
		[SerializeField] float _howToPlayDuration = 10.0f;

		public System.Action OnGameplayStarted;
		public System.Action<float, float> OnOpponentPump;
		public System.Action<int> OnOpponentRopeCut;
		public System.Action<float> OnOpponentSwipe;


		//Initialization
		public override void MAwake()
		{
			base.MAwake();

		}

		public override void MStart()
		{
			base.MStart();
			
		}

		public override void MUpdate()
		{
			base.MUpdate();

			// When the timer crosses zero, the close-button handler runs as if the player had
			// clicked it, and that handler leads into ReportHowToPlayClosed.
			if ( _autoCloseHowToPlayTimer > 0 )
			{
				_autoCloseHowToPlayTimer -= Time.deltaTime;

				if ( _autoCloseHowToPlayTimer <= 0 && _uiManager != null )
				{
					_uiManager.BtnClicked_CloseHowToPlay();
				}
			}
		}

		public override void MOnDestroy()
		{
			base.MOnDestroy();
		}


		//Gameplay
		protected override void StartGame()
		{
			base.StartGame();
			SpoofMiniGameStartForFakeServer();
		}

		public override void DoRematch()
		{
			base.DoRematch();
		}


		//Communication
		protected override void HandleStartMessage( string[] inParams )
		{
			base.HandleStartMessage(inParams);

			// Index 3 is skipped by the increment. The player ids are read from indices 4 and 5,
			// then the avatar inventory id and user name from 6 and 7 for player 1 and from 8 and
			// 9 for player 2.
			int inParamIter = 3;

			++inParamIter;
			player1.playerId = int.Parse(inParams[inParamIter++]);
			player2.playerId = int.Parse(inParams[inParamIter++]);

			_storedPlayerInfo = new MiniGameBase.MiniGameAvatarInfo[2];
			_storedPlayerInfo[0].avatarInvId = int.Parse(inParams[inParamIter++]);
			_storedPlayerInfo[0].userName = inParams[inParamIter++];
			_storedPlayerInfo[0].parentToTransform = true;
			_storedPlayerInfo[0].avatarActorDefID = "27400";
			player1.playerInfoIndex = 0;

			_storedPlayerInfo[1].avatarInvId = int.Parse(inParams[inParamIter++]);
			_storedPlayerInfo[1].userName = inParams[inParamIter++];
			_storedPlayerInfo[1].parentToTransform = true;
			_storedPlayerInfo[1].avatarActorDefID = "27400";
			player2.playerInfoIndex = 1;

			// The local player is chosen by comparing player 1's user name with the signed-in
			// user's name.
			if ( _storedPlayerInfo[player1.playerInfoIndex].userName == UserInfo.Me.UserName )
			{
				_me = player1;
				_opponent = player2;
			}
			else
			{
				_me = player2;
				_opponent = player1;
			}

			// The local avatar always goes to player1.position and the opponent's to
			// player2.position, whichever slot each came from, so every client shows itself in the
			// same spot.
			_storedPlayerInfo[_me.playerInfoIndex].avatarTransform = player1.position;
			_storedPlayerInfo[_opponent.playerInfoIndex].avatarTransform = player2.position;

			StartCoroutine( SetupGame() );
		}

		protected override void HandleLeaveMessage( string[] inParams )
		{
			base.HandleLeaveMessage( inParams );

			// The opponent leaving ends the match (see SetupGame): the one who stayed wins.
			if ( !GameHasEnded )
				StartCoroutine( HandleEndGame( EWinCondition.SUCCESS ) );
		}

		IEnumerator SetupGame()
		{
			// OpponentLeft is checked after a frame and again after avatar loading, so a match
			// abandoned during setup stops before how-to-play is shown.
			yield return null;
			if ( OpponentLeft )
				yield break;

			SetUpAvatars( _storedPlayerInfo );

			while ( !AllAvatarsFinishedLoading() )
			{
				yield return null; // Wait for the avatar loader to spawn in the avatar
			}
			if ( OpponentLeft )
				yield break;
			
			_autoCloseHowToPlayTimer = _howToPlayDuration;
			if ( _uiManager )
			{
				_uiManager.ShowHowToPlay();
			}

			yield return null;
		}

		public void ReportHowToPlayClosed()
		{
			// After "ready" the waiting screen is shown, and gameplay begins when a "start"
			// message reaches ReceiveStartMessage.
			MinigameXtHandler.SendMessage( miniGameID, new string[] { "ready" } );
			// Setting -1 stops MUpdate's countdown, so the screen is not closed a second time.
			_autoCloseHowToPlayTimer = -1.0f;
			if ( _uiManager )
			{
				_uiManager.ShowWaitingForPlayer();
			}

			SpoofMiniGameMessageForFakeServer( new string[]{"mm", "", "start"} );
		}

		public void ReportPlayerPump( float inCurrentScale, float inCurrentSpeed )
		{
			// Values use ToString with the invariant culture, and the receiver parses with
			// float.Parse the same way, so both ends share a decimal format.
			MinigameXtHandler.SendMessage( miniGameID, new string[] { "pump", inCurrentScale.ToString( CultureInfo.InvariantCulture ), inCurrentSpeed.ToString( CultureInfo.InvariantCulture ) } );
		}

		public void ReportPlayerCutRope( int inRopeIndex )
		{
			MinigameXtHandler.SendMessage( miniGameID, new string[] { "cutrope", inRopeIndex.ToString() } );
		}

		public void ReportPlayerSwipe( float inSwipeSpeed )
		{
			MinigameXtHandler.SendMessage( miniGameID, new string[]{ "swipe", inSwipeSpeed.ToString( CultureInfo.InvariantCulture ) } );
		}

		[MinigameMessage("start")]
		public void ReceiveStartMessage( string[] data )
		{
			// Hides the waiting screen and then raises OnGameplayStarted for any listeners.
			_uiManager.HideWaitingForPlayer();

			if ( OnGameplayStarted != null )
				OnGameplayStarted();
		}

		[MGConsoleCommand("startgameplay")]
		void TestReceiveStartMessage()
		{
			ReceiveStartMessage( null );
		}

		[MinigameMessage("pump")]
		public void ReceivePumpMessage( string[] data )
		{
			// The payload starts at index 3, so scale is read from index 3 and speed from index 4.
			// A malformed value makes float.Parse throw before the event is raised.
			int inParamIter = 3;

			float currentScale = float.Parse(data[inParamIter++], CultureInfo.InvariantCulture);
			float currentSpeed = float.Parse(data[inParamIter++], CultureInfo.InvariantCulture);

			if ( OnOpponentPump != null )
				OnOpponentPump( currentScale, currentSpeed );
		}

		[MGConsoleCommand("testpump")]
		void TestReceivePumpMessage()
		{
			GCR.instance.StartCoroutine( DoPumpTest() );
		}

		IEnumerator DoPumpTest()
		{
			// Feeds four pumps 0.5 s apart, with scales 0, .5, 1 and 1.5 and speed 1. The remote
			// blow-up clamps each value to its own ranges.
			ReceivePumpMessage( new string[] { string.Empty, string.Empty, string.Empty, "0", "1" } );
			yield return new WaitForSeconds( 0.5f );
			ReceivePumpMessage( new string[] { string.Empty, string.Empty, string.Empty, ".5", "1" } );
			yield return new WaitForSeconds( 0.5f );
			ReceivePumpMessage( new string[] { string.Empty, string.Empty, string.Empty, "1", "1" } );
			yield return new WaitForSeconds( 0.5f );
			ReceivePumpMessage( new string[] { string.Empty, string.Empty, string.Empty, "1.5", "1" } );
		}

		[MinigameMessage("cutrope")]
		public void ReceiveCutRopeMessage( string[] data )
		{
			int inParamIter = 3;

			// The index is not range-checked here; CutRopeFromServer ignores indices outside its
			// list.
			int ropeIndex = int.Parse(data[inParamIter++]);

			if ( OnOpponentRopeCut != null )
				OnOpponentRopeCut( ropeIndex );
		}

		[MGConsoleCommand("testcutrope")]
		void TestReceiveCutRopeMessage()
		{
			GCR.instance.StartCoroutine( DoCutRopeTest() );
		}

		IEnumerator DoCutRopeTest()
		{
			// Cuts ropes 0, 1 and 2 in turn, 0.5 s apart.
			ReceiveCutRopeMessage( new string[] { string.Empty, string.Empty, string.Empty, "0" } );
			yield return new WaitForSeconds( 0.5f );
			ReceiveCutRopeMessage( new string[] { string.Empty, string.Empty, string.Empty, "1" } );
			yield return new WaitForSeconds( 0.5f );
			ReceiveCutRopeMessage( new string[] { string.Empty, string.Empty, string.Empty, "2" } );
		}

		[MinigameMessage("swipe")]
		public void ReceiveSwipeMessage( string[] data )
		{
			int inParamIter = 3;

			float swipeSpeed = float.Parse(data[inParamIter++], CultureInfo.InvariantCulture);

			if ( OnOpponentSwipe != null )
				OnOpponentSwipe( swipeSpeed );
		}

		[MGConsoleCommand("testswipe")]
		void TestReceiveSwipeMessage( float swipeSpeed )
		{
			ReceiveSwipeMessage( new string[] { string.Empty, string.Empty, string.Empty, swipeSpeed.ToString( CultureInfo.InvariantCulture ) } );
		}

		IEnumerator HandleEndGame( EWinCondition inWinCondition )
		{
			var gemWinAmount = data.gemPayoutWin;
			var gemLoseAmount = data.gemPayoutLose;
			var gemTieAmount = data.gemPayoutTie;
			var gemAmount = 0;

			// Any other condition leaves gemAmount at 0 and shows no result text.
			switch ( inWinCondition )
			{
			case EWinCondition.SUCCESS:
				_uiManager.ShowWinnerText();
				gemAmount = gemWinAmount;
				break;
			case EWinCondition.FAILURE:
				_uiManager.ShowLoserText();
				gemAmount = gemLoseAmount;
				break;
			case EWinCondition.TIE:
				_uiManager.ShowTieText();
				gemAmount = gemTieAmount;
				break;
			}

			// The result text stays up for 1.5 s before GameOver runs and the gems and end popup
			// follow.
			yield return new WaitForSeconds( 1.5f );

			GameOver( inWinCondition );

			GiveGems( gemAmount );
			_uiManager.ShowEndGamePopup( gemAmount );
		}
	}
}
