/*
 * Runs a two-player, turn-based bowling match: each client simulates throws with Unity physics and
 * relays the results through MinigameXtHandler messages. Commands from the server arrive in
 * HandleMessage, which sets the GameState and calls HandleNewBall, UpdateScoreboard or
 * HandleEndGame. The PlayGame coroutine polls once per frame. It counts down the local turn timer,
 * waits for the ball and every pin to settle, then sends the "pins" result built by
 * HandleBallComplete once a strike, spare or turkey delay has run out. Pin tallies and frame and
 * ball counters are shared fields that ResetPins and Init clear. Physics.gravity is replaced in
 * MStart and must be put back in MOnDestroy.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace MiniGames.Bowling
{
	/// <summary>
	/// Avatar slot 0 and the player1 scoreboard column always show the local player, whatever index
	/// the server assigned. _myPlayerIndex and _otherPlayerIndex map server indices onto that fixed
	/// layout.
	/// </summary>
	public class BowlingGameManager : MiniGames.PVPGameBase<MiniGames.Bowling.BowlingGameManager, MiniGames.Bowling.BowlingData>
	{
		[SerializeField]
		public Camera gameCamera;

		[SerializeField]
		public PVP_Bowling_UI_Manager uiManager;

		/// <summary>
		/// Set by the first PinCollision of a ball and cleared in HandleNewBall. It is also sent as
		/// the "1"/"0" flag in the "pins" message.
		/// </summary>
		public bool ballHasHitFirstPin
		{
			get
			{
				return this._ballHasHitFirstPin;
			}
		}

		/// <summary>
		/// Seconds left in the local turn. NewBallReady sets it to 15 and PlayGame lowers it only
		/// while the local player is positioning or swiping.
		/// </summary>
		public float turnTimer
		{
			get
			{
				return this._turnTimer;
			}
		}

		/// <summary>
		/// Fixed when the "init" message arrives: 0 if player 0's id equals the local user's
		/// sfsUserId, otherwise 1.
		/// </summary>
		public int myPlayerIndex
		{
			get
			{
				return this._myPlayerIndex;
			}
		}

		/// <summary>
		/// Returns 1 for positioning and 2 for swiping. Every other state, including all waiting
		/// states and the ended state, maps to 0.
		/// </summary>
		public int PlayerTurnState()
		{
			switch (this._gameState)
			{
			case MiniGames.Bowling.BowlingGameManager.GameState.GameState_PlayerTurnLeftRight:
				return 1;
			case MiniGames.Bowling.BowlingGameManager.GameState.GameState_PlayerTurnSwipe:
				return 2;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Physics.gravity is a global setting for the whole scene, so the previous value is saved
		/// before the override and MOnDestroy can restore it.
		/// </summary>
		public override void MStart()
		{
			base.MStart();
			this._gameState = MiniGames.Bowling.BowlingGameManager.GameState.GameState_WaitForStart;
			this._savedGravity = Physics.gravity;
			Physics.gravity = this.overrideGravity;
		}

		/// <summary>
		/// Restores the gravity saved in MStart. Without this, the override would outlive the
		/// minigame.
		/// </summary>
		public override void MOnDestroy()
		{
			base.MOnDestroy();
			Physics.gravity = this._savedGravity;
		}

		/// <summary>
		/// Overrides without calling base, so disabling the object runs no base-class logic.
		/// </summary>
		public override void MOnDisable()
		{
		}

		/// <summary>
		/// The first-start path. Init(false) allocates player data, records pin positions and
		/// launches PlayGame.
		/// </summary>
		protected override void StartGame()
		{
			base.StartGame();
			this.Init(false);
		}

		/// <summary>
		/// Shared setup for the first start (inRematch false) and for the "mr" message (inRematch
		/// true). Scores, pin tallies and ball state are cleared on both paths, but only the first
		/// start builds new player data and starts the coroutine.
		/// </summary>
		private void Init(bool inRematch)
		{
			base.ExitGameIfFocusChange = true;
			// Strike and spare effects are instanced again on every Init call, rematches included,
			// and start hidden.
			this._FXStrikeInstance = (SharedUtils.Instance(this._FXStrike) as GameObject);
			this._FXStrikeInstance.SetActive(false);
			this._FXSpareInstance = (SharedUtils.Instance(this._FXSpare) as GameObject);
			this._FXSpareInstance.SetActive(false);
			this._ball.enabled = false;
			this._firstFrame = true;
			this._gameTime = 0f;
			// Ten tallies, one per pin child index. HandleBallComplete always sends exactly ten of
			// them.
			this._pinsHit = new int[10];
			// On a rematch the existing array is kept, so ids, names and display names from "init"
			// survive and only the per-game fields below are reset.
			if (!inRematch)
			{
				this._playerData = new MiniGames.Bowling.BowlingGameManager.BowlingPlayerData[2];
			}
			// BowlingPlayerData is a struct, so these writes change the array element itself.
			// Copying an element into a local and editing that copy would leave the array
			// unchanged.
			for (int i = 0; i < 2; i++)
			{
				// Nine score slots per player: three frames of three slots each. UpdateScoreboard
				// reads frame f from indices 3f to 3f+2.
				this._playerData[i].score = new int[9];
				for (int j = 0; j < 9; j++)
				{
					this._playerData[i].score[j] = 0;
				}
				this._playerData[i].currentBall = 0;
				this._playerData[i].strikesInRow = 0;
			}
			// Start positions are captured once, in child order. ResetPins indexes this array by
			// child index, so the _pins children must keep their count and order after this point.
			if (!inRematch)
			{
				this._pinOriginalPositions = new Vector3[this._pins.transform.childCount];
				for (int k = 0; k < this._pins.transform.childCount; k++)
				{
					BowlingPin pin = this._pins.transform.GetChild(k).gameObject.GetComponent<BowlingPin>();
					this._pinOriginalPositions[k] = pin.body.position;
				}
			}
			// PlayGame is started only on the first start. A rematch does not start it again.
			if (!inRematch)
			{
				base.StartCoroutine(this.PlayGame());
			}
			else
			{
				// The rematch reset redraws both scoreboards at frame 0, ball 0, which also plays
				// the turn tweens. It then removes every pin and fires the pin setter, the same
				// path HandleNewBall takes for a new frame.
				BowlingAudio.RestartBowlingMusic();
				this._ball.ResetBall();
				base.SetAvatarAnimation(0, ActorMesh.AnimationMovementTriggerName, false);
				base.SetAvatarAnimation(1, ActorMesh.AnimationMovementTriggerName, false);
				this.UpdateScoreboard(0, 0, 0);
				this.UpdateScoreboard(1, 0, 0);
				this.uiManager.ShowCloseButton();
				// These counters match the ones ResetPins clears, so the first ball of the rematch
				// is treated as ball 0 of a fresh rack.
				this._framePinCount = 0;
				this._ballPinCount = 0;
				this._frameBall = 0;
				this.DestroyPins(true);
				this._phantomPinSetter.SetTrigger("SetPins");
			}
		}

		private IEnumerator PlayGame()
		{
			this._ball.enabled = true;
			this._gameFinished = false;
			// Sent once per game. The server's "init" reply fills in player ids and names in
			// HandleMessage.
			MinigameXtHandler.SendMessage(this.miniGameID, new string[]
			{
				"init"
			});
			this.uiManager.HandleHowToPlayPopup();
			// The how-to-play popup closes by itself: once 5 seconds have passed, HideHowToPlay is
			// called every frame until the UI reports it closed.
			float howToPlayTimer = 0f;
			while (this.uiManager.IsHowToPlayOpen())
			{
				yield return null;
				howToPlayTimer += Time.deltaTime;
				if (howToPlayTimer >= 5f)
				{
					this.uiManager.HideHowToPlay();
				}
			}
			this._gameTime = 0f;
			this.uiManager.StartUp();
			// One pass per frame. The loop ends only when ExitGame sets _gameFinished, after which
			// the ball input is disabled.
			while (!this._gameFinished)
			{
				if (this._gameState == MiniGames.Bowling.BowlingGameManager.GameState.GameState_PlayerTurnLeftRight || this._gameState == MiniGames.Bowling.BowlingGameManager.GameState.GameState_PlayerTurnSwipe)
				{
					// A tick sound plays whenever the integer part of the timer drops. For
					// example, 3.02 to 2.98 casts to 3 and then 2. The cast truncates toward zero,
					// so 0.02 to -0.01 gives 0 both times and no tick plays at that step.
					int secondsBefore = (int)this._turnTimer;
					this._turnTimer -= Time.deltaTime;
					int secondsAfter = (int)this._turnTimer;
					if (secondsBefore != secondsAfter)
					{
						BowlingAudio.PlayPlayTimeTickSound();
					}
					// On timeout the state is forced to Swipe so that HandleThrowBall's guard
					// passes and it sends a "ball" message with zero position and force.
					// HandleThrowBall then sets WaitForPinsToComplete, so HandleBallComplete
					// scores the local player immediately instead of waiting for physics.
					if (this._turnTimer <= 0f)
					{
						BowlingAudio.PlayTimesUpSound();
						this.uiManager.lbl_infoText.text = LocalizationChartData.GetString("27284");
						this.uiManager.lbl_infoTextBack.text = this.uiManager.lbl_infoText.text;
						SharedUtils.SetActiveUI(this.uiManager.obj_infoText, true);
						UIUtils.PlayTweenGroup(this.uiManager.gameObject, 7, true, true, -1f, false, -1f, -1f);
						this.uiManager.obj_Arrows_sideToSide.SetActive(false);
						this.uiManager.obj_Arrows_downTheLane.SetActive(false);
						this._gameState = MiniGames.Bowling.BowlingGameManager.GameState.GameState_PlayerTurnSwipe;
						this.HandleThrowBall(Vector3.zero, Vector3.zero);
						this.HandleBallComplete();
						this._ball._leftRightPaw.SetActive(false);
						this._ball.HandleTouchUp();
					}
				}
				// WaitForPinsToComplete follows a local throw and WaitForSimulationToComplete
				// follows a replayed opponent throw. Both finish only when the ball reports
				// complete and no pin is still moving.
				if (this._gameState == MiniGames.Bowling.BowlingGameManager.GameState.GameState_WaitForPinsToComplete || this._gameState == MiniGames.Bowling.BowlingGameManager.GameState.GameState_WaitForSimulationToComplete)
				{
					bool ballDone = this._ball.BallComplete();
					if (ballDone)
					{
						for (int i = 0; i < this._pins.transform.childCount; i++)
						{
							BowlingPin pin = this._pins.transform.GetChild(i).gameObject.GetComponent<BowlingPin>();
							// A pin below y = -5 is treated as gone and ignored. Any other pin
							// that is still awake delays scoring by at least one more frame.
							if (pin.body.transform.position.y > -5f && !pin.body.IsSleeping())
							{
								ballDone = false;
								break;
							}
						}
					}
					if (ballDone)
					{
						this.HandleBallComplete();
					}
				}
				// Both send states behave the same here except for the waiting text. The result
				// message waits until _strikeSpareDelay has counted down.
				if (this._gameState == MiniGames.Bowling.BowlingGameManager.GameState.GameState_SendPinsMessage || this._gameState == MiniGames.Bowling.BowlingGameManager.GameState.GameState_SendPinsMessageSimulationComplete)
				{
					// HandleBallComplete creates _pinsMessage and it is set to null right after
					// sending, so each result goes out exactly once.
					if (this._pinsMessage != null)
					{
						// The delay is 0 after an open ball, so the message goes on the next
						// frame. It is 2 seconds after a strike or spare, and 15 after a turkey
						// unless TurkeyAnimComplete cuts it to 2.
						this._strikeSpareDelay -= Time.deltaTime;
						if (this._strikeSpareDelay <= 0f)
						{
							// The waiting text differs depending on whether the finished ball was
							// the opponent's replay or the local throw.
							if (this._gameState == MiniGames.Bowling.BowlingGameManager.GameState.GameState_SendPinsMessageSimulationComplete)
							{
								this.uiManager.ShowWaitingForPlayer("17573");
							}
							else
							{
								this.uiManager.ShowWaitingForPlayer("26994");
							}
							// RoundActive lasts until the next "ball" message decides whose turn
							// it is.
							this._gameState = MiniGames.Bowling.BowlingGameManager.GameState.GameState_RoundActive;
							MinigameXtHandler.SendMessage(this.miniGameID, this._pinsMessage);
							this._pinsMessage = null;
							// If the turkey effect is still showing, it is cleared here: the ball
							// becomes visible again, the dance animator is reset and the regular
							// music restarts.
							if (this._FXTurkey._FXTurkey.activeSelf)
							{
								this._ballRenderer.enabled = true;
								this._FXTurkey._controller.SetBool("Turkey_Dance_Reset", true);
								this._FXTurkey._FXTurkey.SetActive(false);
								BowlingAudio.RestartBowlingMusic();
							}
							this._FXStrikeInstance.SetActive(false);
							this._FXSpareInstance.SetActive(false);
						}
					}
				}
				yield return null;
			}
			this._ball.enabled = false;
			yield break;
		}

		/// <summary>
		/// Called when the end-game popup closes. It only opens the rematch window.
		/// </summary>
		public void ClosedEndGamePopup()
		{
			this.ShowRematchWindow();
		}

		/// <summary>
		/// _gameFinished is set before the base exit so the PlayGame loop stops on its next pass.
		/// </summary>
		public override void ExitGame()
		{
			this._gameFinished = true;
			base.ExitGame();
		}

		/// <summary>
		/// Scores the ball that just settled. It counts the downed pins, updates the strike streak,
		/// picks the delay before sending, and builds the "pins" message that PlayGame sends later.
		/// </summary>
		private void HandleBallComplete()
		{
			this._ball.ResetBall();
			int scoringPlayer;
			// A replayed opponent ball is credited to _otherPlayerIndex. A local throw, or a
			// timeout, is credited to the local player.
			if (this._gameState == MiniGames.Bowling.BowlingGameManager.GameState.GameState_WaitForSimulationToComplete)
			{
				scoringPlayer = this._otherPlayerIndex;
				this._gameState = MiniGames.Bowling.BowlingGameManager.GameState.GameState_SendPinsMessageSimulationComplete;
			}
			else
			{
				scoringPlayer = this._myPlayerIndex;
				this._gameState = MiniGames.Bowling.BowlingGameManager.GameState.GameState_SendPinsMessage;
			}
			int pinsDown = 0;
			for (int i = 0; i < this._pins.transform.childCount; i++)
			{
				GameObject pinObject = this._pins.transform.GetChild(i).gameObject;
				BowlingPin pin = pinObject.GetComponent<BowlingPin>();
				// A pin counts as down if it fell below y = -0.5 or tilted so its up vector's y
				// drops under 0.8, which is roughly 37 degrees from vertical. DestroyPins uses the
				// same test.
				if (pin.body.position.y < -0.5 || pin.body.transform.up.y < 0.8)
				{
					pinsDown++;
					// Tallies grow on every scored ball. A pin knocked over on ball 1 and still
					// lying there on ball 2 therefore reaches 2, until ResetPins zeroes the
					// tallies.
					this._pinsHit[i]++;
				}
			}
			this._framePinCount = pinsDown;
			// All ten down on the first ball since the last reset (_frameBall 0) is a strike; all
			// ten down later is a spare.
			if (this._framePinCount == 10)
			{
				if (this._frameBall == 0)
				{
					this._playerData[scoringPlayer].strikesInRow++;
					// The streak is kept per player across frames, and any spare or open ball
					// resets it to 0. The third strike in a row triggers the turkey effect instead
					// of the strike banner.
					if (this._playerData[scoringPlayer].strikesInRow == 3)
					{
						this._strikeSpareDelay = 15f;
						this.TurkeyAnimStart();
						this.uiManager.ShowTurkey();
					}
					else
					{
						this._strikeSpareDelay = 2f;
						this.uiManager.ShowStrike();
					}
				}
				else
				{
					this._playerData[scoringPlayer].strikesInRow = 0;
					this._strikeSpareDelay = 2f;
					this.uiManager.ShowSpare();
				}
			}
			else
			{
				this._playerData[scoringPlayer].strikesInRow = 0;
				this._strikeSpareDelay = 0f;
			}
			// _frameBall counts the balls since the last ResetPins. It is 0 only for the first
			// ball of a fresh rack.
			this._frameBall++;
			// Turns the total of downed pins into this ball's count by subtracting the value
			// stored on the previous call. For example, 7 down, then 10 down on the next ball,
			// sends 7 and then 3.
			pinsDown -= this._ballPinCount;
			this._ballPinCount = pinsDown;
			// Message layout: "pins", this ball's count, the first-pin-hit flag, the collision x
			// and z in invariant culture, then ten per-pin tallies in child order.
			this._pinsMessage = new string[]
			{
				"pins",
				pinsDown.ToString(),
				this._ballHasHitFirstPin ? "1" : "0",
				this._ballPinCollisionPosition.x.ToString(CultureInfo.InvariantCulture),
				this._ballPinCollisionPosition.z.ToString(CultureInfo.InvariantCulture),
				this._pinsHit[0].ToString(),
				this._pinsHit[1].ToString(),
				this._pinsHit[2].ToString(),
				this._pinsHit[3].ToString(),
				this._pinsHit[4].ToString(),
				this._pinsHit[5].ToString(),
				this._pinsHit[6].ToString(),
				this._pinsHit[7].ToString(),
				this._pinsHit[8].ToString(),
				this._pinsHit[9].ToString()
			};
		}

		protected override void HandleMessage(string inCmd, string[] inParams)
		{
			base.HandleMessage(inCmd, inParams);
			// Parameters start at index 3; the first three entries are not read here. Each branch
			// advances i as it reads, so the field order in each message is fixed.
			int i = 3;
			string text = inCmd;
			if (text != null)
			{
				if (!(text == "init"))
				{
					if (!(text == "ball"))
					{
						if (!(text == "score"))
						{
							if (!(text == "pins"))
							{
								if (!(text == "gameover"))
								{
									// "invalid" and "wp" are matched but take no action beyond the
									// base call.
									if (!(text == "invalid"))
									{
										if (!(text == "wp"))
										{
											if (!(text == "emote"))
											{
												if (!(text == "chat"))
												{
													if (text == "mr")
													{
														// The rematch reset. Init(true) keeps player data
														// and reuses the running game loop.
														this.Init(true);
													}
												}
												else
												{
													// Chat and emote messages always display on UI slot
													// 1, the opponent side.
													this.uiManager.SetChat(1, int.Parse(inParams[i++]));
												}
											}
											else
											{
												this.uiManager.SetEmote(1, inParams[i++]);
											}
										}
									}
								}
								else
								{
									// Carries the winner's server index, or 2 for a tie. See
									// HandleEndGame.
									this.HandleEndGame(int.Parse(inParams[i++]));
								}
							}
							else
							{
								// Replays the opponent's throw locally. It reads a force flag, a
								// force direction x and z, then one value per pin child.
								this.uiManager.PlayersTurnEnd();
								bool inUseForce = inParams[i++] == "1";
								Vector3 inForceDir = Vector3.zero;
								inForceDir.x = float.Parse(inParams[i++], CultureInfo.InvariantCulture);
								inForceDir.z = float.Parse(inParams[i++], CultureInfo.InvariantCulture);
								for (int j = 0; j < this._pins.transform.childCount; j++)
								{
									BowlingPin pin = this._pins.transform.GetChild(j).gameObject.GetComponent<BowlingPin>();
									// A value of 0 freezes the pin: it becomes kinematic and stops
									// colliding, so the replay leaves it untouched. Any other
									// value lets it react. For example, a rack with the pins
									// reading 0,0,1,… keeps the first two fixed.
									if (int.Parse(inParams[i++]) == 0)
									{
										pin.body.isKinematic = true;
										pin.body.detectCollisions = false;
									}
									else
									{
										pin.body.isKinematic = false;
										pin.body.detectCollisions = true;
									}
								}
								this._ball.enabled = true;
								this._ball.ThrowBall(inUseForce, inForceDir);
								// HandleBallComplete then credits this ball to _otherPlayerIndex
								// once everything settles.
								this._gameState = MiniGames.Bowling.BowlingGameManager.GameState.GameState_WaitForSimulationToComplete;
							}
						}
						else
						{
							// Reads player, frame and ball number, then nine scores that overwrite
							// the player's score array.
							int scorePlayer = int.Parse(inParams[i++]);
							int scoreFrame = int.Parse(inParams[i++]);
							int inBallNumber = int.Parse(inParams[i++]);
							for (int k = 0; k < 9; k++)
							{
								this._playerData[scorePlayer].score[k] = int.Parse(inParams[i++]);
								// Negative scores are shown as 0 and do not advance currentBall,
								// so currentBall ends as the last index with a non-negative value.
								// For example, 5,3,0,-1,-1,… gives currentBall 2.
								if (this._playerData[scorePlayer].score[k] < 0)
								{
									this._playerData[scorePlayer].score[k] = 0;
								}
								else
								{
									this._playerData[scorePlayer].currentBall = k;
								}
							}
							this.UpdateScoreboard(scorePlayer, scoreFrame, inBallNumber);
						}
					}
					else
					{
						int ballPlayer = int.Parse(inParams[i++]);
						int inFrame = int.Parse(inParams[i++]);
						int inBall = int.Parse(inParams[i++]);
						// Only the thrower's client enters PlayerTurnSetUpPins; the other client
						// watches in RoundActive. Input is armed later by NewBallReady.
						if (ballPlayer == this._myPlayerIndex)
						{
							this._gameState = MiniGames.Bowling.BowlingGameManager.GameState.GameState_PlayerTurnSetUpPins;
						}
						else
						{
							this._gameState = MiniGames.Bowling.BowlingGameManager.GameState.GameState_RoundActive;
						}
						this.HandleNewBall(ballPlayer, inFrame, inBall);
					}
				}
				else
				{
					// Reads id, name and avatar id for server players 0 and 1, in that order.
					this._playerData[0].playerId = int.Parse(inParams[i++]);
					this._playerData[0].playerName = inParams[i++];
					this._playerData[0].playerAvatarId = int.Parse(inParams[i++]);
					this._playerData[1].playerId = int.Parse(inParams[i++]);
					this._playerData[1].playerName = inParams[i++];
					this._playerData[1].playerAvatarId = int.Parse(inParams[i++]);
					this._myPlayerIndex = ((this._playerData[0].playerId != UserInfo.Me.User.sfsUserId) ? 1 : 0);
					this._otherPlayerIndex = ((this._myPlayerIndex != 0) ? 0 : 1);
					this._playerData[this._myPlayerIndex].displayName = UserInfo.Me.User.GetUserName(true);
					UserInfo byUserName = UserInfo.GetByUserName(this._playerData[this._otherPlayerIndex].playerName);
					// If the opponent's name is not found through UserInfo.GetByUserName, their
					// display name is empty.
					this._playerData[this._otherPlayerIndex].displayName = ((byUserName == null) ? string.Empty : byUserName.GetUserName(true));
					// Avatar slot 0 is always the local player at _avatarPos1 and slot 1 the
					// opponent at _avatarPos2. This matches the scoreboard columns.
					MiniGames.MiniGameBase.MiniGameAvatarInfo[] inAvatarInfo = new MiniGames.MiniGameBase.MiniGameAvatarInfo[2];
					inAvatarInfo[0].userName = this._playerData[this._myPlayerIndex].playerName;
					inAvatarInfo[0].avatarInvId = this._playerData[this._myPlayerIndex].playerAvatarId;
					inAvatarInfo[0].avatarTransform = this._avatarPos1.transform;
					inAvatarInfo[0].parentToTransform = true;
					inAvatarInfo[0].avatarActorDefID = "22115";
					inAvatarInfo[1].userName = this._playerData[this._otherPlayerIndex].playerName;
					inAvatarInfo[1].avatarInvId = this._playerData[this._otherPlayerIndex].playerAvatarId;
					inAvatarInfo[1].avatarTransform = this._avatarPos2.transform;
					inAvatarInfo[1].avatarActorDefID = "22115";
					inAvatarInfo[1].parentToTransform = true;
					this.SetUpAvatars(inAvatarInfo);
				}
			}
		}

		/// <summary>
		/// If the opponent leaves before the game has ended, the local player is declared the
		/// winner. The localized text is then formatted with the leaving player's display name.
		/// </summary>
		protected override void HandleLeaveMessage(string[] inParams)
		{
			base.HandleLeaveMessage(inParams);
			if (this._gameState != MiniGames.Bowling.BowlingGameManager.GameState.GameState_GameEnded)
			{
				this.uiManager.HideHowToPlay();
				this.HandleEndGame(this._myPlayerIndex);
				string leftMessage = LocalizationChartData.GetString("20365");
				PVP_Bowling_UI_Manager ui = this.uiManager;
				string inMessage = leftMessage;
				MiniGames.Bowling.BowlingGameManager.BowlingPlayerData[] playerData = this._playerData;
				int leavingPlayer;
				if (this._myPlayerIndex != 0)
				{
					leavingPlayer = 0;
				}
				else
				{
					leavingPlayer = 1;
				}
				ui.PlayerLeft(string.Format(inMessage, playerData[leavingPlayer].displayName));
			}
		}

		/// <summary>
		/// Runs at most once per game: the GameEnded check makes repeated "gameover" or leave
		/// messages do nothing. inPlayerThatWon is a server index, or 2 for a tie.
		/// </summary>
		public void HandleEndGame(int inPlayerThatWon)
		{
			if (this._gameState != MiniGames.Bowling.BowlingGameManager.GameState.GameState_GameEnded)
			{
				this.uiManager.HideCloseButton();
				// Frame 4 matches none of frames 0–2, so every outline and ball highlight becomes
				// inactive while the scores are redrawn.
				this.UpdateScoreboard(this._myPlayerIndex, 4, 0);
				this._gameState = MiniGames.Bowling.BowlingGameManager.GameState.GameState_GameEnded;
				int winGems = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34159", true).Int;
				int loseGems = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34161", true).Int;
				int bonusGems = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34156", true).Int;
				// A loss keeps loseGems with result type 0. A tie pays bonusGems with type 2 after
				// 0.5 s. A win pays bonusGems if _gameTime is at most 15, otherwise winGems, with
				// type 1 after 1.25 s.
				int gemsWon = loseGems;
				int inResultType = 0;
				if (inPlayerThatWon == 2)
				{
					this.GameOver(EWinCondition.TIE);
					base.SetAvatarAnimation(0, "PVP_Celebrate", false);
					base.SetAvatarAnimation(1, "PVP_Celebrate", false);
					gemsWon = bonusGems;
					inResultType = 2;
					base.StartCoroutine(this.HandleEndGamePopup(0.5f, inResultType, gemsWon));
				}
				else
				{
					// Slot 0 is the local player, so a local win makes slot 0 celebrate and slot 1
					// fail, and a loss does the reverse.
					base.SetAvatarAnimation((inPlayerThatWon != this._myPlayerIndex) ? 1 : 0, "PVP_Celebrate", false);
					base.SetAvatarAnimation((inPlayerThatWon != this._myPlayerIndex) ? 0 : 1, "PVP_Fail", false);
					if (inPlayerThatWon == this._myPlayerIndex)
					{
						this.GameOver(EWinCondition.SUCCESS);
						if (this._gameTime <= 15f)
						{
							gemsWon = bonusGems;
						}
						else
						{
							gemsWon = winGems;
						}
						inResultType = 1;
					}
					else
					{
						this.GameOver(EWinCondition.FAILURE);
					}
					base.StartCoroutine(this.HandleEndGamePopup(1.25f, inResultType, gemsWon));
				}
				// No gem grant is made when the chosen amount is 0.
				if (gemsWon != 0)
				{
					this.GiveGems(gemsWon);
				}
			}
		}

		/// <summary>
		/// Waits the given delay so the celebrate or fail animations can play before the music
		/// stops and the popup opens.
		/// </summary>
		public IEnumerator HandleEndGamePopup(float inSecondsToDelay, int inResultType, int inGemsWon)
		{
			yield return new WaitForSeconds(inSecondsToDelay);
			BowlingAudio.StopBowlingMusic();
			this.uiManager.ActivateEndGamePopup(inResultType, inGemsWon);
			yield break;
		}

		public void HandleTouchDown()
		{
		}

		/// <summary>
		/// Called when positioning ends. It has an effect only in the LeftRight state, where it
		/// hides the side-to-side cue and advances to the swipe phase.
		/// </summary>
		public void HandlePositionBall()
		{
			if (this._gameState == MiniGames.Bowling.BowlingGameManager.GameState.GameState_PlayerTurnLeftRight)
			{
				this._ball._leftRightPaw.SetActive(false);
				this._gameState = MiniGames.Bowling.BowlingGameManager.GameState.GameState_PlayerTurnSwipe;
				this.uiManager.obj_Arrows_sideToSide.SetActive(false);
				this.uiManager.obj_Arrows_downTheLane.SetActive(true);
			}
		}

		/// <summary>
		/// PlayersTurnEnd is called on every invocation, but the "ball" message is sent only from
		/// the swipe state, so a second call after the throw sends nothing. It carries the position
		/// x, y, z and force x and z.
		/// </summary>
		public void HandleThrowBall(Vector3 position, Vector3 force)
		{
			this.uiManager.PlayersTurnEnd();
			if (this._gameState == MiniGames.Bowling.BowlingGameManager.GameState.GameState_PlayerTurnSwipe)
			{
				this._gameState = MiniGames.Bowling.BowlingGameManager.GameState.GameState_WaitForPinsToComplete;
				this.uiManager.obj_Arrows_downTheLane.SetActive(false);
				MinigameXtHandler.SendMessage(this.miniGameID, new string[]
				{
					"ball",
					position.x.ToString(),
					position.y.ToString(),
					position.z.ToString(),
					force.x.ToString(),
					force.z.ToString()
				});
			}
		}

		/// <summary>
		/// The gutter sound plays at most once per ball and only if no pin has been hit yet.
		/// HandleNewBall clears both flags.
		/// </summary>
		public void GutterCollision(Collision col)
		{
			if (!this._ballHasHitFirstPin && !this._ballHasHitGutter)
			{
				this._ballHasHitGutter = true;
				BowlingAudio.PlayGutterBallSound();
			}
		}

		/// <summary>
		/// Only the first pin contact per ball is recorded. Its ball position becomes the collision
		/// x and z in the "pins" message.
		/// </summary>
		public void PinCollision(Vector3 ballPosition)
		{
			if (!this._ballHasHitFirstPin)
			{
				this._ballHasHitFirstPin = true;
				this._ballPinCollisionPosition = ballPosition;
				// During a replay, every pin left non-kinematic by the "pins" message is pushed at
				// first contact. x and z are each 500–750 and y is 500–550, since Random.value
				// lies in 0–1.
				if (this._gameState == MiniGames.Bowling.BowlingGameManager.GameState.GameState_WaitForSimulationToComplete)
				{
					for (int i = 0; i < this._pins.transform.childCount; i++)
					{
						BowlingPin pin = this._pins.transform.GetChild(i).gameObject.GetComponent<BowlingPin>();
						if (!pin.body.isKinematic)
						{
							Vector3 scatterForce;
							scatterForce.x = 500f + UnityEngine.Random.value * 250f;
							scatterForce.y = 500f + UnityEngine.Random.value * 50f;
							scatterForce.z = 500f + UnityEngine.Random.value * 250f;
							pin.body.AddForce(scatterForce);
						}
					}
				}
			}
		}

		/// <summary>
		/// Restores every pin child to its recorded start with no rotation or motion and makes it
		/// visible and collidable. It also clears the frame counters and tallies, so the next
		/// scored ball counts as ball 0.
		/// </summary>
		public void ResetPins()
		{
			this._framePinCount = 0;
			this._ballPinCount = 0;
			this._frameBall = 0;
			for (int i = 0; i < this._pins.transform.childCount; i++)
			{
				BowlingPin pin = this._pins.transform.GetChild(i).gameObject.GetComponent<BowlingPin>();
				pin.bowlingPinBody._collisionSoundAlreadyHandled = false;
				pin.body.isKinematic = false;
				pin.body.detectCollisions = true;
				pin.body.position = this._pinOriginalPositions[i];
				pin.body.rotation = Quaternion.identity;
				pin.body.velocity = Vector3.zero;
				pin.body.angularVelocity = Vector3.zero;
				// The pin is put to sleep at its start pose, then shifted 0.001 along x from the
				// recorded position.
				pin.body.Sleep();
				Vector3 position = pin.body.position;
				position.x += 0.001f;
				pin.body.position = position;
				pin.mesh.SetActive(true);
				pin.meshCollider.enabled = true;
				pin.destroyFX.SetActive(false);
			}
			for (int j = 0; j < 10; j++)
			{
				this._pinsHit[j] = 0;
			}
		}

		/// <summary>
		/// The pin-setter path of HandleNewBall does not call NewBallReady itself; this method is
		/// where a fresh rack gets reset and the turn begins.
		/// </summary>
		public void PinResetReady()
		{
			this.ResetPins();
			this.NewBallReady();
		}

		/// <summary>
		/// Hides the ball and explosions, shows the three turkeys and starts the dance and turkey
		/// music. PlayGame undoes this when it sends the pins message.
		/// </summary>
		public void TurkeyAnimStart()
		{
			this._ballRenderer.enabled = false;
			this._FXTurkey._ExplosionLeft.SetActive(false);
			this._FXTurkey._ExplosionMid.SetActive(false);
			this._FXTurkey._ExplosionRight.SetActive(false);
			this._FXTurkey._Turkey1.SetActive(true);
			this._FXTurkey._Turkey2.SetActive(true);
			this._FXTurkey._Turkey3.SetActive(true);
			this._FXTurkey._FXTurkey.SetActive(true);
			this._FXTurkey._controller.SetBool("Turkey_Dance", true);
			BowlingAudio.PlayBOTurkeySound();
			BowlingAudio.PlayTurkeyMusic();
		}

		/// <summary>
		/// Swaps turkeys for explosions and cuts the send delay to 2 seconds from this moment,
		/// replacing whatever remained of the 15 s turkey delay.
		/// </summary>
		public void TurkeyAnimComplete()
		{
			this._FXTurkey._ExplosionLeft.SetActive(true);
			this._FXTurkey._ExplosionMid.SetActive(true);
			this._FXTurkey._ExplosionRight.SetActive(true);
			this._FXTurkey._Turkey1.SetActive(false);
			this._FXTurkey._Turkey2.SetActive(false);
			this._FXTurkey._Turkey3.SetActive(false);
			this._strikeSpareDelay = 2f;
		}

		/// <summary>
		/// Pins are never removed, only hidden with their collider off and their effect shown. This
		/// keeps the child count and order that ResetPins and the "pins" message depend on. With
		/// bAll false, only pins passing the down test are hidden.
		/// </summary>
		public void DestroyPins(bool bAll)
		{
			for (int i = 0; i < this._pins.transform.childCount; i++)
			{
				GameObject pinObject = this._pins.transform.GetChild(i).gameObject;
				BowlingPin pin = pinObject.GetComponent<BowlingPin>();
				if (bAll || pin.body.position.y < -0.5 || pin.body.transform.up.y < 0.8)
				{
					pin.mesh.SetActive(false);
					pin.meshCollider.enabled = false;
					pin.destroyFX.SetActive(true);
				}
			}
			BowlingAudio.PlayPinPoofSound();
		}

		/// <summary>
		/// Input is armed, with a 15 s timer, only when the new ball belongs to the local player.
		/// The UI is told whose turn it is on both clients.
		/// </summary>
		public void NewBallReady()
		{
			if (this._newBallPlayerIndex == this._myPlayerIndex)
			{
				this._gameState = MiniGames.Bowling.BowlingGameManager.GameState.GameState_PlayerTurnLeftRight;
				this._ball._leftRightPaw.SetActive(true);
				this._ball.enabled = true;
				this._turnTimer = 15f;
			}
			this.uiManager.PlayersTurnStart(this._newBallPlayerIndex == this._myPlayerIndex, this._playerData[this._newBallPlayerIndex].displayName);
		}

		/// <summary>
		/// Starts a ball for the given server player. Fallen pins are cleared and play continues at
		/// once on the very first ball, or on a later ball of a frame left with pins standing.
		/// Otherwise every pin is removed and the pin setter reracks before the turn starts.
		/// </summary>
		public void HandleNewBall(int playerIndex, int frame, int ball)
		{
			this._ballHasHitGutter = false;
			this._ballHasHitFirstPin = false;
			this._newBallPlayerIndex = playerIndex;
			// _framePinCount comes from the last HandleBallComplete on this client. For example,
			// ball 1 after 7 down continues with 3 standing, while ball 1 after a strike (10)
			// reracks.
			if (this._firstFrame || (ball != 0 && this._framePinCount != 10))
			{
				this._firstFrame = false;
				this.DestroyPins(false);
				this.NewBallReady();
			}
			else
			{
				this.DestroyPins(true);
				this._phantomPinSetter.SetTrigger("SetPins");
				BowlingAudio.PlayPinResetSound();
			}
			this.UpdateScoreboard(playerIndex, frame, ball);
		}

		/// <summary>
		/// Redraws both players' three-frame cards from _playerData. playerIndex, frame and ball
		/// choose which outline and ball slot are highlighted.
		/// </summary>
		public void UpdateScoreboard(int playerIndex, int frame, int ball)
		{
			// At ball 0 a pair of tween groups plays, chosen by whether the current player is
			// local or remote.
			if (ball == 0)
			{
				if (playerIndex == this._myPlayerIndex)
				{
					UIUtils.PlayTweenGroup(base.gameObject, 22, true, true, -1f, false, -1f, -1f);
					UIUtils.PlayTweenGroup(base.gameObject, 33, true, true, -1f, false, -1f, -1f);
				}
				else
				{
					UIUtils.PlayTweenGroup(base.gameObject, 23, true, true, -1f, false, -1f, -1f);
					UIUtils.PlayTweenGroup(base.gameObject, 32, true, true, -1f, false, -1f, -1f);
				}
			}
			this.uiManager.obj_player1NameActive.SetActive(playerIndex == this._myPlayerIndex);
			this.uiManager.lbl_player1NameActiveFront.text = this._playerData[this._myPlayerIndex].displayName;
			this.uiManager.lbl_player1NameActiveBack.text = this._playerData[this._myPlayerIndex].displayName;
			this.uiManager.obj_player1NameInactive.SetActive(playerIndex != this._myPlayerIndex);
			this.uiManager.lbl_player1NameInactive.text = this._playerData[this._myPlayerIndex].displayName;
			this.uiManager.spr_player1_round1_outline_active.enabled = (playerIndex == this._myPlayerIndex && frame == 0);
			this.uiManager.spr_player1_round1_outline_inactive.enabled = (playerIndex != this._myPlayerIndex || frame != 0);
			// Frame totals are cumulative and appear only once currentBall has passed the frame
			// (above 0, 3 and 6). For example, scores 7,3,5 and 10,0,0 give 15 and then 25.
			int round1Total = this._playerData[this._myPlayerIndex].score[0] + this._playerData[this._myPlayerIndex].score[1] + this._playerData[this._myPlayerIndex].score[2];
			this.uiManager.lbl_player1_round1_totalScore_active.text = ((this._playerData[this._myPlayerIndex].currentBall <= 0) ? string.Empty : round1Total.ToString());
			this.uiManager.lbl_player1_round1_totalScore_inactive.text = this.uiManager.lbl_player1_round1_totalScore_active.text;
			this.uiManager.spr_player1_round1_a_outline_active.enabled = (playerIndex == this._myPlayerIndex && frame == 0);
			this.uiManager.lbl_player1_round1_a_active.text = "1";
			this.uiManager.spr_player1_round1_a_outline_inactive.enabled = (playerIndex != this._myPlayerIndex || frame != 0);
			this.uiManager.lbl_player1_round1_a_inactive.text = "1";
			this.uiManager.spr_player1_round1_2_bgd_active.enabled = (playerIndex == this._myPlayerIndex && frame == 0 && ball == 0);
			this.uiManager.lbl_player1_round1_2_active.enabled = this.uiManager.spr_player1_round1_2_bgd_active.enabled;
			this.uiManager.lbl_player1_round1_2_inactive.enabled = !this.uiManager.lbl_player1_round1_2_active.enabled;
			// The first-ball slot shows "X" for 10, otherwise the count. The second slot is blank
			// after a strike, "/" when the two balls sum to 10, otherwise the second count.
			this.uiManager.lbl_player1_round1_2_active.text = ((this._playerData[this._myPlayerIndex].score[0] != 10) ? this._playerData[this._myPlayerIndex].score[0].ToString() : "X");
			this.uiManager.lbl_player1_round1_2_inactive.text = this.uiManager.lbl_player1_round1_2_active.text;
			this.uiManager.spr_player1_round1_3_bgd_active.enabled = (playerIndex == this._myPlayerIndex && frame == 0 && ball == 1);
			this.uiManager.lbl_player1_round1_3_active.enabled = this.uiManager.spr_player1_round1_3_bgd_active.enabled;
			this.uiManager.lbl_player1_round1_3_inactive.enabled = !this.uiManager.lbl_player1_round1_3_active.enabled;
			this.uiManager.lbl_player1_round1_3_active.text = ((this._playerData[this._myPlayerIndex].score[0] != 10) ? ((this._playerData[this._myPlayerIndex].score[0] + this._playerData[this._myPlayerIndex].score[1] != 10) ? this._playerData[this._myPlayerIndex].score[1].ToString() : "/") : string.Empty);
			this.uiManager.lbl_player1_round1_3_inactive.text = this.uiManager.lbl_player1_round1_3_active.text;
			this.uiManager.spr_player1_round2_outline_active.enabled = (playerIndex == this._myPlayerIndex && frame == 1);
			this.uiManager.spr_player1_round2_outline_inactive.enabled = (playerIndex != this._myPlayerIndex || frame != 1);
			int round2Total = round1Total;
			round2Total += this._playerData[this._myPlayerIndex].score[3];
			round2Total += this._playerData[this._myPlayerIndex].score[4];
			round2Total += this._playerData[this._myPlayerIndex].score[5];
			this.uiManager.lbl_player1_round2_totalScore_active.text = ((this._playerData[this._myPlayerIndex].currentBall <= 3) ? string.Empty : round2Total.ToString());
			this.uiManager.lbl_player1_round2_totalScore_inactive.text = this.uiManager.lbl_player1_round2_totalScore_active.text;
			this.uiManager.spr_player1_round2_a_outline_active.enabled = (playerIndex == this._myPlayerIndex && frame == 1);
			this.uiManager.lbl_player1_round2_a_active.text = "2";
			this.uiManager.spr_player1_round2_a_outline_inactive.enabled = (playerIndex != this._myPlayerIndex || frame != 1);
			this.uiManager.lbl_player1_round2_a_inactive.text = "2";
			this.uiManager.spr_player1_round2_2_bgd_active.enabled = (playerIndex == this._myPlayerIndex && frame == 1 && ball == 0);
			this.uiManager.lbl_player1_round2_2_active.enabled = this.uiManager.spr_player1_round2_2_bgd_active.enabled;
			this.uiManager.lbl_player1_round2_2_inactive.enabled = !this.uiManager.lbl_player1_round2_2_active.enabled;
			this.uiManager.lbl_player1_round2_2_active.text = ((this._playerData[this._myPlayerIndex].score[3] != 10) ? this._playerData[this._myPlayerIndex].score[3].ToString() : "X");
			this.uiManager.lbl_player1_round2_2_inactive.text = this.uiManager.lbl_player1_round2_2_active.text;
			this.uiManager.spr_player1_round2_3_bgd_active.enabled = (playerIndex == this._myPlayerIndex && frame == 1 && ball == 1);
			this.uiManager.lbl_player1_round2_3_active.enabled = this.uiManager.spr_player1_round2_3_bgd_active.enabled;
			this.uiManager.lbl_player1_round2_3_inactive.enabled = !this.uiManager.lbl_player1_round2_3_active.enabled;
			this.uiManager.lbl_player1_round2_3_active.text = ((this._playerData[this._myPlayerIndex].score[3] != 10) ? ((this._playerData[this._myPlayerIndex].score[3] + this._playerData[this._myPlayerIndex].score[4] != 10) ? this._playerData[this._myPlayerIndex].score[4].ToString() : "/") : string.Empty);
			this.uiManager.lbl_player1_round2_3_inactive.text = this.uiManager.lbl_player1_round2_3_active.text;
			this.uiManager.spr_player1_round3_outline_active.enabled = (playerIndex == this._myPlayerIndex && frame == 2);
			this.uiManager.spr_player1_round3_outline_inactive.enabled = (playerIndex != this._myPlayerIndex || frame != 2);
			int round3Total = round2Total;
			round3Total += this._playerData[this._myPlayerIndex].score[6];
			round3Total += this._playerData[this._myPlayerIndex].score[7];
			round3Total += this._playerData[this._myPlayerIndex].score[8];
			this.uiManager.lbl_player1_round3_totalScore_active.text = ((this._playerData[this._myPlayerIndex].currentBall <= 6) ? string.Empty : round3Total.ToString());
			this.uiManager.lbl_player1_round3_totalScore_inactive.text = this.uiManager.lbl_player1_round3_totalScore_active.text;
			this.uiManager.spr_player1_round3_a_outline_active.enabled = (playerIndex == this._myPlayerIndex && frame == 2);
			this.uiManager.lbl_player1_round3_a_active.text = "3";
			this.uiManager.spr_player1_round3_a_outline_inactive.enabled = (playerIndex != this._myPlayerIndex || frame != 2);
			this.uiManager.lbl_player1_round3_a_inactive.text = "3";
			this.uiManager.spr_player1_round3_2_bgd_active.enabled = (playerIndex == this._myPlayerIndex && frame == 2 && ball == 0);
			this.uiManager.lbl_player1_round3_2_active.enabled = this.uiManager.spr_player1_round3_2_bgd_active.enabled;
			this.uiManager.lbl_player1_round3_2_inactive.enabled = !this.uiManager.lbl_player1_round3_2_active.enabled;
			this.uiManager.lbl_player1_round3_2_active.text = ((this._playerData[this._myPlayerIndex].score[6] != 10) ? this._playerData[this._myPlayerIndex].score[6].ToString() : "X");
			this.uiManager.lbl_player1_round3_2_inactive.text = this.uiManager.lbl_player1_round3_2_active.text;
			this.uiManager.spr_player1_round3_3_bgd_active.enabled = (playerIndex == this._myPlayerIndex && frame == 2 && ball == 1);
			this.uiManager.lbl_player1_round3_3_active.enabled = this.uiManager.spr_player1_round3_3_bgd_active.enabled;
			this.uiManager.lbl_player1_round3_3_inactive.enabled = !this.uiManager.lbl_player1_round3_3_active.enabled;
			// The third frame's second slot shows "X" when both of its first two balls are 10, and
			// "/" when a non-strike pair sums to 10. Its extra slot shows score[8], or "X" for 10.
			this.uiManager.lbl_player1_round3_3_active.text = ((this._playerData[this._myPlayerIndex].score[6] != 10 || this._playerData[this._myPlayerIndex].score[7] != 10) ? ((this._playerData[this._myPlayerIndex].score[6] != 10 && this._playerData[this._myPlayerIndex].score[6] + this._playerData[this._myPlayerIndex].score[7] == 10) ? "/" : this._playerData[this._myPlayerIndex].score[7].ToString()) : "X");
			this.uiManager.lbl_player1_round3_3_inactive.text = this.uiManager.lbl_player1_round3_3_active.text;
			this.uiManager.spr_player1_round3_4_bgd_active.enabled = (playerIndex == this._myPlayerIndex && frame == 2 && ball == 2);
			this.uiManager.lbl_player1_round3_4_active.enabled = this.uiManager.spr_player1_round3_4_bgd_active.enabled;
			this.uiManager.lbl_player1_round3_4_inactive.enabled = !this.uiManager.lbl_player1_round3_4_active.enabled;
			this.uiManager.lbl_player1_round3_4_active.text = ((this._playerData[this._myPlayerIndex].score[8] != 10) ? this._playerData[this._myPlayerIndex].score[8].ToString() : "X");
			this.uiManager.lbl_player1_round3_4_inactive.text = this.uiManager.lbl_player1_round3_4_active.text;
			// The opponent column repeats the same rules using _otherPlayerIndex.
			this.uiManager.obj_player2NameActive.SetActive(playerIndex == this._otherPlayerIndex);
			this.uiManager.lbl_player2NameActiveFront.text = this._playerData[this._otherPlayerIndex].displayName;
			this.uiManager.lbl_player2NameActiveBack.text = this._playerData[this._otherPlayerIndex].displayName;
			this.uiManager.obj_player2NameInactive.SetActive(playerIndex != this._otherPlayerIndex);
			this.uiManager.lbl_player2NameInactive.text = this._playerData[this._otherPlayerIndex].displayName;
			this.uiManager.spr_player2_round1_outline_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 0);
			this.uiManager.spr_player2_round1_outline_inactive.enabled = (playerIndex != this._otherPlayerIndex || frame != 0);
			// round1Total is reused here for the opponent after the local player's totals have
			// been drawn.
			round1Total = (this._playerData[this._otherPlayerIndex].score[0] + this._playerData[this._otherPlayerIndex].score[1] + this._playerData[this._otherPlayerIndex].score[2]);
			this.uiManager.lbl_player2_round1_totalScore_active.text = ((this._playerData[this._otherPlayerIndex].currentBall <= 0) ? string.Empty : round1Total.ToString());
			this.uiManager.lbl_player2_round1_totalScore_inactive.text = this.uiManager.lbl_player2_round1_totalScore_active.text;
			this.uiManager.spr_player2_round1_a_outline_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 0);
			this.uiManager.lbl_player2_round1_a_active.text = "1";
			this.uiManager.spr_player2_round1_a_outline_inactive.enabled = (playerIndex != this._otherPlayerIndex || frame != 0);
			this.uiManager.lbl_player2_round1_a_inactive.text = "1";
			this.uiManager.spr_player2_round1_2_bgd_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 0 && ball == 0);
			this.uiManager.lbl_player2_round1_2_active.enabled = this.uiManager.spr_player2_round1_2_bgd_active.enabled;
			this.uiManager.lbl_player2_round1_2_inactive.enabled = !this.uiManager.lbl_player2_round1_2_active.enabled;
			this.uiManager.lbl_player2_round1_2_active.text = ((this._playerData[this._otherPlayerIndex].score[0] != 10) ? this._playerData[this._otherPlayerIndex].score[0].ToString() : "X");
			this.uiManager.lbl_player2_round1_2_inactive.text = this.uiManager.lbl_player2_round1_2_active.text;
			this.uiManager.spr_player2_round1_3_bgd_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 0 && ball == 1);
			this.uiManager.lbl_player2_round1_3_active.enabled = this.uiManager.spr_player2_round1_3_bgd_active.enabled;
			this.uiManager.lbl_player2_round1_3_inactive.enabled = !this.uiManager.lbl_player2_round1_3_active.enabled;
			this.uiManager.lbl_player2_round1_3_active.text = ((this._playerData[this._otherPlayerIndex].score[0] != 10) ? ((this._playerData[this._otherPlayerIndex].score[0] + this._playerData[this._otherPlayerIndex].score[1] != 10) ? this._playerData[this._otherPlayerIndex].score[1].ToString() : "/") : string.Empty);
			this.uiManager.lbl_player2_round1_3_inactive.text = this.uiManager.lbl_player2_round1_3_active.text;
			this.uiManager.spr_player2_round2_outline_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 1);
			this.uiManager.spr_player2_round2_outline_inactive.enabled = (playerIndex != this._otherPlayerIndex || frame != 1);
			int otherRound2Total = round1Total;
			otherRound2Total += this._playerData[this._otherPlayerIndex].score[3];
			otherRound2Total += this._playerData[this._otherPlayerIndex].score[4];
			otherRound2Total += this._playerData[this._otherPlayerIndex].score[5];
			this.uiManager.lbl_player2_round2_totalScore_active.text = ((this._playerData[this._otherPlayerIndex].currentBall <= 3) ? string.Empty : otherRound2Total.ToString());
			this.uiManager.lbl_player2_round2_totalScore_inactive.text = this.uiManager.lbl_player2_round2_totalScore_active.text;
			this.uiManager.spr_player2_round2_a_outline_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 1);
			this.uiManager.lbl_player2_round2_a_active.text = "2";
			this.uiManager.spr_player2_round2_a_outline_inactive.enabled = (playerIndex != this._otherPlayerIndex || frame != 1);
			this.uiManager.lbl_player2_round2_a_inactive.text = "2";
			this.uiManager.spr_player2_round2_2_bgd_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 1 && ball == 0);
			this.uiManager.lbl_player2_round2_2_active.enabled = this.uiManager.spr_player2_round2_2_bgd_active.enabled;
			this.uiManager.lbl_player2_round2_2_inactive.enabled = !this.uiManager.lbl_player2_round2_2_active.enabled;
			this.uiManager.lbl_player2_round2_2_active.text = ((this._playerData[this._otherPlayerIndex].score[3] != 10) ? this._playerData[this._otherPlayerIndex].score[3].ToString() : "X");
			this.uiManager.lbl_player2_round2_2_inactive.text = this.uiManager.lbl_player2_round2_2_active.text;
			this.uiManager.spr_player2_round2_3_bgd_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 1 && ball == 1);
			this.uiManager.lbl_player2_round2_3_active.enabled = this.uiManager.spr_player2_round2_3_bgd_active.enabled;
			this.uiManager.lbl_player2_round2_3_inactive.enabled = !this.uiManager.lbl_player2_round2_3_active.enabled;
			this.uiManager.lbl_player2_round2_3_active.text = ((this._playerData[this._otherPlayerIndex].score[3] != 10) ? ((this._playerData[this._otherPlayerIndex].score[3] + this._playerData[this._otherPlayerIndex].score[4] != 10) ? this._playerData[this._otherPlayerIndex].score[4].ToString() : "/") : string.Empty);
			this.uiManager.lbl_player2_round2_3_inactive.text = this.uiManager.lbl_player2_round2_3_active.text;
			this.uiManager.spr_player2_round3_outline_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 2);
			this.uiManager.spr_player2_round3_outline_inactive.enabled = (playerIndex != this._otherPlayerIndex || frame != 2);
			int otherRound3Total = otherRound2Total;
			otherRound3Total += this._playerData[this._otherPlayerIndex].score[6];
			otherRound3Total += this._playerData[this._otherPlayerIndex].score[7];
			otherRound3Total += this._playerData[this._otherPlayerIndex].score[8];
			this.uiManager.lbl_player2_round3_totalScore_active.text = ((this._playerData[this._otherPlayerIndex].currentBall <= 6) ? string.Empty : otherRound3Total.ToString());
			this.uiManager.lbl_player2_round3_totalScore_inactive.text = this.uiManager.lbl_player2_round3_totalScore_active.text;
			this.uiManager.spr_player2_round3_a_outline_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 2);
			this.uiManager.lbl_player2_round3_a_active.text = "3";
			this.uiManager.spr_player2_round3_a_outline_inactive.enabled = (playerIndex != this._otherPlayerIndex || frame != 2);
			this.uiManager.lbl_player2_round3_a_inactive.text = "3";
			this.uiManager.spr_player2_round3_2_bgd_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 2 && ball == 0);
			this.uiManager.lbl_player2_round3_2_active.enabled = this.uiManager.spr_player2_round3_2_bgd_active.enabled;
			this.uiManager.lbl_player2_round3_2_inactive.enabled = !this.uiManager.lbl_player2_round3_2_active.enabled;
			this.uiManager.lbl_player2_round3_2_active.text = ((this._playerData[this._otherPlayerIndex].score[6] != 10) ? this._playerData[this._otherPlayerIndex].score[6].ToString() : "X");
			this.uiManager.lbl_player2_round3_2_inactive.text = this.uiManager.lbl_player2_round3_2_active.text;
			this.uiManager.spr_player2_round3_3_bgd_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 2 && ball == 1);
			this.uiManager.lbl_player2_round3_3_active.enabled = this.uiManager.spr_player2_round3_3_bgd_active.enabled;
			this.uiManager.lbl_player2_round3_3_inactive.enabled = !this.uiManager.lbl_player2_round3_3_active.enabled;
			this.uiManager.lbl_player2_round3_3_active.text = ((this._playerData[this._otherPlayerIndex].score[6] != 10 || this._playerData[this._otherPlayerIndex].score[7] != 10) ? ((this._playerData[this._otherPlayerIndex].score[6] != 10 && this._playerData[this._otherPlayerIndex].score[6] + this._playerData[this._otherPlayerIndex].score[7] == 10) ? "/" : this._playerData[this._otherPlayerIndex].score[7].ToString()) : "X");
			this.uiManager.lbl_player2_round3_3_inactive.text = this.uiManager.lbl_player2_round3_3_active.text;
			this.uiManager.spr_player2_round3_4_bgd_active.enabled = (playerIndex == this._otherPlayerIndex && frame == 2 && ball == 2);
			this.uiManager.lbl_player2_round3_4_active.enabled = this.uiManager.spr_player2_round3_4_bgd_active.enabled;
			this.uiManager.lbl_player2_round3_4_inactive.enabled = !this.uiManager.lbl_player2_round3_4_active.enabled;
			this.uiManager.lbl_player2_round3_4_active.text = ((this._playerData[this._otherPlayerIndex].score[8] != 10) ? this._playerData[this._otherPlayerIndex].score[8].ToString() : "X");
			this.uiManager.lbl_player2_round3_4_inactive.text = this.uiManager.lbl_player2_round3_4_active.text;
		}

		/// <summary>
		/// Left empty; the rematch reset arrives through the "mr" message instead.
		/// </summary>
		public override void DoRematch()
		{
		}

		public override void OnGamePaused()
		{
		}

		public override void OnGameUnPaused()
		{
		}

		/// <summary>
		/// Sends a chat index straight to UI slot 1, the same call the "chat" message makes.
		/// </summary>
		[MGConsoleCommand]
		private void TestOpponentChat(int chatIndex)
		{
			this.uiManager.SetChat(1, chatIndex);
		}

		/// <summary>
		/// Set only by ExitGame in this class; ends the PlayGame loop.
		/// </summary>
		public bool _gameFinished;

		public GameObject _avatarPos1;

		public GameObject _avatarPos2;

		/// <summary>
		/// Receives the "SetPins" trigger whenever a full rerack is needed.
		/// </summary>
		public Animator _phantomPinSetter;

		public GameObject _FXStrike;

		public GameObject _FXSpare;

		public BowlingTurkeyFX _FXTurkey;
		
		/// <summary>
		/// Applied globally in MStart while this game runs.
		/// </summary>
		public Vector3 overrideGravity;

		/// <summary>
		/// Indexed by server player index 0 or 1, not by screen side.
		/// </summary>
		private MiniGames.Bowling.BowlingGameManager.BowlingPlayerData[] _playerData;

		private int _myPlayerIndex;
		private int _otherPlayerIndex;
		public BowlingInputHandler _ball;

		public MeshRenderer _ballRenderer;

		public GameObject _pins;

		/// <summary>
		/// Start positions in _pins child order, captured once.
		/// </summary>
		private Vector3[] _pinOriginalPositions;

		/// <summary>
		/// Per-ball count from the previous HandleBallComplete, subtracted to turn a running total
		/// into one ball's result.
		/// </summary>
		private int _ballPinCount;
		/// <summary>
		/// Pins found down at the last HandleBallComplete; 10 means strike or spare.
		/// </summary>
		private int _framePinCount;
		/// <summary>
		/// Balls scored since the last ResetPins.
		/// </summary>
		private int _frameBall;

		/// <summary>
		/// Per-pin count of scored balls during which that pin lay down.
		/// </summary>
		private int[] _pinsHit;

		/// <summary>
		/// Server index of the player whose ball HandleNewBall last started; NewBallReady reads it.
		/// </summary>
		private int _newBallPlayerIndex;

		/// <summary>
		/// True until the first HandleNewBall after Init, which must not trigger a rerack.
		/// </summary>
		private bool _firstFrame;

		private Vector3 _savedGravity;

		private bool _ballHasHitFirstPin;
		private bool _ballHasHitGutter;
		private Vector3 _ballPinCollisionPosition;

		private MiniGames.Bowling.BowlingGameManager.GameState _gameState;

		private float _turnTimer;

		/// <summary>
		/// Seconds PlayGame waits before sending _pinsMessage.
		/// </summary>
		private float _strikeSpareDelay;

		/// <summary>
		/// Pending result message; null when nothing is waiting to be sent.
		/// </summary>
		private string[] _pinsMessage;

		public GameObject _FXStrikeInstance;

		public GameObject _FXSpareInstance;

		/// <summary>
		/// Data for one player. It is a struct stored in an array, so fields must be edited through
		/// the array element.
		/// </summary>
		private struct BowlingPlayerData
		{
			public int playerId;

			public string playerName;

			public string displayName;

			public GameObject playerAvatar;

			public int playerAvatarId;

			/// <summary>
			/// Nine slots, three per frame; negative values from "score" are clamped to 0.
			/// </summary>
			public int[] score;

			/// <summary>
			/// Last score index with a non-negative value; it gates the frame totals.
			/// </summary>
			public int currentBall;

			/// <summary>
			/// Consecutive strikes; 3 triggers the turkey.
			/// </summary>
			public int strikesInRow;
		}

		/// <summary>
		/// Typical local turn: RoundActive or PlayerTurnSetUpPins, then PlayerTurnLeftRight,
		/// PlayerTurnSwipe, WaitForPinsToComplete, SendPinsMessage, and back to RoundActive. A
		/// replayed opponent ball goes through WaitForSimulationToComplete and
		/// SendPinsMessageSimulationComplete instead.
		/// </summary>
		private enum GameState
		{
			GameState_WaitForStart,
			GameState_RoundActive,
			GameState_PlayerTurnSetUpPins,
			GameState_PlayerTurnLeftRight,
			GameState_PlayerTurnSwipe,
			GameState_WaitForPinsToComplete,
			GameState_WaitForSimulationToComplete,
			GameState_SendPinsMessage,
			GameState_SendPinsMessageSimulationComplete,
			GameState_GameEnded
		}

		/// <summary>The values PlayerTurnState() returns.</summary>
		public enum BowlingPlayerState
		{
			NONE,
			POSITION_BALL,
			WAITING_FOR_THROW
		}
	}
}
