/*
 * Runs the client side of a dress-up and vote minigame for up to ten seats, shared by networked
 * players and AI fillers. Server messages arrive through HandleStartMessage, HandleMessage or
 * OnMinigameMessage. They fill the `_players` and `_aiPlayers` slot arrays, set the theme and
 * timers, and move the `GameState` machine through setNewState. The PlayGame coroutine runs every
 * frame and counts down `_stageTimer`, and it advances the timed states. Avatars are created one
 * at a time: setupAvatars starts a creation and spawnAvatarCallback triggers the next one. At the
 * end of each round the player's vote goes out as "ve", trophies are shown per placing, and a
 * results dialog awards gems.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace MiniGames.BestDressed
{
	public class BestDressedGameManager : MiniGameBase<BestDressedGameManager, BestDressedData>
	{
		/// <summary>
		/// Scene references assigned in the Inspector; the stage props are recoloured or toggled as
		/// the states change.
		/// </summary>
		public Camera gameCamera;
		public GameObject _avatarPositions;
		public GameObject cameraPop;
		public GameObject arches;
		public GameObject ground;
		public GameObject trophy1st;
		public GameObject trophy2nd;
		public GameObject trophy3rd;
		public GameObject fancyLights;
		public BestDressedUIManager uiManager;

		/// <summary>
		/// Ends the PlayGame loop once set, and makes ExitGame run its one-time shutdown only on
		/// the first call.
		/// </summary>
		public bool _gameFinished;
		/// <summary>
		/// Set from outside this class; the next frame of PlayGame copies it onto the local
		/// player's entry and clears it.
		/// </summary>
		public bool _checkForFinishedBuildingAccessories;
		private const int ITEMS_PER_ROUND = 50;
		/// <summary>
		/// Number of seats; it sizes both slot arrays and the trophy pools and bounds every
		/// received seat index.
		/// </summary>
		private const int MAX_PLAYERS = 10;
		private GameState _gameState;
		/// <summary>
		/// Lookup table used when "go" arrives; a server pick within range stores the negated entry
		/// as the AI's avatarInvId, otherwise 0.
		/// </summary>
		private readonly int[] _aiDefIDs = { 8, 15, 16, 5, 17, 7, 6, 13, 18, 1, 4 };
		/// <summary>
		/// Three lazily created pools of trophy instances, indexed by the TROPHY_TYPE ordinal, each
		/// with MAX_PLAYERS slots.
		/// </summary>
		private GameObject[][] _trophyPool;
		/// <summary>
		/// Indexed by server player id, which is also the seat the player stands on; a null slot
		/// means no player holds that id.
		/// </summary>
		private BestDressedPlayerData[] _players;
		/// <summary>
		/// Indexed by AI pick order; an AI only stands on stage when its positionIndex is 0 or
		/// more, and "ri" sets that to its own array index.
		/// </summary>
		private BestDressedPlayerData[] _aiPlayers;
		/// <summary>
		/// Sorted by votes, highest first, each entry carrying a dense ranking from 1; built by
		/// "sr" and read by the trophy and results steps.
		/// </summary>
		private BestDressedResultObject[] _resultsInfo;
		private int[] _aiServerPicks;
		private string[] _aiServerNames;
		/// <summary>
		/// Player id whose avatar creation is still pending, or -1 when none is; it stops
		/// setupAvatars from starting a second creation at the same time.
		/// </summary>
		private int _playerID_WaitingForData;
		/// <summary>
		/// Countdown to the next chance for an AI to emote; it is refilled with a random 0 to 6
		/// seconds after each check.
		/// </summary>
		private float _aiEmoteTimer;
		private int _aiCurrentEmoteIndex;
		private int _myPlayerId;
		private int _mySfsId;
		/// <summary>
		/// Shared countdown for whichever state is current; each state that needs a duration sets
		/// it, and PlayGame acts when it reaches zero.
		/// </summary>
		private float _stageTimer;
		private float _roundTimer;
		private float _votingTime;
		private int _lastTimerValue;
		private int _currentResultsIndex;
		private uint _numPlayers;
		private int _theme;
		/// <summary>
		/// Cooldown for the local player's emotes; sendEmote sets it to one second and PlayGame
		/// counts it down.
		/// </summary>
		private float _lastEmoteTimer;
		private bool _timerBlinking;
		private List<ClothingInfo> _avatarAccessories;
		public AvatarInfo bestDressedAvatarInfo { get; private set; }
		public ActorBase bestDressedAvatar { get; private set; }
		public UI_AvatarCustomizer avatarCustomizer;
		public bool customizerActive;
		/// <summary>
		/// Sum of the gems granted to the local player by showResultsDlg and returned by TotalGems.
		/// </summary>
		private int _totalGems;

		public override void MAwake()
		{
			base.MAwake();
		}

		public override void MStart()
		{
			base.MStart();
			Init();
		}

		/// <summary>
		/// Sets up the slot arrays and counters and loads the accessory list that "pi" indices and
		/// the AI outfits draw from.
		/// </summary>
		private void Init()
		{
			ExitGameIfFocusChange = true;
			_players = new BestDressedPlayerData[MAX_PLAYERS];
			_aiPlayers = new BestDressedPlayerData[MAX_PLAYERS];
			_gameTime = 0.0f;
			_playerID_WaitingForData = -1;
			_lastEmoteTimer = 0.0f;
			_totalGems = 0;
			_avatarAccessories = SharedUtils.GetAvatarItemsBestDressed();
		}

		protected override void StartGame()
		{
			base.StartGame();
			uiManager.ShowCloseButton();
			StartCoroutine(PlayGame());
		}

		/// <summary>
		/// Main per-frame loop, resumed once a frame by the yield at its end until `_gameFinished`
		/// is set. The first switch makes transitions that wait on a zero timer. The countdown
		/// block then decrements `_stageTimer`, updates the on-screen timers and fires the actions
		/// tied to a timer expiring. Because the first switch runs before the decrement, a state
		/// that waits on zero moves on one frame after the timer reaches it.
		/// </summary>
		private IEnumerator PlayGame()
		{
			_gameFinished = false;

			while(!_gameFinished)
			{
				_aiEmoteTimer -= Time.deltaTime;

				// During voting and the result states, the check walks the AI seats round-robin
				// from where the last walk stopped, giving each seated AI a 15% chance. The first
				// AI that succeeds shows a random emote (Random.Range with int bounds returns 0, 1
				// or 2). At most one AI emotes per check.
				if (_aiEmoteTimer <= 0.0f)
				{
					switch (_gameState)
					{
						case GameState.VOTING_READY:
						case GameState.VOTING_STATE:
						case GameState.RESULTS_END_ROUND_STATE:
						case GameState.RESULTS_SHOW_WINNERS_STATE:
						case GameState.RESULTS_3RD_PLACE_STATE:
						case GameState.RESULTS_2ND_PLACE_STATE:
						case GameState.RESULTS_1ST_PLACE_STATE:
						case GameState.RESULTS_DISCO_LIGHTS_STATE:
							for (int i = 0; i < _aiPlayers.Length; i++)
							{
								BestDressedPlayerData ai = _aiPlayers[_aiCurrentEmoteIndex];

								_aiCurrentEmoteIndex++;
								if (_aiCurrentEmoteIndex >= _aiPlayers.Length)
									_aiCurrentEmoteIndex = 0;

								if (ai != null && ai.positionIndex >= 0 && UnityEngine.Random.value * 100 < 15)
								{
									int emote = UnityEngine.Random.Range(0, 3);
									uiManager.showEmote(emote, ai.positionIndex);
									break;
								}
							}
							break;
					}

					_aiEmoteTimer = UnityEngine.Random.value * 6.0f;
				}

				if (_lastEmoteTimer > 0.0f)
				{
					_lastEmoteTimer -= Time.deltaTime;
				}

				if (_checkForFinishedBuildingAccessories)
				{
					_checkForFinishedBuildingAccessories = false;

					// Update my own check in player list to trigger it
					_players[_myPlayerId].checkForFinishedBuildingAccessories = true;
				}

				checkForFinishedBuildingAccessories();

				// Transitions that happen on the frame after their timer ran out, or immediately
				// for VOTING_READY. VOTING_READY moves to VOTING_STATE on the next frame, which
				// reloads `_stageTimer` from `_votingTime`.
				switch (_gameState)
				{
					case GameState.ROUND_INTRO_ENDING_STATE:
						if (_stageTimer <= 0.0f)
						{
							setNewState(GameState.ROUND_STARTED_STATE);
						}
						break;

					case GameState.VOTING_READY:
						setNewState(GameState.VOTING_STATE);
						break;

					case GameState.RESULTS_END_ROUND_STATE:
						if (_stageTimer <= 0.0f)
						{
							setNewState(GameState.RESULTS_SHOW_WINNERS_STATE);
						}
						break;

					// The 4-second "and the winners are" pause ends here, and the trophy sequence
					// starts with first place.
					case GameState.RESULTS_SHOW_WINNERS_STATE:
						if (_stageTimer <= 0.0f)
						{
							BestDressedAudio.PlayCheer();

							setNewState(GameState.RESULTS_1ST_PLACE_STATE);
						}
						break;

					case GameState.RESULTS_DISCO_LIGHTS_STATE:
						if (_stageTimer <= 0.0f)
						{
							setNewState(GameState.RESULTS_SHOW_RESULTS);
						}
						break;
				}

				// The timer is clamped at zero so that the checks below see exactly zero on the
				// frame it expires. It is only decremented while positive, so each expiry action
				// below fires once until a state sets the timer again.
				if (_stageTimer > 0.0f)
				{
					_stageTimer -= Time.deltaTime;

					if (_stageTimer < 0.0f)
					{
						_stageTimer = 0.0f;
					}

					if (customizerActive)
					{
						// Displayed seconds round up: a remaining 4.3 shows as 5, and a remaining
						// 0.2 shows as 1.
						int time = (int)_stageTimer + 1;

						// Values below 10 are zero-padded, so 5 shows as "05". The blink tween
						// group 55 starts only once per customizer opening, because openCustomizer
						// clears `_timerBlinking`.
						if(time < 10)
						{
							uiManager.label_TimeCount_customizatinScreen.text = "0" + time;
							if (time <= 9 && !_timerBlinking)
							{
								_timerBlinking = true;
								UIUtils.PlayTweenGroup(uiManager.gameObject, 55, true, true);
							}
						}
						else
						{
							uiManager.label_TimeCount_customizatinScreen.text = time.ToString();
						}

						if (_lastTimerValue - time >= 0)
						{
							_lastTimerValue = time;
						}
					}

					if (_gameState == GameState.VOTING_STATE)
					{
						int time = (int)_stageTimer + 1;

						uiManager.label_TimeCount.text = time.ToString();
					}

					// Trophy placings take two half-second phases each. On the first expiry,
					// showTrophy reveals every entry with that ranking and re-arms the timer. On
					// the next expiry, the index is at the end and the state steps on. The order
					// is 1st, then 2nd, then 3rd, then the disco lights.
					if (_stageTimer <= 0.0f)
					{
						switch (_gameState)
						{
							case GameState.ROUND_INTRO_STATE:
								break;

							case GameState.ROUND_STARTED_STATE:
								BestDressedAudio.PlayTimerUp();
								clientEndsRound();
								break;

							case GameState.VOTING_STATE:
								BestDressedAudio.PlayTimerUp();
								clientEndsVoting();
								break;

							case GameState.RESULTS_3RD_PLACE_STATE:
								if (_currentResultsIndex < _resultsInfo.Length)
								{
									showTrophy(3, TROPHY_TYPE.BRONZE);
								}
								else
								{
									setNewState(GameState.RESULTS_DISCO_LIGHTS_STATE);
								}
								break;

							case GameState.RESULTS_2ND_PLACE_STATE:
								if (_currentResultsIndex < _resultsInfo.Length)
								{
									showTrophy(2, TROPHY_TYPE.SILVER);
								}
								else
								{
									setNewState(GameState.RESULTS_3RD_PLACE_STATE);
								}
								break;

							case GameState.RESULTS_1ST_PLACE_STATE:
								if (_currentResultsIndex < _resultsInfo.Length)
								{
									showTrophy(1, TROPHY_TYPE.GOLD);
								}
								else
								{
									setNewState(GameState.RESULTS_2ND_PLACE_STATE);
								}
								break;
						}
					}
				}

				yield return null;
			}
		}

		/// <summary>
		/// Waits for avatars flagged after an outfit change to finish building their accessories,
		/// then clears the flag. If the player is still marked dark, it applies the black tint
		/// again and turns effects off, so a dark player stays dark with the new accessories. It is
		/// called every frame and checks humans and AI the same way.
		/// </summary>
		private void checkForFinishedBuildingAccessories()
		{
			foreach (BestDressedPlayerData player in _players)
			{
				if (player != null && player.avtView && player.checkForFinishedBuildingAccessories)
				{
					if (player.avtView.Mesh.finishedBuildingAccessories)
					{
						player.checkForFinishedBuildingAccessories = false;

						if (player.dark)
						{
							player.avtView.Mesh.SetMultiShaderDirty(true);
							player.avtView.Mesh.SetMultiShaderDirtyColor(Color.black);
							player.avtView.transform.SetActiveFXRecursively(false);
						}
					}
				}
			}

			foreach (BestDressedPlayerData player in _aiPlayers)
			{
				if (player != null && player.avtView && player.checkForFinishedBuildingAccessories)
				{
					if (player.avtView.Mesh.finishedBuildingAccessories)
					{
						player.checkForFinishedBuildingAccessories = false;

						if (player.dark)
						{
							player.avtView.Mesh.SetMultiShaderDirty(true);
							player.avtView.Mesh.SetMultiShaderDirtyColor(Color.black);
							player.avtView.transform.SetActiveFXRecursively(false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Scans the whole result list from `_currentResultsIndex` and handles every entry whose
		/// ranking matches, so tied players all get a trophy at once. Each entry gets a pooled
		/// trophy at its seat with the lights under it turned on, and its avatar dances and is lit.
		/// The scan leaves the index at the end of the list, which tells PlayGame that this placing
		/// is done when the half-second timer set here runs out.
		/// </summary>
		private void showTrophy(int ranking, TROPHY_TYPE type)
		{
			bool MakeSound = false;
			while (_currentResultsIndex < _resultsInfo.Length)
			{
				if (_resultsInfo[_currentResultsIndex].ranking == ranking)
				{
					if (_resultsInfo[_currentResultsIndex].pID < MAX_PLAYERS)
					{
						GameObject trophy = getTrophy(type);
						int pID = _resultsInfo[_currentResultsIndex].pID;
						// Seat transforms are named with two digits: seat 0 gives "Avatar_Pos_01",
						// seat 8 gives "Avatar_Pos_09", and seat 9 gives "Avatar_Pos_10".
						Transform posTransform = _avatarPositions.transform.Find("Avatar_Pos_" + ((pID + 1 == MAX_PLAYERS) ? "10" : "0" + (pID + 1)));

						CoreSharedUtils.SetActive(trophy, true);
						trophy.transform.parent = posTransform;
						trophy.transform.localRotation = Quaternion.identity;
						trophy.transform.localPosition = Vector3.zero;
						trophy.transform.localScale = Vector3.one;

						// Assumes the trophy prefab's third child is a light whose first child
						// must also be switched on.
						Transform light = trophy.transform.GetChild(2);
						light.gameObject.SetActive(true);
						light = light.GetChild(0);
						light.gameObject.SetActive(true);

						uiManager.lightPodium(pID);
						uiManager.showUVLights(pID);
						MakeSound = true;
					}

					// For AI entries pID holds the seat, which "ri" made equal to the AI's array
					// index, so it indexes `_aiPlayers` directly.
					if (_resultsInfo[_currentResultsIndex].isAI)
					{
						if (_aiPlayers[_resultsInfo[_currentResultsIndex].pID] != null && _aiPlayers[_resultsInfo[_currentResultsIndex].pID].avtView != null)
						{
							_aiPlayers[_resultsInfo[_currentResultsIndex].pID].avtView.Mesh.PlayAnim("Action_Dance");
							lightenPlayer(_aiPlayers[_resultsInfo[_currentResultsIndex].pID]);
						}
					}
					else
					{
						if (_players[_resultsInfo[_currentResultsIndex].pID] != null && _players[_resultsInfo[_currentResultsIndex].pID].avtView)
						{
							_players[_resultsInfo[_currentResultsIndex].pID].avtView.Mesh.PlayAnim("Action_Dance");
							lightenPlayer(_players[_resultsInfo[_currentResultsIndex].pID]);
						}
					}
				}

				_currentResultsIndex++;
			}

			if (MakeSound)
			{
				BestDressedAudio.PlayTrophyAppear();
				BestDressedAudio.PlayLightsOn();
			}

			_stageTimer = 0.5f;
		}

		/// <summary>
		/// Deactivates every pooled trophy so that getTrophy can hand the instances out again next
		/// round; empty pool slots are skipped.
		/// </summary>
		private void hideTrophies()
		{
			for (int i = 0; i < 3; i++)
			{
				foreach (GameObject trophy in _trophyPool[i])
				{
					if (trophy)
					{
						CoreSharedUtils.SetActive(trophy, false);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first inactive instance of the requested type. If none is free, it
		/// instantiates the matching prefab into the first empty slot. It returns null only when
		/// all ten instances of that type are active. The caller activates the instance, which
		/// keeps it from being handed out twice.
		/// </summary>
		private GameObject getTrophy(TROPHY_TYPE type)
		{
			if (_trophyPool == null)
			{
				_trophyPool = new GameObject[3][];
				_trophyPool[0] = new GameObject[MAX_PLAYERS];
				_trophyPool[1] = new GameObject[MAX_PLAYERS];
				_trophyPool[2] = new GameObject[MAX_PLAYERS];
			}

			GameObject[] pool = _trophyPool[(int)type];
			for (int i = 0; i < pool.Length; i++)
			{
				GameObject trophy = pool[i];

				if (trophy)
				{
					if (trophy.activeSelf == false)
					{
						return trophy;
					}
				}
				else
				{
					if (type == TROPHY_TYPE.GOLD)
						pool[i] = SharedUtils.Instance(trophy1st) as GameObject;
					else if (type == TROPHY_TYPE.SILVER)
						pool[i] = SharedUtils.Instance(trophy2nd) as GameObject;
					else
						pool[i] = SharedUtils.Instance(trophy3rd) as GameObject;

					return pool[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Called when the round timer runs out; it tells the server the round has ended with "re"
		/// and closes the timed customizer.
		/// </summary>
		public void clientEndsRound()
		{
			_stageTimer = 0.0f;

			MinigameXtHandler.SendMessage(miniGameID, "re");

			closeCustomizer(false);
		}

		/// <summary>
		/// Builds and sends the "ve" message. After "ve" and a count comes one group per seated AI:
		/// its index, then "2" and a target for an AI target, "1" and a target for an active
		/// player, or "0" for no vote. The message ends with the local vote in the same form. A
		/// negative playerVoted means the timer ran out without a vote.
		/// </summary>
		private void clientEndsVoting(int playerVoted = -1)
		{
			if (playerVoted >= 0)
			{
				BestDressedAudio.PlayButton1();
			}

			uiManager.label_instruction.gameObject.SetActive(false);
			uiManager.label_instruction_centered.gameObject.SetActive(true);
			uiManager.label_theme.gameObject.SetActive(false);

			_stageTimer = 0.0f;
			uiManager.hideTimer();
			uiManager.hideVoteButtons(-1);

			List<string> messageParts = new List<string>();
			int numPlayers = 0;

			messageParts.Add("ve");
			// Placeholder for the AI count, filled in once the loop below has counted the seated
			// AI.
			messageParts.Add(string.Empty);

			for (int i = 0; i < _aiPlayers.Length; i++)
			{
				if (_aiPlayers[i]!= null && _aiPlayers[i].positionIndex >= 0)
				{
					// Each seated AI picks a random seat from 0 to 9. If neither a seated AI nor
					// an active player holds that seat, the AI casts no vote.
					int votedIndex = (int)(UnityEngine.Random.value * 10);

					numPlayers++;
					messageParts.Add(i.ToString());
					if (_aiPlayers[votedIndex] != null && _aiPlayers[votedIndex].positionIndex >= 0)
					{
						messageParts.Add("2");
						messageParts.Add(votedIndex.ToString());
					}
					else if (_players[votedIndex] != null && _players[votedIndex]._active )
					{
						messageParts.Add("1");
						messageParts.Add(votedIndex.ToString());
					}
					else
					{
						messageParts.Add("0");
					}
				}
			}

			messageParts[1] = numPlayers.ToString();

			if (playerVoted > -1)
			{
				// The local vote is reported as an AI vote when an AI is seated at the chosen
				// slot; otherwise it is reported as a player vote.
				if (_aiPlayers[playerVoted] != null && _aiPlayers[playerVoted].positionIndex == playerVoted)
				{
					messageParts.Add("2");
				}
				else
				{
					messageParts.Add("1");
				}
				messageParts.Add(playerVoted.ToString());
			}
			else
			{
				messageParts.Add("0");
			}

			MinigameXtHandler.SendMessage(miniGameID, messageParts.ToArray());
		}

		/// <summary>
		/// Vote button handlers; each one passes its fixed zero-based seat to clientEndsVoting.
		/// </summary>
		public void voteForPlayer1()
		{
			clientEndsVoting(0);
		}

		public void voteForPlayer2()
		{
			clientEndsVoting(1);
		}
		
		public void voteForPlayer3()
		{
			clientEndsVoting(2);
		}
		
		public void voteForPlayer4()
		{
			clientEndsVoting(3);
		}
		
		public void voteForPlayer5()
		{
			clientEndsVoting(4);
		}

		public void voteForPlayer6()
		{
			clientEndsVoting(5);
		}

		public void voteForPlayer7()
		{
			clientEndsVoting(6);
		}

		public void voteForPlayer8()
		{
			clientEndsVoting(7);
		}

		public void voteForPlayer9()
		{
			clientEndsVoting(8);
		}

		public void voteForPlayer10()
		{
			clientEndsVoting(9);
		}

		/// <summary>
		/// Opens the avatar customizer. demoMode true is the untimed practice mode; false is a
		/// timed round. On first use, the window opens through the window manager and the
		/// customizer is stored in its callback. Later calls show the existing window again by
		/// re-enabling the viewer camera and the customizer's first child.
		/// </summary>
		public void openCustomizer(bool demoMode, int category)
		{
			if (avatarCustomizer == null)
			{
				AJPWWindowManager.OpenWindow<UI_AvatarCustomizer>("UI_Window_AvatarCustomize", delegate(UI_AvatarCustomizer w)
				{
					if (w)
					{
						avatarCustomizer = w;
						avatarCustomizer.SetBestDressedPractice(demoMode);
					}
				});
			}
			else
			{
				UI_AvatarViewer.instance.camViewer.gameObject.SetActive(true);
				avatarCustomizer.gameObject.transform.GetChild(0).gameObject.SetActive(true);
				avatarCustomizer.SetBestDressedPractice(demoMode);
			}

			uiManager.HideCloseButton();

			// For a timed round, this shows the theme UI and resets every tween in blink group 55
			// to its start, so that the countdown blink can run again when fewer than ten seconds
			// remain.
			if (!demoMode)
			{
				customizerActive = true;
				uiManager.showCustomizerUI(LocalizationChartData.GetString(_theme.ToString()));

				_timerBlinking = false;
				UITweener[] tweeners = uiManager.grp_Timer_customizationScreen.GetComponents<UITweener>();
				foreach(UITweener uiTween in tweeners)
				{
					if(uiTween.tweenGroup == 55)
					{
						uiTween.enabled = false;
						uiTween.ResetToBeginning();
					}
				}
			}
		}

		/// <summary>
		/// Hides the customizer window and its viewer camera, plus the popups tied to it. For a
		/// timed round (demoMode false) it also plays the new-theme sound and confirms the close
		/// through the customizer. It clears `customizerActive` so that PlayGame stops updating the
		/// customizer timer.
		/// </summary>
		private void closeCustomizer(bool demoMode)
		{
			if(avatarCustomizer)
			{
				UI_AvatarViewer.instance.camViewer.gameObject.SetActive(false);
				avatarCustomizer.gameObject.transform.GetChild(0).gameObject.SetActive(false);
			}

			if (!demoMode)
			{
				BestDressedAudio.PlayNewTheme();
				avatarCustomizer.BestDressedConfirmClose();
			}

			uiManager.ShowCloseButton();
			uiManager.hideExitConfirmation();
			uiManager.hideCustomizerUI();
			uiManager.hideDressedYourBestConfirmation();

            KeyboardManager.instance.Close();

            customizerActive = false;
		}

		/// <summary>
		/// Completion callback for avatars created by setupAvatars. A human avatar is placed on its
		/// seat here only up to GAME_READY_STATE; later seating is done by "ri". It then clears the
		/// pending id and calls setupAvatars again, which starts the next creation or sends "go"
		/// once all are done.
		/// </summary>
		private void spawnAvatarCallback(ActorInfo info)
		{
			if (_playerID_WaitingForData >= 0)
			{
				if ((int)_gameState <= (int)GameState.GAME_READY_STATE)
				{
					positionAvatar(_players[_playerID_WaitingForData], _playerID_WaitingForData, false);
				}
			}
			else
			{
                // AI ids are negative (-100 minus the index), so this branch handles a callback
                // whose pending id belongs to an AI.
                foreach (BestDressedPlayerData ai in _aiPlayers)
                {
                    if (ai != null && ai.pId == _playerID_WaitingForData && ai.positionIndex >= 0)
                    {
                        positionAvatar(ai, ai.positionIndex, true);
                    }
                    break;
                }
			}
			
			_playerID_WaitingForData = -1;
			setupAvatars();
		}

		/// <summary>
		/// Creates the avatars step by step, and does nothing before the item list state or while a
		/// creation is pending. Humans come first, one per call: the loop breaks after starting
		/// one, and the callback calls back in. The local player gets a clone of their current
		/// look, and others get a default look from their def id. Each new avatar is hidden and
		/// scaled to 2. Once all humans exist, the AI avatars are started. When nothing is left to
		/// create before GAME_READY, it sends "go" and waits for costumes.
		/// </summary>
		private void setupAvatars()
		{
			if ((int)_gameState > (int)GameState.WAITING_FOR_ITEM_LIST_STATE && _playerID_WaitingForData == -1)
			{
				bool AllAvatarsCreated = true;
				foreach (BestDressedPlayerData player in _players)
				{
					if (player != null)
					{
						if (!player.avtView)
						{
							_playerID_WaitingForData = player.pId;
							if (player.pId == _myPlayerId)
							{
								AvatarInfo data = UserInfo.Me.User.CurrentAvInfo.Clone();
								player.avtView = AvatarManager.CreateAvatarNow("26711", data, Vector3.zero, Quaternion.identity, spawnAvatarCallback);
							}
							else
							{
								player.avtView = AvatarManager.CreateAvatarNow("26711", AvatarInfo.CreateDefault(player.avatarDefId), Vector3.zero, Quaternion.identity, spawnAvatarCallback);
							}

							player.avtView.info.LocalizedName = player.avatarName;
							player.avtView.transform.localScale = new Vector3(2, 2, 2);
							CoreSharedUtils.SetActive(player.avtView.gameObject, false);
							AllAvatarsCreated = false;

							// The local avatar is exposed through bestDressedAvatar and
							// bestDressedAvatarInfo for use by other code.
							if (player.pId == _myPlayerId)
							{
								bestDressedAvatar = player.avtView;
								bestDressedAvatarInfo = bestDressedAvatar.info as AvatarInfo;
							}
							break;
						}
					}
				}

				if (AllAvatarsCreated)
				{
					int index = 0;
					foreach (BestDressedPlayerData ai in _aiPlayers)
					{
						if (ai != null)
						{
							if (!ai.avtView)
							{
								_playerID_WaitingForData = ai.pId;

								AvatarInfo data = AvatarInfo.CreateDefault(GetRandomAvailableAvatarDef());
								data.LocalizedName = _aiServerNames[index];
								_aiServerNames[index] = data.LocalizedName;

								ai.avtView = AvatarManager.CreateAvatarNow("26711", data, Vector3.zero, Quaternion.identity, spawnAvatarCallback);
								ai.avtView.transform.localScale = new Vector3(2, 2, 2);
								CoreSharedUtils.SetActive(ai.avtView.gameObject, false);
								AllAvatarsCreated = false;
							}
						}

						index++;
					}
				}

				if ((int)_gameState < (int)GameState.GAME_READY_STATE && AllAvatarsCreated)
				{
					MinigameXtHandler.SendMessage(miniGameID, "go");

					setNewState(GameState.WAITING_FOR_COSTUMES_STATE);
				}
			}
		}
		/// <summary>
		/// Draws random entries from the shop avatar list and recurses until it lands on one that
		/// is available to buy.
		/// </summary>
		private AvatarDef GetRandomAvailableAvatarDef()
		{
			int randomIndex = SharedUtils.Randomize(0, ChartDataObject<AvatarDef, AvatarChartData>.instance.AvatarAccountShopList.Count - 1);
			AvatarDef randomAvatar = ChartDataObject<AvatarDef, AvatarChartData>.instance.AvatarAccountShopList[randomIndex];
			if (randomAvatar.IsAvailableToBuy)
				return randomAvatar;
			else
				return GetRandomAvailableAvatarDef();
		}

		/// <summary>
		/// The close button only asks for confirmation; leaving happens elsewhere.
		/// </summary>
		public void Close()
		{
			uiManager.showExitConfirmation();
		}

		/// <summary>
		/// Seats an avatar under the named seat transform with zero local position and rotation,
		/// shows it, and starts it dark. When a human takes a seat that a seated AI holds, that AI
		/// is hidden and unseated first. Nothing happens if the avatar does not exist yet.
		/// </summary>
		private void positionAvatar(BestDressedPlayerData player, int positionIndex, bool isAi)
		{
			if (player.avtView)
			{
				if (!isAi && _aiPlayers[positionIndex] != null && _aiPlayers[positionIndex].positionIndex >= 0)
				{
					CoreSharedUtils.SetActive(_aiPlayers[positionIndex].avtView.gameObject, false);
					_aiPlayers[positionIndex].positionIndex = -1;
				}

				Transform posTransform = _avatarPositions.transform.Find("Avatar_Pos_" + ((positionIndex + 1 == MAX_PLAYERS) ? "10" : "0" + (positionIndex + 1)));

				player.avtView.transform.parent = posTransform;
				player.avtView.transform.localPosition = Vector3.zero;
				player.avtView.transform.localRotation = Quaternion.identity;
				CoreSharedUtils.SetActive(player.avtView.gameObject, true);
				darkenPlayer(player);
			}
		}

		/// <summary>
		/// Applies the one-time entry actions of a state; setting the state it is already in does
		/// nothing. Any state change also closes the exit confirmation.
		/// </summary>
		private void setNewState(GameState newState)
		{
			if (_gameState != newState)
			{
				uiManager.hideExitConfirmation();

				_gameState = newState;

				switch (_gameState)
				{
					case GameState.WAITING_FOR_START_STATE:
						break;

					case GameState.WAITING_FOR_ITEM_LIST_STATE:
						break;

					case GameState.WAITING_FOR_AVATARS_STATE:
						setupAvatars();
						break;

					case GameState.WAITING_FOR_COSTUMES_STATE:
						break;

					case GameState.GAME_READY_STATE:
						BestDressedAudio.PlayMuffledMusic();
						uiManager.ShowPracticePopup();
						openCustomizer(true, 0);
						break;

					// Resets the AI emote walk, strips every avatar and darkens it, and shows the
					// new theme. The 2-second timer set by "ri" runs during this intro.
					case GameState.ROUND_INTRO_STATE:
						_aiEmoteTimer = 0.0f;
						_aiCurrentEmoteIndex = 0;
						foreach (BestDressedPlayerData player in _players)
						{
							if (player != null)
							{
								stripAvatar(player);
							}
						}

						foreach (BestDressedPlayerData player in _aiPlayers)
						{
							if (player != null)
							{
								stripAvatar(player);
							}
						}

						uiManager.HidePracticePopup();
						uiManager.hideResults();
						uiManager.showNewTheme(LocalizationChartData.GetString(_theme.ToString()));
						BestDressedAudio.PlayNewThemeMusic();
						BestDressedAudio.PlayNewTheme();
						break;

					case GameState.ROUND_INTRO_ENDING_STATE:
						uiManager.hideNewTheme();
						break;

					// Starts the timed dressing phase with the duration from "rs" and opens the
					// customizer in timed mode.
					case GameState.ROUND_STARTED_STATE:
						_stageTimer = _roundTimer;
						_lastTimerValue = (int)_stageTimer;
						openCustomizer(false,0);
						BestDressedAudio.PlayMuffledMusic();
						break;

					// Holds for one frame. It closes the customizer if still open, dresses the AI,
					// and shows the theme banner before voting opens.
					case GameState.VOTING_READY:
						if (customizerActive)
							closeCustomizer(false);

						customizeAI();
						uiManager.showInstructionsBanner(LocalizationChartData.GetString(_theme.ToString()), false);
						BestDressedAudio.PlayBestDressedMusic();
						break;

					// Reloads the timer with the voting length. VOTING_READY reaches this state a
					// frame after "vs" set the timer, so the full voting time is restored here.
					case GameState.VOTING_STATE:
						_stageTimer = _votingTime;
						_lastTimerValue = (int)_stageTimer;

						uiManager.showTimer();
						uiManager.showEmoteGUI();
						openCurtains();

						// Turning the object off and on again makes its enable-time behaviour run
						// again each time this state is entered.
						cameraPop.SetActive(false);
						cameraPop.SetActive(true);

						// Renderer.materials returns this renderer's own material instances, so
						// the tint changes only the arches and the ground.
						MeshRenderer gobo = arches.GetComponent<MeshRenderer>();
						gobo.materials[0].SetColor("_Color", Color.white);

						gobo = ground.GetComponent<MeshRenderer>();
						gobo.materials[0].SetColor("_Color", Color.white);

						BestDressedAudio.PlayLightsOn();
						BestDressedAudio.PlayVoteText();
						BestDressedAudio.PlayFlash();

						// Vote buttons appear for every active player except the local one and for
						// every seated AI; all of their podiums are lit.
						foreach (BestDressedPlayerData player in _players)
						{
							if (player != null)
							{
								if (player._active == true)
								{
									if (player.pId != _myPlayerId)
									{
										uiManager.showVoteButton(player.pId);
									}
									uiManager.lightPodium(player.pId);
								}
							}
						}

						foreach (BestDressedPlayerData player in _aiPlayers)
						{
							if (player != null)
							{
								if (player.positionIndex >= 0)
								{
									uiManager.showVoteButton(player.positionIndex);
									uiManager.lightPodium(player.positionIndex);
								}
							}
						}
						break;

					// Final state: the results dialog starts its own 10-second timer, the stage
					// goes dark, and all trophies and disco lights are removed.
					case GameState.RESULTS_SHOW_RESULTS:
						showResultsDlg();
						uiManager.hideTimer();
						uiManager.hideEmoteGUI();
						uiManager.darkenPodiums();

						MeshRenderer gobo2 = arches.GetComponent<MeshRenderer>();
						gobo2.materials[0].SetColor("_Color", Color.black);

						gobo2 = ground.GetComponent<MeshRenderer>();
						gobo2.materials[0].SetColor("_Color", Color.black);

						hideTrophies();

						fancyLights.SetActive(false);
						break;

					case GameState.RESULTS_END_ROUND_STATE:
						uiManager.hideTimer();
						uiManager.darkenPodiums();

						gobo = arches.GetComponent<MeshRenderer>();
						gobo.materials[0].SetColor("_Color", Color.black);

						gobo = ground.GetComponent<MeshRenderer>();
						gobo.materials[0].SetColor("_Color", Color.black);
						break;

					case GameState.RESULTS_SHOW_WINNERS_STATE:
						uiManager.showAndTheWinnersAre();
						uiManager.hideInstructionsBanner(false);
						_stageTimer = 4.0f;
						closeCurtains();
						break;

					// Each trophy state restarts the scan at the top of the results list and waits
					// half a second before showTrophy runs.
					case GameState.RESULTS_3RD_PLACE_STATE:
						_stageTimer = 0.5f;
						_currentResultsIndex = 0;
						break;

					case GameState.RESULTS_2ND_PLACE_STATE:
						_stageTimer = 0.5f;
						_currentResultsIndex = 0;
						break;

					case GameState.RESULTS_1ST_PLACE_STATE:
						_stageTimer = 0.5f;
						_currentResultsIndex = 0;
						break;

					// Three seconds of disco lights and a flash; PlayGame then moves to
					// RESULTS_SHOW_RESULTS when the timer reaches zero.
					case GameState.RESULTS_DISCO_LIGHTS_STATE:
						_stageTimer = 3.0f;

						fancyLights.SetActive(false);
						fancyLights.SetActive(true);

						cameraPop.SetActive(false);
						cameraPop.SetActive(true);
						BestDressedAudio.PlayFlash();
						break;
				}
			}
		}

		/// <summary>
		/// Gives each seated AI a random look and 3 to 5 accessories drawn at random from the item
		/// list; Random.Range with int bounds excludes 6, and repeats are possible. It marks the AI
		/// so that the dark tint check runs once the accessories are built.
		/// </summary>
		private void customizeAI()
		{
			foreach (BestDressedPlayerData ai in _aiPlayers)
			{
				if (ai != null && ai.avtView && ai.positionIndex >= 0)
				{
					AvatarInfo data = ai.avtView.info as AvatarInfo;
					data.SetRandomLook();

					List<ClothingInfo> itemsList = new List<ClothingInfo>();
					int numAccessories = UnityEngine.Random.Range(3, 6);
					for (int j = 0; j < numAccessories; j++)
					{
						itemsList.Add(_avatarAccessories[(int)(UnityEngine.Random.value * _avatarAccessories.Count)]);
						data.EquipAccessoryWithInfo(itemsList[j]);
					}
					ai.avtView.overrideAccessories = itemsList;
					data.ApplyChangesToRegisteredActors();

					ai.checkForFinishedBuildingAccessories = true;
				}
			}
		}

		/// <summary>
		/// Fills one results row per entry in `_resultsInfo` and hides the remaining rows up to
		/// MAX_PLAYERS. This uses its own ranking, the index of the first entry in a tie group,
		/// rather than the stored dense ranking. For votes 5, 5, 3 the rankings are 0, 0, 2, and
		/// numRankers goes 1, 1, 2.
		/// </summary>
		private void showResultsDlg()
		{
			_stageTimer = 10.0f;
			int i;
			int lastPlace = -1;
			int lastRanking = -1;
			int numRankers = 0;

			uiManager.showResults();

			for (i = 0; i < MAX_PLAYERS; i++)
			{
				if (i < _resultsInfo.Length)
				{
					int gems = 0;
					string name = string.Empty;
					if (_resultsInfo[i].isAI)
					{
						name = _aiServerNames[_resultsInfo[i].aiIndex];
					}
					else if(_players[_resultsInfo[i].pID] != null && _players[_resultsInfo[i].pID].avtView)
					{
						name = _players[_resultsInfo[i].pID].avtView.info.LocalizedName;
					}
					else
					{
						name = string.Empty;
					}

					int ranking;

					if (_resultsInfo[i].votes == lastPlace)
					{
						ranking = lastRanking;
					}
					else
					{
						numRankers++;
						ranking = i;
						lastRanking = i;
						lastPlace = _resultsInfo[i].votes;
					}

					int totalPlaces;
					// With fewer than seven entries, the placing is shifted down the payout table
					// by seven minus the entry count. With three entries, first place has ranking
					// 0, so totalPlaces is 4, which pays the fallback of 75. With seven or more
					// entries the winner gets the top payout.
					switch (_resultsInfo.Length)
					{
						case 1:
							totalPlaces = 6 + ranking;
							break;

						case 2:
							totalPlaces = 5 + ranking;
							break;

						case 3:
							totalPlaces = 4 + ranking;
							break;

						case 4:
							totalPlaces = 3 + ranking;
							break;

						case 5:
							totalPlaces = 2 + ranking;
							break;

						case 6:
							totalPlaces = 1 + ranking;
							break;

						default:
							totalPlaces = ranking;
							break;
					}

					// Each payout is read from the balance chart by id, with the given number as
					// the fallback.
					switch (totalPlaces)
					{
						case 0:
							gems = MiniGameBalanceChartData.GetIntWithDefID("30402", 200);
							break;

						case 1:
							gems = MiniGameBalanceChartData.GetIntWithDefID("30408", 150);
							break;

						case 2:
							gems = MiniGameBalanceChartData.GetIntWithDefID("30410", 125);
							break;

						case 3:
							gems = MiniGameBalanceChartData.GetIntWithDefID("30413", 100);
							break;

						case 4:
							gems = MiniGameBalanceChartData.GetIntWithDefID("30405", 75);
							break;

						case 5:
							gems = MiniGameBalanceChartData.GetIntWithDefID("30412", 50);
							break;

						default:
							gems = MiniGameBalanceChartData.GetIntWithDefID("30403", 25);
							break;
					}

					// An entry earns gems only if votedCount is above zero or there are fewer than
					// two entries; otherwise its gems show as 0. Of the earners, only the local
					// human entry is actually granted gems, and only a ranking of 0 counts toward
					// the winner achievement.
					bool plural = (_resultsInfo[i].votedCount > 0 || _resultsInfo.Length < 2);

					if (plural)
					{
						if (!_resultsInfo[i].isAI && _resultsInfo[i].pID == _myPlayerId)
						{
							GiveGems(gems);
							_totalGems += gems;
							if (ranking == 0)
							{
								SendAchievementUpdate((int)AchievementID.BestDressedClothesWinner, true);
							}
						}
					}
					else
					{
						gems = 0;
					}

					uiManager.showResultsIndex(i, (_resultsInfo[i].pID == _myPlayerId) ? 1 : 0, numRankers, plural, name, _resultsInfo[i].votes, gems);
				}
				else
				{
					uiManager.hideResultsIndex(i);
				}
			}

			CoreSharedUtils.ClearAssets();
		}

		public int TotalGems()
		{
			return _totalGems;
		}

		/// <summary>
		/// Removes every accessory from the avatar, rebuilds the mesh attachments, darkens it and
		/// sets it back to idle for a new round.
		/// </summary>
		private void stripAvatar(BestDressedPlayerData player)
		{
			player.avtView.Mesh.ClearAccessories(ActorMeshAccessoryAttachPoint.All);
			player.avtView.Mesh.UpdateAttachedAccessoriesForCurrentMesh();
			darkenPlayer(player);
			player.avtView.Mesh.PlayAnim("World_Idle", false);
		}

		/// <summary>
		/// On the first call, it restores the customizer window and viewer camera that
		/// closeCustomizer hides, closes popups, stops the music and runs the base exit. Setting
		/// `_gameFinished` also stops PlayGame. On every call, including repeats, it destroys all
		/// player and AI avatars through Kill.
		/// </summary>
		public override void ExitGame()
		{
			if (!_gameFinished)
			{
				UI_AvatarViewer.instance.camViewer.gameObject.SetActive(true);
				if (avatarCustomizer)
				{
					avatarCustomizer.gameObject.transform.GetChild(0).gameObject.SetActive(true);
				}
				uiManager.HideAllPopups();
				_gameFinished = true;
				BestDressedAudio.StopMusic();
				
				base.ExitGame();
			}

			for (int i = 0; i < _players.Length; i++)
			{
				if (_players[i] != null)
				{
					_players[i].Kill();
				}
			}

			for (int i = 0; i < _aiPlayers.Length; i++)
			{
				if (_aiPlayers[i] != null)
				{
					_aiPlayers[i].Kill();
				}
			}
		}

		/// <summary>
		/// Treats the slot as vacated: its vote button is hidden, and any AI at that index is
		/// hidden, destroyed and removed.
		/// </summary>
		public void SimulatePlayerLeft(int inPId)
		{
			playerLeftGame(inPId);
			if (_aiPlayers[inPId] != null)
			{
				if (_aiPlayers[inPId]._active)
				{
					CoreSharedUtils.SetActive(_aiPlayers[inPId].avtView.transform, false);
				}
				_aiPlayers[inPId].Kill();
				_aiPlayers[inPId] = null;
			}

			_numPlayers--;
		}

		private void playerLeftGame(int positionIndex)
		{
			uiManager.hideVoteButtons(positionIndex);
		}

		/// <summary>
		/// Reads the player list starting at parameter 2. It contains a count, then four fields per
		/// player: pId, sfsId, name and avatar def id. Ids outside 0 to 9 are skipped after their
		/// fields are read, so parsing stays aligned. The local seat is found by matching the
		/// stored sfs id. It then starts avatar creation.
		/// </summary>
		protected override void HandleStartMessage(string[] inParams)
		{
			base.HandleStartMessage(inParams);

			int index = 2;
			int i = 0;

			_numPlayers = uint.Parse(inParams[index++]);

			_mySfsId = UserInfo.Me.User.sfsUserId;

			for (i = 0; i < _numPlayers; i++)
			{
				int pId = int.Parse(inParams[index++]);
				int sfsId = int.Parse(inParams[index++]);
				string avatarName = inParams[index++];
				string avatarDefId = inParams[index++];

				if (pId < 0 || pId >= _players.Length)
					continue;

				_players[pId] = new BestDressedPlayerData();
				_players[pId].pId = pId;
				_players[pId].sfsId = sfsId;
				_players[pId].avatarName = avatarName;
				_players[pId].avatarDefId = avatarDefId;

				if (_players[pId].sfsId == _mySfsId)
				{
					_myPlayerId = _players[pId].pId;
				}
			}

			setNewState(GameState.WAITING_FOR_AVATARS_STATE);
		}
		
		/// <summary>
		/// The leaving player's id is at parameter 2; their vote button is hidden and their avatar
		/// and slot are released.
		/// </summary>
		protected override void HandleLeaveMessage(string[] inParams)
		{
			base.HandleLeaveMessage(inParams);
			int pId = 0;
			
			pId = int.Parse(inParams[2]);
			playerLeftGame(pId);
			if (pId >= 0 && pId < _players.Length && _players[pId] != null)
			{
				if (_players[pId]._active)
				{
					CoreSharedUtils.SetActive(_players[pId].avtView.transform, false);
				}
				_players[pId].Kill();
				_players[pId] = null;
			}
			
			_numPlayers--;
		}

		/// <summary>
		/// Dispatches server commands whose fields start at parameter 3. OnMinigameMessage below
		/// parses the same commands the same way from a raw message.
		/// </summary>
		protected override void HandleMessage(string inCmd, string[] inParams)
		{
			base.HandleMessage(inCmd, inParams);

			int offset = 3;
			int i;
			int pId;
			switch(inCmd)
			{
			// Joined-user list: a count, then sfs id, pId, name and def id per user. This is a
			// different field order from the start message. Only empty slots are filled, so
			// existing entries are kept.
			case "uj":
				_numPlayers = uint.Parse(inParams[offset++]);

				for (i = 0; i < _numPlayers; i++)
				{
					int sfsid = int.Parse(inParams[offset++]);
					pId = int.Parse(inParams[offset++]);
					string avatarName = inParams[offset++];
					string avatarDefId = inParams[offset++];

					if (pId < 0 || pId >= _players.Length)
						continue;

					if (_players[pId] == null)
					{
						_players[pId] = new BestDressedPlayerData();
						_players[pId].pId = pId;
						_players[pId].sfsId = sfsid;
						_players[pId].avatarName = avatarName;
						_players[pId].avatarDefId = avatarDefId;
					}
				}
				
				setupAvatars();
				break;
				
			// The emote id is at parameter 3 and the sender's seat at 4. Echoes of the local
			// player's own emotes are ignored.
			case "em":
				int playerEmoting = int.Parse(inParams[4]);
				if (playerEmoting != _myPlayerId && playerEmoting >= 0 && playerEmoting < MAX_PLAYERS)
				{
					uiManager.showEmote(int.Parse(inParams[3]), playerEmoting);
				}
				break;
				
			// AI picks: a count clamped to 0 to 10, then a pick and a name per AI. They are only
			// read the first time. Each AI gets pId -100 minus its index, which keeps it clear of
			// player ids and of the -1 "none pending" marker. Every "go" moves to GAME_READY,
			// which opens the practice customizer.
			case "go":
				int pickSize = Math.Max(0, Math.Min(int.Parse(inParams[offset++]), MAX_PLAYERS));
				if (_aiServerPicks == null)
				{
					_aiServerPicks = new int[pickSize];
					_aiServerNames = new string[pickSize];
					for (i = 0; i < pickSize; i++)
					{
						_aiServerPicks[i] = int.Parse(inParams[offset++]);
						_aiServerNames[i] = inParams[offset++];
						_aiPlayers[i] = new BestDressedPlayerData();
						_aiPlayers[i].pId = -100-i;
						_aiPlayers[i].avatarInvId = (_aiServerPicks[i] >= 0 && _aiServerPicks[i] < _aiDefIDs.Length) ? -_aiDefIDs[_aiServerPicks[i]] : 0;
						_aiPlayers[i].sfsId = -1;
						_aiPlayers[i].avatarDefId = "-1";
					}
					
					setupAvatars();
				}
				
				setNewState(GameState.GAME_READY_STATE);
				break;

			// Another player's outfit: seven look fields, then an accessory count and indices into
			// the item list. The local player's own echo is skipped. Invalid indices are ignored,
			// and the loop also stops at the end of the parameters. The avatar is then flagged for
			// the dark tint check.
			case "pi": // player info
				pId = int.Parse(inParams[offset++]);
				if (pId != _myPlayerId && pId >= 0 && _players != null && _players.Length > pId && _players[pId] != null)
				{
					AvatarInfo data = _players[pId].avtView.info as AvatarInfo;
					data.colorBody1DefID = inParams[offset++];
					data.colorBody2DefID = inParams[offset++];
					data.colorPatternDefID = inParams[offset++];
					data.colorEyeDefID = inParams[offset++];
					data.patternDefID = inParams[offset++];
					data.eyeDefID = inParams[offset++];
					data.hasEyelashes = (inParams[offset++] == "1");
					List<ClothingInfo> itemsList = new List<ClothingInfo>();
					int numAccessories = int.Parse(inParams[offset++]);
					for (int j = 0; j < numAccessories && offset < inParams.Length; j++)
					{
						int accessoryIndex = int.Parse(inParams[offset++]);
						if (accessoryIndex >= 0 && accessoryIndex < _avatarAccessories.Count)
						{
							ClothingInfo item = _avatarAccessories[accessoryIndex];
							itemsList.Add(item);
							data.EquipAccessoryWithInfo(item);
						}
					}
					_players[pId].avtView.overrideAccessories = itemsList;
					data.ApplyChangesToRegisteredActors();
					_players[pId].checkForFinishedBuildingAccessories = true;
				}
				break;

			// Round intro: closes the practice customizer, sets the theme, and seeds
			// UnityEngine.Random from the server value so that the later random draws (AI looks,
			// votes, emotes) start from a known sequence. It then marks only the listed players
			// active and seats any that are hidden. Every seat without an active player gets its
			// AI; AI on seats now held by players are hidden and unseated.
			case "ri":
				closeCustomizer(true);

				_theme = int.Parse(inParams[offset++]);

				UnityEngine.Random.InitState(int.Parse(inParams[offset++]));
				int numPlayers = int.Parse(inParams[offset++]);
				for (i = 0; i < _players.Length; i++)
				{
					if (_players[i] != null)
					{
						_players[i]._active = false;
					}
				}

				for (i = 0; i < numPlayers; i++)
				{
					int a_pId = int.Parse(inParams[offset++]);
					if (a_pId < 0 || a_pId >= _players.Length || _players[a_pId] == null)
						continue;

					_players[a_pId]._active = true;

					if (!_players[a_pId].avtView.gameObject.activeSelf)
					{
						positionAvatar(_players[a_pId], a_pId, false);
					}
				}

				for (i = 0; i < _players.Length; i++)
				{
					if (_aiPlayers[i] != null && (_players[i] == null || _players[i]._active == false))
					{
						_aiPlayers[i].positionIndex = i;

						positionAvatar(_aiPlayers[i], _aiPlayers[i].positionIndex, true);
					}
					else
					{
						if (_aiPlayers[i] != null && _aiPlayers[i].positionIndex >= 0 && _aiPlayers[i].avtView.gameObject.activeSelf)
						{
							CoreSharedUtils.SetActive(_aiPlayers[i].avtView.transform, false);
							_aiPlayers[i].positionIndex = -1;
						}
					}
				}
				_stageTimer = 2.0f;
				setNewState(GameState.ROUND_INTRO_STATE);
				break;
				
			// Round start: only accepted during the intro. It stores the round length, and
			// PlayGame starts the round once the 2-second intro timer has run out.
			case "rs":
				if (_gameState == GameState.ROUND_INTRO_STATE)
				{
					_roundTimer = int.Parse(inParams[offset++]);

					setNewState(GameState.ROUND_INTRO_ENDING_STATE);
				}
				break;
				
			// Voting start: the length is kept in `_votingTime` because VOTING_STATE reloads the
			// timer from it a frame later.
			case "vs":
				_stageTimer = int.Parse(inParams[offset++]);
				_votingTime = _stageTimer;
				
				setNewState(GameState.VOTING_READY);
				break;
				
			// Results come as a human count with pId, votes and votedCount triples, then an AI
			// count with votes and votedCount pairs per AI index. Humans outside seats 0 to 9 are
			// dropped. An AI that is not seated is skipped, but its pair is still consumed.
			case "sr": //show_results
				List<BestDressedResultObject> results = new List<BestDressedResultObject>();
				BestDressedResultObject resultObject;
				int total = int.Parse(inParams[offset++]);
				
				for (i = 0; i < total; i++)
				{
					resultObject = new BestDressedResultObject();
					resultObject.isAI = false;
					resultObject.pID = int.Parse(inParams[offset++]);
					resultObject.votes = int.Parse(inParams[offset++]);
					resultObject.votedCount = int.Parse(inParams[offset++]);
					
					results.Add(resultObject);
				}
				
				results.RemoveAll(r => r.pID < 0 || r.pID >= MAX_PLAYERS);

				total = int.Parse(inParams[offset++]);
				for (i = 0; i < total; i++)
				{
					if (i < _aiPlayers.Length && _aiPlayers[i] != null && _aiPlayers[i].positionIndex >= 0)
					{
						resultObject = new BestDressedResultObject();
						resultObject.isAI = true;
						resultObject.aiIndex = i;
						resultObject.pID = _aiPlayers[i].positionIndex;
						resultObject.votes = int.Parse(inParams[offset]);
						resultObject.votedCount = int.Parse(inParams[offset + 1]);
						
						results.Add(resultObject);
					}
					
					offset += 2;
				}

				_resultsInfo = results.ToArray();
				// Array.Sort does not keep the order of equal elements, so tied entries may be
				// listed in any order.
				Array.Sort(_resultsInfo, delegate (BestDressedResultObject x, BestDressedResultObject y) { return y.votes.CompareTo(x.votes); });
				int lastRanking = -1;
				int rankings = 0;
				
				// Dense ranking from 1 over the sorted votes: votes 5, 5, 3 give rankings 1, 1, 2,
				// matching the 1st, 2nd and 3rd arguments used by showTrophy. The element is a
				// struct, so the ranking is written through the array index.
				for (i = 0; i < _resultsInfo.Length; i++)
				{
					if (_resultsInfo[i].votes != lastRanking)
					{
						rankings++;
						lastRanking = _resultsInfo[i].votes;
					}
					
					_resultsInfo[i].ranking = rankings;
				}

				setNewState(GameState.RESULTS_END_ROUND_STATE);
				break;

			case "round":
				break;
			}
		}

		/// <summary>
		/// Raw message path: it reads the string array from the "message" parameter. For "mm" the
		/// command is at index 2 and its fields start at 3, the same layout HandleMessage uses.
		/// </summary>
		private void OnMinigameMessage(Message inMessage)
		{
			string[] xtStrings = inMessage.GetParam<string[]>("message");

			switch (xtStrings[0])
			{
				case "ml":
					break;

				case "mm":
					int index;
					int i;
					int pId;
					string msgType = xtStrings[2];
					index = 3;
					switch (msgType)
					{
						case "uj": // user joined
							_numPlayers = uint.Parse(xtStrings[index++]);

							for (i = 0; i < _numPlayers; i++)
							{
								int sfsid = int.Parse(xtStrings[index++]);
								pId = int.Parse(xtStrings[index++]);
								string avatarName = xtStrings[index++];
								string avatarDefId = xtStrings[index++];

								if (pId < 0 || pId >= _players.Length)
									continue;

								if (_players[pId] == null)
								{
									_players[pId] = new BestDressedPlayerData();
									_players[pId].pId = pId;
									_players[pId].sfsId = sfsid;
									_players[pId].avatarName = avatarName;
									_players[pId].avatarDefId = avatarDefId;
								}
							}

							setupAvatars();
							break;

						case "em":
							int playerEmoting = int.Parse(xtStrings[4]);
							if (playerEmoting != _myPlayerId && playerEmoting >= 0 && playerEmoting < MAX_PLAYERS)
							{
								uiManager.showEmote(int.Parse(xtStrings[3]), playerEmoting);
							}
							break;

						case "go":
							int pickSize = Math.Max(0, Math.Min(int.Parse(xtStrings[index++]), MAX_PLAYERS));
							if (_aiServerPicks == null)
							{
								_aiServerPicks = new int[pickSize];
								_aiServerNames = new string[pickSize];
								for (i = 0; i < pickSize; i++)
								{
									_aiServerPicks[i] = int.Parse(xtStrings[index++]);
									_aiServerNames[i] = xtStrings[index++];
									_aiPlayers[i] = new BestDressedPlayerData();
									_aiPlayers[i].pId = -100 - i;
									_aiPlayers[i].avatarInvId = (_aiServerPicks[i] >= 0 && _aiServerPicks[i] < _aiDefIDs.Length) ? -_aiDefIDs[_aiServerPicks[i]] : 0;
									_aiPlayers[i].sfsId = -1;
									_aiPlayers[i].avatarDefId = "-1";
								}

								setupAvatars();
							}

							setNewState(GameState.GAME_READY_STATE);
							break;

						case "pi": // player info
							pId = int.Parse(xtStrings[index++]);
							if (pId != _myPlayerId && pId >= 0 && _players != null && _players.Length > pId && _players[pId]!= null)
							{
								AvatarInfo data = _players[pId].avtView.info as AvatarInfo;
								data.colorBody1DefID = xtStrings[index++];
								data.colorBody2DefID = xtStrings[index++];
								data.colorPatternDefID = xtStrings[index++];
								data.colorEyeDefID = xtStrings[index++];
								data.patternDefID = xtStrings[index++];
								data.eyeDefID = xtStrings[index++];
								data.hasEyelashes = (xtStrings[index++] == "1");
								List<ClothingInfo> itemsList = new List<ClothingInfo>();
								int numAccessories = int.Parse(xtStrings[index++]);
								for (int j = 0; j < numAccessories && index < xtStrings.Length; j++)
								{
									int accessoryIndex = int.Parse(xtStrings[index++]);
									if (accessoryIndex >= 0 && accessoryIndex < _avatarAccessories.Count)
									{
										ClothingInfo item = _avatarAccessories[accessoryIndex];
										itemsList.Add(item);
										data.EquipAccessoryWithInfo(item);
									}
								}
								_players[pId].avtView.overrideAccessories = itemsList;
								data.ApplyChangesToRegisteredActors();
								_players[pId].checkForFinishedBuildingAccessories = true;
							}
							break;

						case "ri":
							closeCustomizer(true);

							_theme = int.Parse(xtStrings[index++]);

							UnityEngine.Random.InitState(int.Parse(xtStrings[index++]));
							int numPlayers = int.Parse(xtStrings[index++]);
							for (i = 0; i < _players.Length; i++)
							{
								if (_players[i] != null)
								{
									_players[i]._active = false;
								}
							}

							for (i = 0; i < numPlayers; i++)
							{
								int a_pId = int.Parse(xtStrings[index++]);
								if (a_pId < 0 || a_pId >= _players.Length || _players[a_pId] == null)
									continue;

								_players[a_pId]._active = true;

								if (!_players[a_pId].avtView.gameObject.activeSelf)
								{
									positionAvatar(_players[a_pId], a_pId, false);
								}
							}

							for (i = 0; i < _players.Length; i++)
							{
								if (_aiPlayers[i] != null && (_players[i] == null || _players[i]._active == false))
								{
									_aiPlayers[i].positionIndex = i;

									positionAvatar(_aiPlayers[i], _aiPlayers[i].positionIndex, true);
								}
								else
								{
									if (_aiPlayers[i]!= null && _aiPlayers[i].positionIndex >= 0 && _aiPlayers[i].avtView.gameObject.activeSelf)
									{
										CoreSharedUtils.SetActive(_aiPlayers[i].avtView.transform, false);
										_aiPlayers[i].positionIndex = -1;
									}
								}
							}
							_stageTimer = 2.0f;
							setNewState(GameState.ROUND_INTRO_STATE);
							break;

						case "rs":
							if (_gameState == GameState.ROUND_INTRO_STATE)
							{
								_roundTimer = int.Parse(xtStrings[index++]);

								setNewState(GameState.ROUND_INTRO_ENDING_STATE);
							}
							break;

						case "vs":
							_stageTimer = int.Parse(xtStrings[index++]);
							_votingTime = _stageTimer;

							setNewState(GameState.VOTING_READY);
							break;

						case "sr": //show_results
							List<BestDressedResultObject> results = new List<BestDressedResultObject>();
							BestDressedResultObject resultObject;
							int total = int.Parse(xtStrings[index++]);

							for (i = 0; i < total; i++)
							{
								resultObject = new BestDressedResultObject();
								resultObject.isAI = false;
								resultObject.pID = int.Parse(xtStrings[index++]);
								resultObject.votes = int.Parse(xtStrings[index++]);
								resultObject.votedCount = int.Parse(xtStrings[index++]);

								results.Add(resultObject);
							}

							results.RemoveAll(r => r.pID < 0 || r.pID >= MAX_PLAYERS);

							total = int.Parse(xtStrings[index++]);
							for (i = 0; i < total; i++)
							{
								if (i < _aiPlayers.Length && _aiPlayers[i] != null && _aiPlayers[i].positionIndex >= 0)
								{
									resultObject = new BestDressedResultObject();
									resultObject.isAI = true;
									resultObject.aiIndex = i;
									resultObject.pID = _aiPlayers[i].positionIndex;
									resultObject.votes = int.Parse(xtStrings[index]);
									resultObject.votedCount = int.Parse(xtStrings[index + 1]);

									results.Add(resultObject);
								}

								index += 2;
							}

							_resultsInfo = results.ToArray();
							Array.Sort(_resultsInfo, delegate (BestDressedResultObject x, BestDressedResultObject y) { return y.votes.CompareTo(x.votes); });
							int lastRanking = -1;
							int rankings = 0;

							for (i = 0; i < _resultsInfo.Length; i++)
							{
								if (_resultsInfo[i].votes != lastRanking)
								{
									rankings++;
									lastRanking = _resultsInfo[i].votes;
								}

								_resultsInfo[i].ranking = rankings;
							}

							setNewState(GameState.RESULTS_END_ROUND_STATE);
							break;

						case "round":
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Sends the local player's emote with their seat and starts a one-second cooldown. It
		/// returns false and sends nothing while the cooldown is running.
		/// </summary>
		public bool sendEmote(int emote)
		{
			if (_lastEmoteTimer <= 0)
			{
				MinigameXtHandler.SendMessage(miniGameID, "em", emote.ToString(), _myPlayerId.ToString());
				_lastEmoteTimer = 1.0f;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Darkens every existing avatar and also turns off its effects, used when the winners
		/// announcement starts.
		/// </summary>
		private void closeCurtains()
		{
			foreach (BestDressedPlayerData player in _players)
			{
				if (player != null && player.avtView)
				{
					darkenPlayer(player, true);
				}
			}
			foreach (BestDressedPlayerData player in _aiPlayers)
			{
				if (player != null && player.avtView)
				{
					darkenPlayer(player, true);
				}
			}
		}

		/// <summary>
		/// Lights every existing avatar for voting, restoring its colours and effects.
		/// </summary>
		private void openCurtains()
		{
			foreach (BestDressedPlayerData player in _players)
			{
				if (player != null && player.avtView)
				{
					lightenPlayer(player);
				}
			}
			foreach (BestDressedPlayerData player in _aiPlayers)
			{
				if (player != null && player.avtView)
				{
					lightenPlayer(player);
				}
			}
		}

		/// <summary>
		/// Marks the player dark so that the accessory check can reapply the tint later, and tints
		/// the mesh black. Effects are turned off only when darkenItems is set.
		/// </summary>
		private void darkenPlayer(BestDressedPlayerData player, bool darkenItems = false)
		{
			player.dark = true;
			player.avtView.Mesh.SetMultiShaderDirty(true);
			player.avtView.Mesh.SetMultiShaderDirtyColor(Color.black);

			if (darkenItems)
			{
				player.avtView.transform.SetActiveFXRecursively(false);
			}
		}
		
		/// <summary>
		/// Clears the dark mark, turns off the tint, restores the colours from the avatar info, and
		/// turns effects back on.
		/// </summary>
		private void lightenPlayer(BestDressedPlayerData player)
		{
			player.dark = false;
			player.avtView.Mesh.SetMultiShaderDirty(false);
			player.avtView.UpdateColorsFromInfo();
			player.avtView.transform.SetActiveFXRecursively(true);
		}

		public int getMyPlayerId()
		{
			return _myPlayerId;
		}

		/// <summary>
		/// Per-seat state for one human or AI. positionIndex is -1 while an AI is not on stage, and
		/// `_active` marks humans taking part in the current round.
		/// </summary>
		private class BestDressedPlayerData
		{
			public int pId = 0;
			public int positionIndex = -1;
			public int sfsId = 0;
			public int avatarInvId = 0;
			public string avatarDefId;
			public bool _active = false;
			public bool dark = false;

			public bool checkForFinishedBuildingAccessories;

			public ActorBase avtView = null;

			public string avatarName;

			public BestDressedPlayerData()
			{
				positionIndex = -1;
				_active = false;
				avatarDefId = "-1";
			}

			/// <summary>
			/// Destroys the avatar object and clears `_active`. The avtView reference stays set but
			/// refers to a destroyed object, which Unity's bool check treats as false.
			/// </summary>
			public void Kill()
			{
				if (avtView != null)
				{
					UnityEngine.Object.Destroy(avtView.gameObject);
				}

				_active = false;
			}
		}

		/// <summary>
		/// A value type, so changes to an element must be made through the array index, as the
		/// ranking step does.
		/// </summary>
		private struct BestDressedResultObject
		{
			public bool isAI;
			public int pID;
			public int votes;
			public int votedCount;
			public int aiIndex;
			public int ranking;
		}

		/// <summary>
		/// The declaration order matters: setupAvatars and spawnAvatarCallback compare states by
		/// their numeric value, so reordering the entries changes those checks.
		/// </summary>
		private enum GameState
		{
			WAITING_FOR_START_STATE,
			WAITING_FOR_ITEM_LIST_STATE,
			WAITING_FOR_AVATARS_STATE,
			WAITING_FOR_COSTUMES_STATE,
			GAME_READY_STATE,
			ROUND_INTRO_STATE,
			ROUND_INTRO_ENDING_STATE,
			ROUND_STARTED_STATE,
			VOTING_READY,
			VOTING_STATE,
			RESULTS_END_ROUND_STATE,
			RESULTS_SHOW_WINNERS_STATE,
			RESULTS_3RD_PLACE_STATE,
			RESULTS_2ND_PLACE_STATE,
			RESULTS_1ST_PLACE_STATE,
			RESULTS_DISCO_LIGHTS_STATE,
			RESULTS_SHOW_RESULTS
		}

		/// <summary>
		/// The ordinal of each member indexes `_trophyPool`, so GOLD uses pool 0.
		/// </summary>
		private enum TROPHY_TYPE
		{
			GOLD,
			SILVER,
			BRONZE
		}
	}
}
