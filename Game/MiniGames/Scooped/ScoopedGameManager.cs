/*
 * Runs a two-player ice-cream stacking race in which each player taps scoops to rebuild a series
 * of target cones in order. Both clients build the same target cones from a shared random seed.
 * Each local tap is mirrored to the other client as an "sc_click" message, which replays it for
 * the opponent. Start parameters set up avatars and head tracking, then the how-to-play screen.
 * Closing that screen sends "ready", and the "start" message begins play. The first player to
 * finish sends "sc_done", which decides the win or loss shown on both sides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MiniGames.Scooped
{
	public class ScoopedGameManager : PVPGameBase<ScoopedGameManager, ScoopedData>
	{
		/// <summary>
		/// Number of completed cones that ends a player's run; each player's finishedCones is
		/// indexed by the completed count, so it needs at least this many entries.
		/// </summary>
		public int coneCount = 5;
		public Camera gameCamera;
		public ScoopedUIManager uiManager;
		public Player player1;
		public Player player2;
		public IceCreamCone keyCone;
		public UVScroll winningLights;
		/// <summary>
		/// Seconds the how-to-play screen stays open before MUpdate closes it automatically.
		/// </summary>
		public float autoStartTime = 10f;

		/// <summary>
		/// Inspector-wired scene references for one side, plus per-match counters that are set at
		/// runtime and not saved with the scene.
		/// </summary>
		[System.Serializable]
		public class Player
		{
			public Transform position;
			public IceCreamCone cone;
			public Transform headTrackingBase;
			public FollowTarget headTracker;
			public GameObject winnerFX;
			public DisplayCone[] finishedCones;
			[System.NonSerialized]
			public int playerIndex;
			[System.NonSerialized]
			public int playerInfoIndex;
			[System.NonSerialized]
			public int currentCone;
			[System.NonSerialized]
			public int currentConeSelection;
			[System.NonSerialized]
			public int completeCones;
			/// <summary>
			/// Taps that have been shown on the cone but are still inside the delay in OnSelected
			/// before they are checked.
			/// </summary>
			[System.NonSerialized]
			public int stackCount;
			/// <summary>
			/// Pending taps that are thrown away because an earlier tap in the same burst was
			/// wrong; each one decrements this when it resumes.
			/// </summary>
			[System.NonSerialized]
			public int failedStackCount;
			[System.NonSerialized]
			public MiniGameLookAt lookAtHeadTracking;
			[System.NonSerialized]
			public int playerId;
		}

		/// <summary>
		/// Local outcome: NOT_AVAILABLE while undecided, FAILURE once the opponent's "sc_done"
		/// arrives first, SUCCESS once this client finishes first.
		/// </summary>
		EWinCondition _myWinCondition;
		bool _gameStarted;
		MiniGameAvatarInfo[] _storedPlayerInfo;
		int _storedRandomSeed;
		/// <summary>
		/// Target scoop sequence per level, indexed by a player's currentCone; both players read
		/// the same lists.
		/// </summary>
		List<ScoopedSelectionType>[] _cones;
		Player _me;
		Player _opponent;
		float _autoCloseHowToPlayTimer;
		bool _opponentLeftGame;

		public override void MAwake()
		{
			base.MAwake();
			ExitGameIfFocusChange = true;
		}

		public override void MStart()
		{
			base.MStart();
			Init(false);
		}

		protected override void StartGame()
		{
			base.StartGame();
		}

		public override void MOnDestroy()
		{
			base.MOnDestroy();
		}

		protected override void HandleStartMessage(string[] inParams)
		{
			base.HandleStartMessage(inParams);

			// Parameters from index 3 are two player ids, then an avatar id and name for each
			// side, then the random seed (indices 3 to 9).
			int outParamsStartIndex = 3;
			player1.playerId = int.Parse(inParams[outParamsStartIndex++]);
			player2.playerId = int.Parse(inParams[outParamsStartIndex++]);

			_me = player1;
			_opponent = player2;
			int playerInfoIndex = 0;
			int opponentInfoIndex = 1;

			// Switch so that me is player1
			if (player1.playerId != UserInfo.Me.User.sfsUserId)
			{
				Player tmpPlayer = player1;
				player1 = player2;
				player2 = tmpPlayer;
				playerInfoIndex = 1;
				opponentInfoIndex = 0;
			}

			// Index 0 is always the local side for the winning indicator and exclamations, while
			// playerInfoIndex addresses the avatar info entries.
			_me.playerIndex = 0;
			_me.playerInfoIndex = playerInfoIndex;
			_me.winnerFX.SetActive(false);

			_opponent.playerIndex = 1;
			_opponent.playerInfoIndex = opponentInfoIndex;
			_opponent.winnerFX.SetActive(false);

			_storedPlayerInfo = new MiniGameAvatarInfo[2];
			_storedPlayerInfo[0].avatarInvId = int.Parse(inParams[outParamsStartIndex++]);
			_storedPlayerInfo[0].userName = inParams[outParamsStartIndex++];
			_storedPlayerInfo[0].avatarTransform = player1.position;
			_storedPlayerInfo[0].parentToTransform = true;
            _storedPlayerInfo[0].avatarActorDefID = "27400";

			_storedPlayerInfo[1].avatarInvId = int.Parse(inParams[outParamsStartIndex++]);
            _storedPlayerInfo[1].userName = inParams[outParamsStartIndex++];
            _storedPlayerInfo[1].avatarTransform = player2.position;
			_storedPlayerInfo[1].parentToTransform = true;
            _storedPlayerInfo[1].avatarActorDefID = "27400";

			_storedRandomSeed = int.Parse(inParams[outParamsStartIndex++]);

			if (uiManager)
			{
				uiManager.SetPlayer1Name(UserInfo.Me.User.GetUserName(true));
				UserInfo user = UserInfo.GetByUserName(_storedPlayerInfo[opponentInfoIndex].userName);
				if (user != null)
				{
					uiManager.SetPlayer2Name(user.GetUserName(true));
				}
			}

			// Skips setup if a leave message already arrived before this start message.
			if(!_opponentLeftGame)
				StartCoroutine(SetupGame());
		}
		
		protected override void HandleMessage(string inCmd, string[] inParams)
		{
			base.HandleMessage(inCmd, inParams);	// Let pvpGameBase handle the start message first
			
			// Message-specific parameters also start at index 3.
			int outParamsStartIndex = 3;
			switch (inCmd)
			{
			case "start":
				StartCoroutine(BeginGame());
				break;
			case "sc_click":
				int selectionType = int.Parse(inParams[outParamsStartIndex++]);
				StartCoroutine(OnSelected(_opponent, (ScoopedSelectionType)selectionType));
				break;
			// The opponent finished first; this only settles the result if this client has not
			// already won.
			case "sc_done":
				if (_myWinCondition == EWinCondition.NOT_AVAILABLE)
				{
					_myWinCondition = EWinCondition.FAILURE;
				}
				break;
			// A new seed rebuilds every target cone so both clients stay in step.
			case "mr":
				_storedRandomSeed = int.Parse(inParams[outParamsStartIndex++]);
				GenerateRandomCones(_storedRandomSeed);
				break;
			}
		}

		protected override void HandleLeaveMessage(string[] inParams)
		{
			base.HandleLeaveMessage(inParams);

			// A departure only ends the session before play begins and while no result exists.
			// StopAllCoroutines halts any pending setup before the delayed exit starts.
			if (!_gameStarted && _myWinCondition == EWinCondition.NOT_AVAILABLE)
			{
				_opponentLeftGame = true;
				StopAllCoroutines();
				StartCoroutine(LeaveGame());
			}
		}

		private IEnumerator LeaveGame()
		{
			yield return new WaitForSeconds(0.5f);
			ExitGame();
		}

		public override void ExitGame()
		{
			base.ExitGame();
		}

		private void Init(bool inRematch)
		{
			// With false, as called from MStart, nothing is reset. A rematch hides the winner
			// effects, lights and finished cones and returns the avatars to sitting.
			if (inRematch)
			{
				uiManager.ResetUIForRematch();
				SetAvatarAnimation(0, "Action_Sit", false);
				SetAvatarAnimation(1, "Action_Sit", false);
				player1.winnerFX.SetActive(false);
				player2.winnerFX.SetActive(false);
				if (winningLights)
				{
					winningLights.enabled = false;
				}

				_myWinCondition = EWinCondition.NOT_AVAILABLE;

				uiManager.ShowCloseButton();

				foreach(DisplayCone dc in player1.finishedCones)
				{
					dc.gameObject.SetActive(false);
				}

				foreach(DisplayCone dc in player2.finishedCones)
				{
					dc.gameObject.SetActive(false);
				}
			}
		}

		private IEnumerator SetupGame()
		{
			yield return null;

			// A leave message can arrive during the first-frame yield, or while the avatars are
			// still loading below.
			if(_opponentLeftGame) yield break;
			// Load avatars
			SetUpAvatars(_storedPlayerInfo);

			// Wait for avatars to finish loading
			while (AllAvatarsFinishedLoading() == false)
				yield return null;

			// Can't setup player heads until avatars are loaded.
			if(_opponentLeftGame) yield break;

			// Set up player1 head tracking
			Transform player1Head = player1.position.FindChildByName("Noggin", false);
			if (player1Head == null)
			{
				player1Head = player1.position.FindChildByName("Head", false);
			}
			if (player1Head)
			{
				player1.lookAtHeadTracking = player1Head.gameObject.AddComponent<MiniGameLookAt>();
				if (player1.lookAtHeadTracking)
				{
					player1.lookAtHeadTracking.lookAtTarget = player1.headTracker.transform;
					player1.lookAtHeadTracking.flipOnY = false;
					player1.lookAtHeadTracking.lateUpdate = true; // Delay the movement so that the head gets overridden AFTER the head has moved
				}
			}

			// Set up player2 head tracking
			Transform player2Head = player2.position.FindChildByName("Noggin", false);
			if (player2Head == null)
			{
				player2Head = player2.position.FindChildByName("Head", false);
			}
			if (player2Head)
			{
				player2.lookAtHeadTracking = player2Head.gameObject.AddComponent<MiniGameLookAt>();
				if (player2.lookAtHeadTracking)
				{
					player2.lookAtHeadTracking.lookAtTarget = player2.headTracker.transform;
					player2.lookAtHeadTracking.flipOnY = false;
					player2.lookAtHeadTracking.lateUpdate = true; // Delay the movement so that the head gets overridden AFTER the head has moved
				}
			}

			// Cones are built only after the avatars load, and the how-to-play countdown begins
			// from the same point.
			GenerateRandomCones(_storedRandomSeed);
			_autoCloseHowToPlayTimer = autoStartTime;
			
			if (uiManager)
			{
				uiManager.SetupExclamationLists();
				uiManager.ShowHowToPlay();
			}

			yield return null;
		}

		void GenerateRandomCones(int inSeed)
		{
			_cones = new List<ScoopedSelectionType>[5];

			// The global generator is seeded temporarily so both clients get identical cones, and
			// the previous state is restored afterwards.
			var previousState = UnityEngine.Random.state;

			UnityEngine.Random.InitState(inSeed);

			// The integer Range excludes its upper bound, so normal scoops are 0 to 5 and
			// Range(NormalMax, SpecialMax+1) gives specials 6 to 8.
			const int NormalMax = 6;
			const int SpecialMax = NormalMax + 2;

			// Level 1 - 1 colors - no specials
			_cones[0] = new List<ScoopedSelectionType>();
			_cones[0].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));

			// Level 2 - 2 colors - no specials
			_cones[1] = new List<ScoopedSelectionType>();
			_cones[1].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[1].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));

			// Level 3 - 4 colors - 1 special
			_cones[2] = new List<ScoopedSelectionType>();
			_cones[2].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[2].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[2].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[2].Add((ScoopedSelectionType)UnityEngine.Random.Range(NormalMax, SpecialMax+1));

			// Level 4 - 5 colors - 1 special
			_cones[3] = new List<ScoopedSelectionType>();
			_cones[3].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[3].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[3].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[3].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[3].Add((ScoopedSelectionType)UnityEngine.Random.Range(NormalMax, SpecialMax+1));

			// Copy a random color
			int insertIndex = UnityEngine.Random.Range(0, 3);
			// With insertIndex 0 to 2, one of the first three normal scoops is overwritten by its
			// neighbour, forcing two adjacent equal scoops. For example, index 1 copies element 2.
			_cones[3][insertIndex] = _cones[3][insertIndex+1];

			// Level 5 - 7 colors - 2 specials
			_cones[4] = new List<ScoopedSelectionType>();
			_cones[4].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[4].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[4].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[4].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[4].Add((ScoopedSelectionType)UnityEngine.Random.Range(0, NormalMax));
			_cones[4].Add((ScoopedSelectionType)UnityEngine.Random.Range(NormalMax, SpecialMax+1));

			// Copy a random color
			insertIndex = UnityEngine.Random.Range(0, 4);
			// Same duplication on the first five entries: index 0 to 3 copies the next element.
			_cones[4][insertIndex] = _cones[4][insertIndex+1];

			// Add a random in-between
			insertIndex = UnityEngine.Random.Range(0, 4) + 1;
			// Inserts a value of 6 or 7 at position 1 to 4, which brings this level to 7 scoops.
			// Level sizes are therefore 1, 2, 4, 5 and 7.
			_cones[4].Insert(insertIndex, (ScoopedSelectionType)UnityEngine.Random.Range(NormalMax, SpecialMax));

			// Restores the generator so other random calls are unaffected by the fixed seed.
			UnityEngine.Random.state = previousState;
		}

		IEnumerator BeginGame()
		{
			// Clears the result and progress counters for both sides so a rematch starts from the
			// first cone.
			_myWinCondition = EWinCondition.NOT_AVAILABLE;

			// Reset game related player params
			player1.currentCone = 0;
			player1.currentConeSelection = 0;
			player1.completeCones = 0;

			player2.currentCone = 0;
			player2.currentConeSelection = 0;
			player2.completeCones = 0;

			if (uiManager)
			{
				uiManager.HideWaitingForPlayer();
				uiManager.ShowReadyText();
			}

			yield return new WaitForSeconds(1.5f);

			// Taps are accepted only from here on, after the 1.5 second ready text, and then the
			// first target cone is shown.
			_gameStarted = true;
			StartCoroutine(ShowConeKey(_me.currentCone));
		}

		IEnumerator EndGame()
		{
			if (uiManager)
			{
				uiManager.HideCloseButton();
			}

			if (winningLights)
			{
				winningLights.enabled = true;
			}

			// Read before the delays; a result that is not SUCCESS at this point counts as a loss.
			bool winner = _myWinCondition == EWinCondition.SUCCESS;

			yield return new WaitForSeconds(0.5f);

			if (uiManager)
			{
				if (winner)
				{
					uiManager.ShowWinnerText();
				}
				else
				{
					uiManager.ShowLoserText();
				}
			}

			yield return new WaitForSeconds(1.5f);

			GameOver(_myWinCondition);
			_gameStarted = false;

			string gemDefID;
			if (winner == true)
			{
				gemDefID = "27301";
			}
			else
			{
				gemDefID = "27300";
			}

			// The reward amount comes from a balance definition chosen by the outcome, and is 0 if
			// that definition is missing.
			MiniGameBalanceDef gemDef = MiniGameBalanceChartData.GetDefWithDefID(gemDefID, true);
			int gemsWon = 0;
			if (gemDef != null)
			{
				gemsWon = gemDef.Int;
			}
			
			GiveGems(gemsWon);

			if (uiManager)
			{
				uiManager.ShowResults(gemsWon);
			}
			else
			{
				// Without a UI there is no results screen to close, so the game exits directly.
				ExitGame();
			}
		}

		IEnumerator ShowConeKey(int inCone)
		{
			WaitForSeconds waitTime = new WaitForSeconds(0.15f);

			keyCone.Clear(false, false);
			// Rebuilds the key cone one scoop every 0.15 seconds; a 7-scoop level takes about 1.05
			// seconds.
			for (int i = 0; i < _cones[inCone].Count; ++i)
			{
				keyCone.SetNextSelection(_cones[inCone][i]);
				yield return waitTime;
			}
		}

		public override void MUpdate()
		{
			base.MUpdate();

			// Counts down only while positive; OnHowToPlayClosed sets it to -1 so a manual close
			// stops the countdown.
			if (_autoCloseHowToPlayTimer > 0f)
			{
				_autoCloseHowToPlayTimer -= Time.deltaTime;
				if (_autoCloseHowToPlayTimer <= 0f && uiManager != null)
				{
					uiManager.BtnClicked_CloseHowToPlay();
				}
			}

			// Only allow touch when game has started and is not paused.
			if (_gameStarted && !IsPaused() && Input.GetMouseButtonDown(0))
			{
				// Taps hit only colliders on the "MiniGame" layer, up to the camera's far clip
				// distance.
				Ray theRay = gameCamera.ScreenPointToRay(Input.mousePosition);
				float theRayLength = gameCamera.farClipPlane;	// Whatever the max view distance of the camera is.
				int layerMask = LayerMask.GetMask("MiniGame");

				RaycastHit hit;
				if (Physics.Raycast(theRay, out hit, theRayLength, layerMask))
				{
					ScoopedSelection selection = hit.collider.gameObject.GetComponent<ScoopedSelection>();
					if (selection)
					{
						// Flash it!
						selection.Selected();

						// Test for selection
						StartCoroutine(OnSelected(_me, selection.selectionType));

						ScoopedAudio.PlayItemSelected();
					}
				}
			}
		}

		IEnumerator OnSelected(Player inPlayer, ScoopedSelectionType inSelection)
		{
			// Limit how many cones in our stack
			if (inPlayer.currentConeSelection + inPlayer.stackCount >= _cones[inPlayer.currentCone].Count)
			{
				yield break;
			}

			// Add it to our display stack
			if (inPlayer.cone)
			{
				inPlayer.cone.SetNextSelection(inSelection);
			}

			// Our player's head follows the new item added
			GameObject selectionObject = inPlayer.cone.GetLastSelectionObject();
			if (selectionObject)
			{
				inPlayer.headTracker.target = selectionObject.transform;
			}

			// Counted before the delay, so quick taps all count toward the stack limit checked
			// above.
			inPlayer.stackCount++;

			// The scoop is shown at once but checked only after this delay and the end of that
			// frame.
			yield return new WaitForSeconds(0.45f);

			yield return new WaitForEndOfFrame();

			inPlayer.stackCount--;

			// An earlier tap in this burst was wrong and cleared the cone, so this queued tap is
			// dropped without being checked or sent.
			if (inPlayer.failedStackCount > 0)
			{
				inPlayer.failedStackCount--;
				yield break;
			}

			bool correctSelection = false;
			bool coneCompleted = false;

			var currentCone = _cones[inPlayer.currentCone];

			// Each tap is compared with the next expected scoop. For example, with target [2, 7]
			// and currentConeSelection 1, only scoop 7 completes the cone.
			if (inSelection == currentCone[inPlayer.currentConeSelection])
			{
				correctSelection = true;

				// Add it to our move tally
				inPlayer.currentConeSelection++;

				// Have we completed the cone?
				if (inPlayer.currentConeSelection >= currentCone.Count)
				{
					// Yup
					inPlayer.currentCone++;
					inPlayer.currentConeSelection = 0;
					coneCompleted = true;
				}
			}

			if (inPlayer == _me)
			{
				// Don't send click if it was the first selection and it failed
				if (correctSelection || inPlayer.currentConeSelection != 0)
				{
					// A wrong tap after some progress is still sent, so the opponent's mirror also
					// sees the mismatch and clears its cone.
					MinigameXtHandler.SendMessage(miniGameID, "sc_click", ((int)inSelection).ToString());
				}
			}

			if (correctSelection == false)
			{
				ScoopedAudio.PlayConeMismatched();
				inPlayer.cone.Clear(true, false);
				inPlayer.currentConeSelection = 0;
				inPlayer.headTracker.target = inPlayer.headTrackingBase;

				// Taps still inside their delay belong to the failed attempt; each of them will
				// discard itself at the failedStackCount check.
				inPlayer.failedStackCount = inPlayer.stackCount;

				if (uiManager)
				{
					uiManager.ShowNegativeExclamation(inPlayer.playerIndex);
				}
			}
			else if (coneCompleted)
			{
				OnConeCompleted(inPlayer);
			}

			if (uiManager)
			{
				// -1 means both sides are on the same cone, 0 means the local player leads, and 1
				// means the opponent leads.
				int playerWinning = -1;
				if (_me.currentCone != _opponent.currentCone)
				{
					playerWinning = _me.currentCone > _opponent.currentCone ? 0 : 1;
				}
				uiManager.SetPlayerWinning(playerWinning);
			}
		}

		void OnConeCompleted(Player inPlayer)
		{
			ScoopedAudio.PlayConeMatched();

			inPlayer.cone.Clear(false, true);
			inPlayer.headTracker.target = inPlayer.headTrackingBase;

			// The finished display is filled from the target list at index completeCones, and the
			// count is raised afterwards.
			inPlayer.finishedCones[inPlayer.completeCones].gameObject.SetActive(true);
			inPlayer.finishedCones[inPlayer.completeCones].ShowDisplayCone(_cones[inPlayer.completeCones].ToArray());

			inPlayer.completeCones++;

			if (uiManager)
			{
				uiManager.ShowConeComlete(inPlayer.playerIndex, inPlayer.completeCones);
				uiManager.ShowPositiveExclamation(inPlayer.playerIndex);
			}

			// End?
			if (inPlayer.completeCones >= coneCount)
			{
				// The local side gets the next key cone only if it has not finished.
				PlayerFinished(inPlayer);
			}
			else if (inPlayer == _me)
			{
				// Show the next one
				StartCoroutine(ShowConeKey(inPlayer.currentCone));
			}
		}

		void PlayerFinished(Player inPlayer)
		{
			if (inPlayer == _me)
			{
				// FAILURE here means the opponent's "sc_done" arrived first, so finishing late
				// still loses.
				if (_myWinCondition == EWinCondition.FAILURE)
				{
					SetAvatarAnimation(inPlayer.playerInfoIndex, "PVP_Fail", false);
				}
				else
				{
					MinigameXtHandler.SendMessage(miniGameID, "sc_done");
					SetAvatarAnimation(inPlayer.playerInfoIndex, "PVP_Celebrate", false);
					inPlayer.winnerFX.SetActive(true);
					_myWinCondition = EWinCondition.SUCCESS;
				}
	
				StartCoroutine(EndGame());
			}
			else
			{
				// The opponent is shown as winner unless the local player already won.
				if (_myWinCondition != EWinCondition.SUCCESS)
				{
					SetAvatarAnimation(inPlayer.playerInfoIndex, "PVP_Celebrate", false);
					inPlayer.winnerFX.SetActive(true);
				}
				else
				{
					SetAvatarAnimation(inPlayer.playerInfoIndex, "PVP_Fail", false);
				}
			}

			// Stop the look at tracker for the losing/winning player since they lost/won
			if (inPlayer.lookAtHeadTracking != null)
			{
				inPlayer.lookAtHeadTracking.enabled = false;
			}
		}

		public void OnHowToPlayClosed()
		{
			MinigameXtHandler.SendMessage(miniGameID, "ready");
			// Stops the MUpdate countdown so the how-to-play screen is not closed a second time.
			_autoCloseHowToPlayTimer = -1f;

			if (uiManager)
			{
				uiManager.ShowWaitingForPlayer();
			}
		}

		public void OnResultsClosed()
		{
			ShowRematchWindow();
		}

		public override void DoRematch()
		{
			Init(true);
		}

		public override void OnGamePaused()
		{
			// Nothing to do
		}

		public override void OnGameUnPaused()
		{
			// Nothing to do
		}
	}
}
