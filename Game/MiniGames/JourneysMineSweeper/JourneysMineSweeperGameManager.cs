/*
 * Runs a grid-based treasure-hunt minigame in which the server sends board contents and move
 * results, and the client draws them and sends requests. MStart subscribes to the message channels
 * and calls Init, which starts GameFlow. GameFlow waits for the scene and HUD, then PlayGame sends
 * "start" and eases the camera every frame until ExitGame sets _gameFinished. OnMinigameMessage
 * builds the fogged grid on "start", then applies "move", "treasure" and "jf" replies through
 * RevealCell and PlaceGroundCover. Taps become "move" requests, checked against the reachability
 * map that CalculateDistances builds from the shared _revealedStatus array.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


namespace MiniGames.JourneysMineSweeper
{
	public class JourneysMineSweeperGameManager : MiniGameBase<JourneysMineSweeperGameManager, JourneysMineSweeperData>
    {
		/// <summary>
		/// WaitForStart lasts until a valid "start" reply is processed. Only Started lets taps and
		/// markers through, so HitPhantom and ReachedExit freeze board input.
		/// </summary>
		private enum GameState
		{
			GameState_WaitForStart,
			GameState_Started,
			GameState_HitPhantom,
			GameState_ReachedExit
		}

		public override void MStart()
		{
			base.MStart();

			// Both channels go to one handler, which dispatches on msg[0]. ExitGame removes these
			// same two listeners.
			CoreMessageManager.AddListener("Network.mm", OnMinigameMessage);
			CoreMessageManager.AddListener("Network.ml", OnMinigameMessage);

			this.Init();
		}

		public override void MOnDisable()
		{
		}

		public Camera gameCamera;

		public JourneysMineSweeper_UI_Manager uiManager;
		public JourneysMineSweeperInputHandler input;
		public JourneysMineSweeperCollider inputCollider;

		/// <summary>
		/// Ends the PlayGame loop when set, which ExitGame does.
		/// </summary>
		public bool _gameFinished;

		private TreasureHuntDef _journeyDef;
		private TreasureHuntDifficultyDef _journeyDifficultyDef;
		GameObject _player;

		public GameObject _gameBoard;
		public GameObject _objBoundaryRight;
		public GameObject _objAvatar;
		public GameObject _objPhantom1;
		public GameObject _objTreasure1;
		public GameObject _objExit;
		public GameObject _objTapMarker;
		public GameObject _objTreasureSmall;
		public GameObject _objTreasureMedium;
		public GameObject _objTreasureLarge;

		public GameObject[] _objGroundcover;
		public GameObject[] _objFog;
		public GameObject[] _objWarning;

		private RuntimeAudioObject _currentLoopingSound = null;

		/// <summary>
		/// Holds one empty container object per cell, indexed [row y, column x]. Fog, markers,
		/// treasure, phantoms and ground cover are parented under it and found again by object
		/// name.
		/// </summary>
		private GameObject[,] _gamePieces;
		/// <summary>
		/// 0 means hidden and 1 means revealed. CalculateDistances only walks through cells set to
		/// 1.
		/// </summary>
		private int[,] _revealedStatus;
		/// <summary>
		/// Holds the step count from the player plus one, so the player's cell is 1 and 0 means
		/// hidden or unreachable. It stays null until first computed.
		/// </summary>
		private int[,] _distanceGraph;

		/// <summary>
		/// True from sending a "move" request until the server's "move" reply arrives, and it
		/// blocks further taps in between.
		/// </summary>
		private bool _moving;
		private bool _dragging;
		private float _dragOffsetX;
		/// <summary>
		/// The camera offset that UpdateDrag eases toward while the user isn't dragging. When a
		/// move sets it, it is clamped to the range from _minDragOffsetX to _maxDragOffsetX.
		/// </summary>
		private int _targetDragOffsetX;
		private int _minDragOffsetX;
		private int _maxDragOffsetX;
		private float _origCameraX;
		/// <summary>
		/// Used as the current easing speed. It grows each frame and resets to 0 on arrival and
		/// whenever a drag starts or ends.
		/// </summary>
		private float _dragAcceleration;
		private int _gemsEarned;
		private GameState _gameState;

		#region Game Flow
		void Init()
		{
			this.input.enabled = false;
			this._gameState = GameState.GameState_WaitForStart;
			this._moving = false;
			this._dragging = false;
			this._gameTime = 0f;
			this._gemsEarned = 0;
			this._dragAcceleration = 0f;
			this.uiManager.labelGems.text = "0";

			this.PlaySound("20590");
			StartCoroutine(GameFlow());
		}

		private IEnumerator GameFlow()
		{
			// Polls once per frame until the level and core systems report loaded, then until the
			// HUD singleton exists, so play never starts against an unloaded scene.
			while (!LevelManager.mainSceneLoaded || !Core.loaded || !LevelManager.instance.levelLoaded)
			{
				yield return null;
			}

			while (UI_HUD.instance == null)
			{
				yield return null;
			}

			yield return new WaitForEndOfFrame();

			// Waits here for the whole session, because PlayGame only returns after ExitGame sets
			// _gameFinished.
			yield return StartCoroutine(this.PlayGame());

			EndPlayGame();

			yield return new WaitForSeconds(0.5f);
		}

		private IEnumerator PlayGame()
		{
			// The server answers with the "mm"/"start" message that builds the board. Until then
			// the state stays WaitForStart, so input is enabled but ignored.
			MinigameXtHandler.SendMessage(miniGameID, new string[] { "start" });

			this.input.enabled = true;
			this._gameFinished = false;
			while (!this._gameFinished)
			{
				this.UpdateDrag();

				yield return null;
			}

			this.input.enabled = false;
		}

		private void EndPlayGame()
		{
		}

		private void UpdateDrag()
		{
			if (!this._dragging
				&& this._dragOffsetX != this._targetDragOffsetX)
			{
				// Speed grows by 15 per second while sliding, so the camera starts slowly and
				// speeds up; after 0.5 s the speed is 7.5 units per second.
				this._dragAcceleration += 15f * Time.deltaTime;

				if (this._dragOffsetX < this._targetDragOffsetX)
				{
					this._dragOffsetX += Time.deltaTime * this._dragAcceleration;
					// An overshoot is snapped to the target and the speed reset, so the next slide
					// starts from rest.
					if (this._dragOffsetX > this._targetDragOffsetX)
					{
						this._dragOffsetX = this._targetDragOffsetX;
						this._dragAcceleration = 0f;
					}
				}
				else
				{
					this._dragOffsetX -= Time.deltaTime * this._dragAcceleration;
					if (this._dragOffsetX < this._targetDragOffsetX)
					{
						this._dragOffsetX = this._targetDragOffsetX;
						this._dragAcceleration = 0f;
					}
				}

				Vector3 vec = new Vector3(this._origCameraX + this._dragOffsetX,
										  this.gameCamera.transform.localPosition.y,
										  this.gameCamera.transform.localPosition.z);
				this.gameCamera.transform.localPosition = vec;
			}
		}

		public override void ExitGame()
		{
			CoreMessageManager.RemoveListener("Network.mm", OnMinigameMessage);
			CoreMessageManager.RemoveListener("Network.ml", OnMinigameMessage);

			// Set before base.ExitGame so the PlayGame loop stops on its next iteration.
			this._gameFinished = true;

			base.ExitGame();
		}

		void OnMinigameMessage(Message inMessage)
		{
			// msg[0] names the channel. For "mm", msg[1] is skipped and msg[2] is the subcommand,
			// and later arguments are read in order through argIdx.
			string[] msg = inMessage.GetParam<string[]>("message");
			string command = msg[0];

			switch (command)
			{
				case "ml":
					break;
				case "mm":
					{
						int argIdx = 2;
						string subCommand = msg[argIdx++];

						switch (subCommand)
						{
							case "start":
								{
									// After the subcommand, "start" carries the def id, the
									// start-area radius, player x and y, then exit x and y.
									this._journeyDef = ChartDataObject<TreasureHuntDef, TreasureHuntChartData>.GetDefWithDefID(msg[argIdx++], true);
									if (this._journeyDef != null)
									{
										this._journeyDifficultyDef = ChartDataObject<TreasureHuntDifficultyDef, TreasureHuntDifficultyChartData>.GetDefWithDefID(this._journeyDef.treasureHuntDifficultyRef, true);
										if (this._journeyDifficultyDef == null)
										{
											Dbg.LogError("No Journey Difficulty Def found, halting game");
											// This break leaves the subcommand switch, so the
											// board is not built and the state stays WaitForStart.
											break;
										}
									}
									else
									{
										Dbg.LogError("No Journey Def found, halting game");
										break;
									}

									this._origCameraX = this.gameCamera.transform.localPosition.x;
									this._dragOffsetX = 0;
									this._targetDragOffsetX = 0;
									this._minDragOffsetX = 0;
									// Columns beyond nine become the camera's scroll range: 15
									// columns give a max offset of 6, and 8 columns give 0.
									this._maxDragOffsetX = Mathf.Max(0, this._journeyDifficultyDef.gridSizeColumn - 9);

									// Places the right boundary at the column count minus 2.5, so
									// 12.5 for 15 columns.
									Vector3 pos = new Vector3(this._journeyDifficultyDef.gridSizeColumn - 2.5f, this._objBoundaryRight.gameObject.transform.localPosition.y, 0f);
									this._objBoundaryRight.transform.localPosition = pos;

									int treasureCount = int.Parse(msg[argIdx++]);
									int playerCellX = int.Parse(msg[argIdx++]);
									int playerCellY = int.Parse(msg[argIdx++]);
									// Grid y maps to negative local z, the rule that every
									// placement and touch conversion here follows.
									pos = new Vector3(playerCellX, this._objAvatar.transform.localPosition.y, -playerCellY);
									// Clones the avatar template and keeps the template's local y
									// as the player's height.
									this._player = SharedUtils.Instance(this._objAvatar) as GameObject;
									this._player.transform.parent = this._gameBoard.transform;
									this._player.transform.localPosition = pos;
									this._player.SetActive(true);

									int exitCellX = int.Parse(msg[argIdx++]);
									int exitCellY = int.Parse(msg[argIdx++]);
									this._objExit.transform.localPosition = new Vector3(exitCellX, this._objExit.transform.localPosition.y, -exitCellY);

									this._gamePieces = new GameObject[this._journeyDifficultyDef.gridSizeRow, this._journeyDifficultyDef.gridSizeColumn];
									this._revealedStatus = new int[this._journeyDifficultyDef.gridSizeRow, this._journeyDifficultyDef.gridSizeColumn];

									for (int y = 0; y < this._journeyDifficultyDef.gridSizeRow; y++)
									{
										for (int x = 0; x < this._journeyDifficultyDef.gridSizeColumn; x++)
										{
											GameObject cellRoot = new GameObject();
											cellRoot.transform.parent = this._gameBoard.transform;
											cellRoot.transform.localPosition = new Vector3(0, 0, 0);
											// Each root sits at the board origin, and its children
											// are placed at (x, 0, -y) inside it.
											this._gamePieces[y, x] = cellRoot;

											// Make starting area visible and never fogged over
											if (x == exitCellX && y == exitCellY)
											{
												// Exit is always revealed
											}
											else if (x >= playerCellX - treasureCount && x <= playerCellX + treasureCount
											 && y >= playerCellY - treasureCount && y <= playerCellY + treasureCount)
											{
												// Mark everything around the player
											}
											else
											{
												// Every cell that is neither the exit nor in the
												// start square gets a random fog variant named "Fog"
												// so it can be found later, and continue keeps it
												// from being marked revealed.
												GameObject fog = SharedUtils.Instance(this._objFog[UnityEngine.Random.Range(0, this._objFog.Length)]) as GameObject;
												pos = new Vector3(x, 0f, -y);
												fog.transform.parent = cellRoot.transform;
												fog.transform.localPosition = pos;
												fog.SetActive(true);
												fog.name = "Fog";
												continue;
											}

											// Reached only for the exit cell and the start square.
											// With treasureCount 1 and the player at (3,4),
											// columns 2–4 and rows 3–5 stay clear.
											this._revealedStatus[y, x] = 1;
										}
									}

									// Taps are accepted only from this point on.
									this._gameState = GameState.GameState_Started;
								}
								break;
							case "treasure":
								{
									// The arguments are cell x and y, a value passed to
									// PlaceGroundCover as its phantom count, the treasure type and
									// the gem value.
									int treasureCellX = int.Parse(msg[argIdx++]);
									int treasureCellY = int.Parse(msg[argIdx++]);
									int grabbedResult = int.Parse(msg[argIdx++]);
									int type = int.Parse(msg[argIdx++]);
									int value = int.Parse(msg[argIdx++]);

									// Removes the treasure model only if one is shown, but the gem
									// total below is updated from type either way.
									Transform treasure = this._gamePieces[treasureCellY, treasureCellX].transform.Find("Treasure");
									if (treasure != null)
									{
										UnityEngine.Object.Destroy(treasure.gameObject);
										this.PlaceGroundCover(treasureCellX, treasureCellY, grabbedResult);
									}

									switch (type)
									{
										// Treasure
										case (int) TreasureHuntTreasureTypes.TreasureType_Small:
										case (int) TreasureHuntTreasureTypes.TreasureType_Medium:
										case (int) TreasureHuntTreasureTypes.TreasureType_Large:
											this._gemsEarned += value;
											this.uiManager.labelGems.text = this._gemsEarned.ToString();
											break;
									}	
								}
								break;
							case "move":
								{
									// 0 means no move happened, so everything else is skipped and
									// only _moving is cleared.
									int destFound = int.Parse(msg[argIdx++]);
									if (destFound != 0)
									{
										int destCellX = int.Parse(msg[argIdx++]);
										int destCellY = int.Parse(msg[argIdx++]);
										int sourceCellX = int.Parse(msg[argIdx++]);
										int sourceCellY = int.Parse(msg[argIdx++]);
										int eventType = int.Parse(msg[argIdx++]);
										// This is followed by totalPhantomCount groups of x, y,
										// phantom count and type, and each group is revealed in
										// order.
										int totalPhantomCount = int.Parse(msg[argIdx++]);

										// Execute chain of reveals
										while (totalPhantomCount > 0)
										{
											totalPhantomCount--;

											int x = int.Parse(msg[argIdx++]);
											int y = int.Parse(msg[argIdx++]);
											int phantomCount = int.Parse(msg[argIdx++]);
											int type = int.Parse(msg[argIdx++]);

											this.RevealCell(x, y, phantomCount, type);
										}

										// A hidden destination is revealed with eventType as its
										// phantom count and destFound as its entity type. An
										// already-revealed destination instead gets exit or
										// special-treasure handling.
										if (this._revealedStatus[destCellY, destCellX] == 0)
										{
											this.RevealCell(destCellX, destCellY, eventType, destFound);
										}
										else
										{
											// Landed on previously discovered content
											if (destFound == (int)TreasureHuntCellEntities.EntityType_Exit)
											{
												// Landing on a known exit asks the server to finish,
												// and the "jf" reply then handles the prize.
												MinigameXtHandler.SendMessage(miniGameID, new string[] { "jf" });

												this._gameState = GameState.GameState_ReachedExit;
											}
											else if (destFound == (int)TreasureHuntCellEntities.EntityType_MapTreasureSpecial)
											{
												Transform treasure = this._gamePieces[destCellY, destCellX].transform.Find("Treasure");
												if (treasure != null)
												{
													UnityEngine.Object.Destroy(treasure.gameObject);
													this.PlaceGroundCover(destCellX, destCellY, eventType);
												}
											}
										}

										// Draws the player at the source cell coordinates the
										// server sent.
										this._player.transform.localPosition = new Vector3(sourceCellX, this._objAvatar.transform.localPosition.y, -sourceCellY);

										// Recomputed after the player moves so the next tap uses
										// current reachability.
										this.CalculateDistances();

										// Retargets the camera only when the destination moves
										// outside a window around the current target. With target
										// 0, destination x 7 gives an ideal of 2 and retargets,
										// while x 6 gives 1 and keeps 0.
										int idealOffset = destCellX - 5;
										if (idealOffset >= (this._targetDragOffsetX + 2)
											|| idealOffset <= (this._targetDragOffsetX - 3))
										{
											idealOffset = Mathf.Min(this._maxDragOffsetX, Mathf.Max(0, idealOffset));
											this._targetDragOffsetX = idealOffset;
										}
									}

									// Cleared on every move reply, whether a destination was found
									// or not, so taps are accepted again.
									this._moving = false;
								}									
								break;
							case "jf":
								{
									// A first argument of "1" means success. It is followed by the
									// result, the prize def id, chest index, chest type and chest
									// contents.
									if (msg[argIdx++] == "1")
									{
										int result = int.Parse(msg[argIdx++]);

										PrizeInfo prizeInfo = new PrizeInfo();

										prizeInfo.prizeDefId = msg[argIdx++];
										prizeInfo.chestIndex = int.Parse(msg[argIdx++]);
										prizeInfo.chestType = int.Parse(msg[argIdx++]);
										prizeInfo.chestContents = msg[argIdx++];

										PrizeDef prize = ChartDataObject<PrizeDef, PrizeChartData>.GetDefWithDefID(prizeInfo.prizeDefId, true);
										if (prize != null)
										{
											// Trigger spin wheel
											if (prize.prizeChestRefArray.Count > 1)
											{
												// A prize that references more than one chest opens
												// the spin wheel with result as passback data; any
												// other prize replies "jp" at once.
												GCR.instance.StartCoroutine(this.OpenSpinWheel(prizeInfo, result));
											}
											else
											{
												MinigameXtHandler.SendMessage(miniGameID, new string[] { "jp" });
											}
										}
									}
								}
								break;
							case "exit":
								ExitGame();
								break;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Does nothing for a cell that is already revealed. Otherwise it clears fog and any
		/// marker, then shows one of three things: a phantom, which sets HitPhantom and so blocks
		/// taps; a sized treasure named "Treasure" so it can be removed later; or ground cover
		/// chosen from phantomCount.
		/// </summary>
		public void RevealCell(int x, int y, int phantomCount, int type)
		{
			// Only reveal hidden cells
			if (this._revealedStatus[y, x] == 0)
			{
				this._revealedStatus[y, x] = 1;

				Transform fog = this._gamePieces[y, x].transform.Find("Fog");
				if (fog != null)
				{
					UnityEngine.Object.Destroy(fog.gameObject);
				}

				Transform marker = this._gamePieces[y, x].transform.Find("Marker");
				if (marker != null)
				{
					UnityEngine.Object.Destroy(marker.gameObject);
				}

				GameObject prefab = null;

				switch (type)
				{
					case (int)TreasureHuntCellEntities.EntityType_MapTreasurePhantom:
						prefab = SharedUtils.Instance(this._objPhantom1) as GameObject;
						this._gameState = GameState.GameState_HitPhantom;
						prefab.name = "Phantom";
						break;
					case (int)TreasureHuntTreasureTypes.TreasureType_Small:
						prefab = SharedUtils.Instance(this._objTreasureSmall) as GameObject;
						prefab.name = "Treasure";
						break;
					case (int)TreasureHuntTreasureTypes.TreasureType_Medium:
						prefab = SharedUtils.Instance(this._objTreasureMedium) as GameObject;
						prefab.name = "Treasure";
						break;
					case (int)TreasureHuntTreasureTypes.TreasureType_Large:
						prefab = SharedUtils.Instance(this._objTreasureLarge) as GameObject;
						prefab.name = "Treasure";
						break;
					default:
						this.PlaceGroundCover(x, y, phantomCount);
						break;
				}

				if (prefab != null)
				{
					Vector3 pos = new Vector3(x, 0f, -y);
					prefab.transform.parent = this._gamePieces[y, x].transform;
					prefab.transform.localPosition = pos;
					prefab.SetActive(true);
				}
			}
		}

		/// <summary>
		/// A phantomCount above 0 picks a warning variant by count, clamped to the last one: count
		/// 1 uses index 0, and count 5 with three variants uses index 2. Otherwise Range(0,100)
		/// returns 0–99, so about 20% of cells get random decoration and the rest get nothing.
		/// </summary>
		public void PlaceGroundCover(int x, int y, int phantomCount)
		{
			GameObject groundCover = null;

			// Show groundcover
			//  - Random Chance - For Phantoms,
			//  - Place nearby Phantom warning
			if (phantomCount > 0)
			{
				groundCover = SharedUtils.Instance(this._objWarning[Mathf.Min(this._objWarning.Length - 1, phantomCount - 1)]) as GameObject;
				groundCover.name = "WarningGroundCover";
			}
			else if (UnityEngine.Random.Range(0, 100) < 20)
			{
				groundCover = SharedUtils.Instance(this._objGroundcover[UnityEngine.Random.Range(0, this._objGroundcover.Length)]) as GameObject;
				groundCover.name = "GroundCover";
			}

			if (groundCover != null)
			{
				Vector3 pos = new Vector3(x, 0f, -y);
				groundCover.transform.parent = this._gamePieces[y, x].transform;
				groundCover.transform.localPosition = pos;
				groundCover.SetActive(true);
			}
		}

		/// <summary>
		/// Finishes as soon as the window opens, and the wheel receives the prize info and the
		/// passback value.
		/// </summary>
		private IEnumerator OpenSpinWheel(PrizeInfo inPrizeInfo, object inPassbackData)
		{
			AJPWWindowManager.OpenWindow<UI_Window_SpinWheel>(UIWindowId.SpinWheel, w => w.prizeWheel.Setup(inPrizeInfo, inPassbackData));
			yield break;
		}
		#endregion

		#region Input Functions
		public void HandleTouchDown(Vector3 inTouchPoint)
		{
		}

		/// <summary>
		/// Toggles a marker on a fogged cell: it places one if none exists and removes one that
		/// does. A revealed cell without a marker is ignored.
		/// </summary>
		public void HandleTouchTapHold(Vector3 inTouchPoint)
		{
			if (_gameState != GameState.GameState_Started)
			{
				return;
			}

			// The touch point is in board space: the rounded x gives the column and the negated
			// rounded z gives the row, so z = -3.4 gives row 3.
			int x = Mathf.RoundToInt(inTouchPoint.x);
			if (x < 0 || x >= this._journeyDifficultyDef.gridSizeColumn)
			{
				return;
			}

			int y = -Mathf.RoundToInt(inTouchPoint.z);
			if (y < 0 || y >= this._journeyDifficultyDef.gridSizeRow)
			{
				return;
			}

			Transform marker = this._gamePieces[y, x].transform.Find("Marker");
			if (marker == null)
			{
				Transform fog = this._gamePieces[y, x].transform.Find("Fog");
				if (fog != null)
				{
					// Set Marker
					GameObject prefab = SharedUtils.Instance(this._objTapMarker) as GameObject;
					prefab.name = "Marker";

					Vector3 pos = new Vector3(x, 0f, -y);
					prefab.transform.parent = this._gamePieces[y, x].transform;
					prefab.transform.localPosition = pos;
					prefab.SetActive(true);
					return;
				}
			}
			else
			{
				// Clear current marker
				UnityEngine.Object.Destroy(marker.gameObject);
			}
		}

		/// <summary>
		/// Applies the same check as the first guard in HandleTouchTap.
		/// </summary>
		public bool CanTouchTap()
		{
			return (_gameState == GameState.GameState_Started && !_moving);
		}

		public void HandleTouchTap(Vector3 inTouchPoint)
		{
			if (_gameState != GameState.GameState_Started || _moving)
			{
				return;
			}

			int x = Mathf.RoundToInt(inTouchPoint.x);
			if (x < 0 || x >= this._journeyDifficultyDef.gridSizeColumn)
			{
				return;
			}

			int y = -Mathf.RoundToInt(inTouchPoint.z);
			if (y < 0 || y >= this._journeyDifficultyDef.gridSizeRow)
			{
				return;
			}

			// Tapping the player's own cell does nothing.
			if (x == this._player.transform.localPosition.x
				&& y == -_player.transform.localPosition.z)
			{
				return;
			}

			int targetX = x;
			int targetY = y;

			// Verify it's a discovered cell that is connected via any open cells
			Transform marker = this._gamePieces[y, x].transform.Find("Marker");
			// A marked cell cannot be tapped into a move.
			if (marker == null)
			{
				if (this._distanceGraph == null)
				{
					this.CalculateDistances();
				}

				// A nonzero value means a revealed cell the player can reach, so the tapped cell
				// itself is sent as the target.
				if (this._distanceGraph[y, x] != 0)
				{
					// Already know where we can come from
					this._moving = true;
				}
				else
				{
					// A hidden or unreachable cell is accepted only if a 4-neighbour is revealed.
					// The target then becomes the neighbour with the smallest nonzero distance,
					// with ties going to the first in left, right, up, down order. If no neighbour
					// is reachable, the target stays the tapped cell.
					if ((x > 0 && this._revealedStatus[y, x - 1] == 1)
						|| (x < this._journeyDifficultyDef.gridSizeColumn - 1 && this._revealedStatus[y, x + 1] == 1)
						|| (y > 0 && this._revealedStatus[y - 1, x] == 1)
						|| (y < this._journeyDifficultyDef.gridSizeRow - 1 && this._revealedStatus[y + 1, x] == 1))
					{
						// Find the nearest mapped destination to the player
						this._moving = true;

						int currentDistance = 99999;
						if (x > 0 && this._distanceGraph[y, x - 1] != 0 && this._distanceGraph[y, x - 1] < currentDistance)
						{
							targetX = x - 1;
							targetY = y;
							currentDistance = this._distanceGraph[targetY, targetX];
						}
						
						if (x < this._journeyDifficultyDef.gridSizeColumn - 1 && this._distanceGraph[y, x + 1] != 0 && this._distanceGraph[y, x + 1] < currentDistance)
						{
							targetX = x + 1;
							targetY = y;
							currentDistance = this._distanceGraph[targetY, targetX];
						}

						if (y > 0 && this._distanceGraph[y - 1, x] != 0 && this._distanceGraph[y - 1, x] < currentDistance)
						{
							targetX = x;
							targetY = y - 1;
							currentDistance = this._distanceGraph[targetY, targetX];
						}


						if (y < this._journeyDifficultyDef.gridSizeRow - 1 && this._distanceGraph[y + 1, x] != 0 && this._distanceGraph[y + 1, x] < currentDistance)
						{
							targetX = x;
							targetY = y + 1;
							currentDistance = this._distanceGraph[targetY, targetX];
						}						
					}
				}

				if (this._moving)
				{
					// Sends the tapped cell and then the chosen target. _moving stays true until
					// the "move" reply arrives.
					MinigameXtHandler.SendMessage(miniGameID, new string[] { "move", x.ToString(), y.ToString(), targetX.ToString(), targetY.ToString() });
				}
			}
		}

		public void HandleTouchUp()
		{
		}

		#region Drag System
		public void StartDrag()
		{
			this._dragging = true;
			this._dragAcceleration = 0f;
		}
		/// <summary>
		/// After release, UpdateDrag eases the camera back toward _targetDragOffsetX, starting from
		/// zero speed.
		/// </summary>
		public void EndDrag()
		{
			this._dragging = false;
			this._dragAcceleration = 0f;
		}
		/// <summary>
		/// Applies the drag at once, clamped to the scroll range: an offset of 5.8 plus 0.5 with a
		/// max of 6 becomes 6.
		/// </summary>
		public void HandleDrag(float deltaX)
		{
			this._dragOffsetX += deltaX;
			if (this._dragOffsetX > this._maxDragOffsetX)
			{
				this._dragOffsetX = this._maxDragOffsetX;
			}
			else if (this._dragOffsetX < this._minDragOffsetX)
			{
				this._dragOffsetX = this._minDragOffsetX;
			}

			Vector3 vec = new Vector3(this._origCameraX + this._dragOffsetX,
									  this.gameCamera.transform.localPosition.y,
									  this.gameCamera.transform.localPosition.z);
			this.gameCamera.transform.localPosition = vec;
		}
		#endregion
		#endregion

		#region Sound System	
		public void PlaySound(string inDefine)
		{
			if(AudioManager.instance != null)
			{
				AudioManager.instance.PlaySound(inDefine, new Vector3(0, 0, 0), null, 0f, true, null, null, true);
			}
		}
		
		public void PlayMusic()
		{
			if(AudioManager.instance != null)
			{
				AudioManager.instance.PlayMusic("19925", 0f);
			}
		}
		
		public void StopMusic()
		{
			if(AudioManager.instance != null)
			{
				AudioManager.instance.KillAllActiveMusicObjects(false);
			}
		}
		
		/// <summary>
		/// Only one looping sound is tracked, and a call while one is playing is ignored until
		/// StopLoopingSound clears it.
		/// </summary>
		public void PlayLoopingSound(string inDefine)
		{
			if (AudioManager.instance != null 
				&& this._currentLoopingSound == null)
			{
				this._currentLoopingSound = AudioManager.instance.PlaySound(inDefine, new Vector3(0, 0, 0), null, 0f, true, null, null, true);
			}
		}
		
		public void StopLoopingSound()
		{
			if (this._currentLoopingSound != null)
			{
				this._currentLoopingSound.Stop(false);
				this._currentLoopingSound = null;
			}
		}

		#endregion

		#region Board Navigation
		/// <summary>
		/// Starts from a fresh all-zero array, so cells revealed since the last call get distances
		/// and no old values remain.
		/// </summary>
		public void CalculateDistances()
		{
			this._distanceGraph = new int[this._journeyDifficultyDef.gridSizeRow, this._journeyDifficultyDef.gridSizeColumn];

			int playerX = (int) (this._player.transform.localPosition.x);
			int playerY = (int)(-this._player.transform.localPosition.z);

			// Walk outwards from player, creating distances to each square.
			this.CalculateCellDistances(playerX, playerY, 1);
		}

		/// <summary>
		/// Runs a depth-first flood fill with relaxation. A revealed cell takes currentDepth, then
		/// each neighbour is visited if it is unmarked or holds a larger depth, so a shorter path
		/// found later overwrites a longer one. Hidden cells are entered but get no value, which
		/// stops the walk there. With the player at (2,2) and (3,2), (4,2) revealed, the distances
		/// are 1, 2 and 3.
		/// </summary>
		public void CalculateCellDistances(int inX, int inY, int currentDepth)
		{
			if (this._revealedStatus[inY, inX] == 1)
			{
				this._distanceGraph[inY, inX] = currentDepth;
				currentDepth++;

				if ((inX > 0
					&& ((this._distanceGraph[inY, inX - 1] == 0) || (this._distanceGraph[inY, inX - 1] > currentDepth))))
				{
					this.CalculateCellDistances(inX - 1, inY, currentDepth);
				}

				if ((inX < this._journeyDifficultyDef.gridSizeColumn - 1)
					&& ((this._distanceGraph[inY, inX + 1] == 0) || (this._distanceGraph[inY, inX + 1] > currentDepth)))
				{
					this.CalculateCellDistances(inX + 1, inY, currentDepth);
				}

				if ((inY > 0)
					&& ((this._distanceGraph[inY - 1, inX] == 0) || (this._distanceGraph[inY - 1, inX] > currentDepth)))
				{
					this.CalculateCellDistances(inX, inY - 1, currentDepth);
				}

				if ((inY < this._journeyDifficultyDef.gridSizeRow - 1)
					&& ((this._distanceGraph[inY + 1, inX] == 0) || (this._distanceGraph[inY + 1, inX] > currentDepth)))
				{
					this.CalculateCellDistances(inX, inY + 1, currentDepth);
				}
			}
		}
		#endregion
	}

}
