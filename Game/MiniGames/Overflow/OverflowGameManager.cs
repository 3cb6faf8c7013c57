/*
 * Runs the Overflow puzzle, numbering levels with one effective index that runs through the
 * difficulties in enum order, each spanning its setting's levelCount; every index past Expert is
 * Master, wrapped by its count. CreateNextLevel advances that index and builds the grid, and its
 * CreateNextLevelDone callback re-enables input. StartWater either precomputes the path and
 * follows the trail's tile index (below Master) or walks tile by tile (Master). Both routes end in
 * EndOfWaterFlow, which banks gems, saves progress and calls GameOver. _waterFlowing blocks a
 * second start until StopLevel or ResetWater clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace MiniGames.Overflow
{ 
	public class OverflowGameManager : MiniGameBase<OverflowGameManager, OverflowData>
	{
		public enum Difficulty
		{
			Easy = 0,
			Medium,
			Hard,
			Expert,
			Master
		};

		[Serializable]
		public class DifficultySettings
		{
			public int solutionLengthMin;
			public int solutionLengthMax;
			public int allowedLoopCount;
			public int extraTilesMin;
			public int extraTilesMax;
			public float decorationProbability;
			public int gemsAwardedPerTile;
			public int levelCount;
		}

		public OverflowGrid grid;

		public int currentLevel = 0;
		public int levelGemsEarned = 0;
		public int totalGemsEarned = 0;
		
		public OverflowWaterTrail waterTrail;
		public GameObject moatWater;

		public OverflowUIManager uiManager;
		public OverflowShorelineManager shorelineManager;
		public OverflowGemManager gemManager;

		public UICamera eventCamera;
		public Camera gameCamera;

		public float TileDecorationProbability
		{
			get
			{
				return currentDifficultySetting.decorationProbability;
			}
		}
		
		public override void MAwake()
		{
			base.MAwake();
			grid.UpdateGridDimensions( null );
		}

		public override void MStart()
		{
			base.MStart();
			// Captures the trail's resting height before anything moves it; StartWater and the
			// Master routine put the trail back at this height.
			_originalWaterHeight = waterTrail.transform.position.y;

			uiManager.ShowDifficultiesScreen();

			UpdatePlayCountOnCondition = EWinCondition.SUCCESS;
		}

		public override void MUpdate()
		{
			base.MUpdate();

			// See if we should start the water
			if( currentDifficulty == Difficulty.Master && !_waterFlowing && inputEnabled )
			{
				// The countdown runs only while input is enabled, so it pauses while a level is
				// built or after the water starts; reaching zero releases the water automatically.
				_masterTimer -= Time.deltaTime;
                
                uiManager.SetTimer(Mathf.CeilToInt(_masterTimer));

                if (_masterTimer <= 0)
				{
					StartWater();
				}
			}
		}

		/// <summary>
		/// Master mode finds the path one tile at a time while the water flows. Only the start
		/// button is disabled, and each tile is locked with SetInteractive(false) only once water
		/// enters it, so tiles further ahead can still change the route.
		/// </summary>
		public IEnumerator MasterWaterRoutine()
		{
			if( _waterFlowing )
			{
				yield break;
			}

            _waterFlowing = true;
			uiManager.waterStartButton.isEnabled = false;
			if( currentDifficulty == OverflowGameManager.Difficulty.Master )
			{
				uiManager.HideTimer( false );
			}

			OverflowAudio.PlayWaterReleaseValve();

			List<OverflowTile> path = new List<OverflowTile>();

			waterTrail.gameObject.SetActive( true );
			waterTrail.ResetToStart();
			OverflowTile curTile = grid.StartTile;
			OverflowTile nextTile = null;

			OverflowGrid.GridDirection waterDirection = OverflowGrid.GridDirection.South;
			while( _waterFlowing )
			{
                // FindNextTileForWaterPath updates waterDirection by reference. Blocked ends the
                // flow unless the current tile is the goal, and the goal is still added so success
                // can be read from the path's last entry.
                nextTile = grid.FindNextTileForWaterPath( curTile, ref waterDirection );
				bool curTileIsGoal = grid.IsGoalTile( curTile );
				if( waterDirection == OverflowGrid.GridDirection.Blocked && !curTileIsGoal )
				{
					break;
				}

				// A tile still moving when water reaches it stops the flow without being added to
				// the path.
				if( curTile.IsMoving() )
				{
					break;
				}

				Vector3 waterPos = waterTrail.transform.position;
				waterPos.y = _originalWaterHeight;
				waterTrail.transform.position = waterPos;

				// Add tile to water trail
				waterTrail.AddTileToPath( curTile, nextTile );
				path.Add( curTile );
				curTile.SetInteractive( false );

				bool isFirstTile = ( path.Count == 1 );
				bool isLastTile = curTileIsGoal;

				// On the first tile the gate opens after two tile-times (see OpenGate) while this
				// waits three, e.g. 3 s at trailSpeed 1.
				if( isFirstTile )
				{
					TriggerOpenGate();
					float timePerTile = 1f / waterTrail.trailSpeed;
					yield return new WaitForSeconds( timePerTile * 3 );
				}

				// Each non-goal tile earns 1 gem here; the per-tile multiplier is applied once, at
				// the end, in EndOfWaterFlow.
				if( !isLastTile )
				{
					AwardTileGems( 1, curTile.transform.position );
				}

				yield return new WaitUntil( () => waterTrail.AtEndOfPath);

				curTile = nextTile;
				nextTile = null;
				if( curTile == null )
				{
					break;
				}
            }

            DisableInput();

			bool success = false;

			// See if the level was a success
			if( path.Count > 0 )
			{
				// Success means the last tile added is the goal; an empty path counts as failure.
				OverflowTile lastTile = path[ path.Count - 1];
				success = grid.IsGoalTile( lastTile );
			}

			yield return StartCoroutine( EndOfWaterFlow( success, path  ) );
		}

		public void StartWater()
		{
			if( _waterFlowing )
			{
				return;
			}

			Vector3 shoreLineStartPos = shorelineManager.GetShoreLineStartPos();
			shoreLineStartPos.y = _originalWaterHeight;
			waterTrail.transform.position = shoreLineStartPos;

			// Below Master the whole path is computed up front and all input is locked for the
			// flow; Master leaves tile input open.
			if( currentDifficulty != Difficulty.Master )
			{
				DisableInput();
				
				List<OverflowTile> path = grid.CreateWaterPath();
				
				waterTrail.gameObject.SetActive( true );
				waterTrail.StartPath( path );
				waterTrail.ResetWaterFrontFX();
				
				StartCoroutine( WaterFlow( path ) );
			}
			else
			{
				StartCoroutine( MasterWaterRoutine() );
			}
		}

		IEnumerator WaterFlow( List<OverflowTile> inPath )
		{
			_waterFlowing = true;

			OverflowAudio.PlayWaterReleaseValve();

			bool success = false;

			if ( inPath.Count > 0 )
			{
				OverflowTile lastTile = inPath[inPath.Count - 1];
				success = grid.IsGoalTile( lastTile );

				TriggerOpenGate();
			}

			// The crab appears only on a successful path with a bonus tile, at a random index from
			// 0 to Count-7, e.g. 0–3 for a 10-tile path; a path of 6 tiles or fewer gives
			// Range(0,0), which returns 0.
			int playBonusIndex = -1;
			if( success && grid.BonusTile != null )
			{
				playBonusIndex = UnityEngine.Random.Range(0, Mathf.Max(0, inPath.Count - 6));
			}

			int lastTileIndex = -1;
			int currTileIndex = waterTrail.CurrentTileIndex;
			int gemsPerTile = GetGemRewardLevel( inPath.Count - 1 );
			// Polls the trail's tile index each frame until it reaches the last tile. Gems are
			// paid once per index change, only on success, and never for the last (goal) tile.
			while( currTileIndex < inPath.Count - 1 )
			{
				currTileIndex = waterTrail.CurrentTileIndex;

				if( success && currTileIndex >= 0 && currTileIndex < inPath.Count - 1 && lastTileIndex != currTileIndex )
				{
					AwardTileGems(gemsPerTile, inPath[currTileIndex].transform.position);
				}

                lastTileIndex = currTileIndex;

				if ( currTileIndex >= 0 && playBonusIndex == currTileIndex )
				{
					OverflowCrabBonus crab = grid.BonusTile.bonusDecoration;
					if ( crab )
					{
						crab.ShowCrab();
					}
					// Clearing the index makes the crab appear at most once per flow.
					playBonusIndex = -1;
				}

				yield return null;
			}
			

			yield return StartCoroutine( EndOfWaterFlow( success, inPath )  );
		}

		/// <summary>
		/// Runs once per flow from either routine. On success it fills the moat, banks gems and
		/// saves progress. It then waits 2 s (success), 1 s (failed path) or 0.25 s (no path)
		/// before stopping audio, ending the game and showing the fun-fact popup.
		/// </summary>
		IEnumerator EndOfWaterFlow( bool inSuccess, List<OverflowTile> inPath )
		{
			// if reached end of the path, reward gems and start success animation
			if( inSuccess )
			{
				if ( moatWater.GetComponent<Animation>())
				{
					moatWater.GetComponent<Animation>().Play( "Moat_Fill" );
				}
				if( currentDifficulty == Difficulty.Master )
				{
					// Master multiplies the level's gems by gemsAwardedPerTile and adds only the
					// increase to the total, because the base gems were already added per tile: 12
					// gems at 3 per tile become 36, adding 24.
					int masterBonus = levelGemsEarned;
					levelGemsEarned *= currentDifficultySetting.gemsAwardedPerTile;
					masterBonus = levelGemsEarned - masterBonus;
					totalGemsEarned += masterBonus;

					if( uiManager )
					{
						uiManager.ShowMasterBonusFlashup( masterBonus, waterTrail.transform.position );
					}
				}

                GiveGems(levelGemsEarned);
                SendAchievementUpdate(1, true);
                MiniGameUserData.Overflow.SetGemCount( totalGemsEarned );

				MiniGameUserData.Overflow.SetLevelCount( currentLevel );
                // Finishing the last wrapped level of the difficulty (index 9 when levelCount is
                // 10) marks the difficulty completed.
                int effectiveLevel = GetWrappedEffectiveLevelIndex();
                int levelCount = GetCurrentLevelDifficultyLevelCount();
				if ( effectiveLevel == levelCount - 1 )
				{
					MiniGameUserData.Overflow.SetDifficultyCompleted( currentDifficulty );
				}
			}

			uiManager.HideCloseButton();

			if( inSuccess )
			{
				yield return new WaitForSeconds( 2 );
			}
			else if( inPath.Count > 0 )
			{
				yield return new WaitForSeconds( 1 );
			}
			else
			{
				yield return new WaitForSeconds( 0.25f );
			}

            OverflowAudio.StopOFMusic();
            OverflowAudio.StopWaterLp();
			GameOver(inSuccess? EWinCondition.SUCCESS : EWinCondition.FAILURE);

			OverflowAudio.PlayMgfunfact();
			MiniGamePopupUIManager.PopupResultSingleLevelFunFact();
		}

		public void OnFactsDone()
		{
			bool success = winCondition == EWinCondition.SUCCESS;

			if ( success )
			{
				OverflowAudio.PlayStingerSuccess();
			}
			else
			{
				OverflowAudio.PlayStingerFail();
			}

			uiManager.ShowRoundResults( success );
		}

		void TriggerOpenGate()
		{
			StartCoroutine( OpenGate() );
		}

		IEnumerator OpenGate()
		{
			// Waits 1/(trailSpeed*0.5), i.e. two tile-times: 2 s at trailSpeed 1.
			yield return new WaitForSeconds( 1f / (waterTrail.trailSpeed * 0.5f) );
			shorelineManager.OpenGate();
			
			OverflowAudio.PlayGateOpen();
			OverflowAudio.PlayWaterLp();
		}

        /// <summary>
        /// The result comes only from the current setting's gemsAwardedPerTile, falling back to 1
        /// when no setting is selected.
        /// </summary>
        int GetGemRewardLevel( int inSolutionLength)
		{
			int gemsPerTile = 1;
			if( currentDifficultySetting != null )
			{
				gemsPerTile = currentDifficultySetting.gemsAwardedPerTile;
			}
			return gemsPerTile;
		}

		void AwardTileGems( int inGemsPerTile, Vector3 inSpawnPos )
		{
			AwardGems(inGemsPerTile);
			gemManager.SpawnGem( inSpawnPos );
			OverflowAudio.PlayGemNew();
		}

		public void AwardBonusGems( int inBonusGems )
		{
			AwardGems( inBonusGems );
			// The flashup is placed at the bonus tile, so grid.BonusTile must be set.
			uiManager.ShowBonusGemFlashup( inBonusGems, grid.BonusTile.transform.position );
		}

		void AwardGems( int inGems )
		{
			levelGemsEarned += inGems;
			totalGemsEarned += inGems;
		}

		public void CreateNextLevel()
		{
			SetNextLevel();

			// Music restarts only from the second level on; currentLevel is 0 for the first level
			// after SetDifficultyLevel or GoToLevel(0).
			if ( currentLevel > 0 )
			{
				OverflowAudio.PlayOFMusic();
			}

            // Spreads the difficulty's levels evenly over solution lengths min..max. With min 4,
            // max 8 and levelCount 10 the step is 10/5 = 2, so wrapped index 7 gives 4 + 3 = 7 and
            // index 9 gives 8.
            int difficultyRange = currentDifficultySetting.solutionLengthMax - currentDifficultySetting.solutionLengthMin;
			float solutionStep = (float)currentDifficultySetting.levelCount / (float)( difficultyRange + 1 );

			// Determine the solution length for the level
			_currentLevelSolutionLength = currentDifficultySetting.solutionLengthMin + (int)(GetWrappedEffectiveLevelIndex() / solutionStep);

			int solutionLoopCount = currentDifficultySetting.allowedLoopCount;
			// Random.Range on ints excludes the max, so this picks from extraTilesMin to
			// extraTilesMax - 1.
			int extraTileCount = UnityEngine.Random.Range( currentDifficultySetting.extraTilesMin, currentDifficultySetting.extraTilesMax );

            grid.CreateLevel(_currentLevelSolutionLength, solutionLoopCount, extraTileCount, currentDifficultySetting.decorationProbability, CreateNextLevelDone);
			ResetWater();
			
			levelGemsEarned = 0;

			uiManager.ShowCloseButton();

			if( currentDifficulty != Difficulty.Master )
			{
				uiManager.HideTimer( true );
			}
			
        }

		/// <summary>
		/// In Master this refills the countdown. On the first wrapped level of each cycle, input is
		/// enabled only through ShowMasterHowToPlay.
		/// </summary>
		public void CreateNextLevelDone()
		{
			if ( shorelineManager )
			{
				shorelineManager.SetStartTileLocation( grid.StartTile.col );
				shorelineManager.CloseGate();
			}

			if( currentDifficulty == Difficulty.Master )
			{
				_masterTimer = data.masterLevelTime;
				uiManager.ShowTimer();

				if( GetWrappedEffectiveLevelIndex() == 0 )
				{
					StartCoroutine( ShowMasterHowToPlay() );
				}
				else
				{
					EnableInput();
				}
			}
			else
			{
				EnableInput();
			}
		}

		public void StopLevel()
		{
			// Stops any water, gate or how-to-play coroutine so nothing from the abandoned flow
			// fires later; ResetWater then clears _waterFlowing so StartWater can run again.
			this.StopAllCoroutines();

			DisableInput();

			grid.ResetGrid();
			shorelineManager.CloseGate();
			
			ResetWater();

			levelGemsEarned = 0;

			if( currentDifficulty == Difficulty.Master )
			{
				uiManager.HideTimer( true );
			}

			OverflowAudio.StopWaterLp();

			gemManager.HideGems();

			OverflowAudio.PlayOFMusic();
		}

		public void RestartLevel()
		{
			StopLevel();

			uiManager.ShowCloseButton();

			// Start up timer, if needed
			if( currentDifficulty == Difficulty.Master )
			{
				_masterTimer = data.masterLevelTime;
				uiManager.ShowTimer();
			}

			EnableInput();
		}

		public void SetDifficultyLevel( Difficulty difficulty )
		{
            // Starting one below lets CreateNextLevel's increment land on level 0 at the
            // difficulty's first effective level; e.g. Hard starts at 20 when Easy and Medium have
            // 10 levels each.
            currentLevel = -1;
			_effectiveLevel = GetDifficultyStartLevel( difficulty ) - 1;

			CreateNextLevel();
		}		

		#region Level/Difficulty Getters

		void SetNextLevel()
		{
			// This is counted before advancing: leaving the last wrapped Master level means a full
			// Master cycle is finished, and GetDifficultyLevelText adds the cycles on.
			if ( currentDifficulty == Difficulty.Master )
			{
				int effectiveLevel = GetWrappedEffectiveLevelIndex();
				int levelCount = GetCurrentLevelDifficultyLevelCount();
				if ( effectiveLevel == levelCount - 1 )
				{
					_masterLevelCompleteCount++;
				}
			}

			currentLevel++;
			_effectiveLevel++;

			currentDifficulty = GetDifficultyForLevel( _effectiveLevel );
			// The difficulties array needs one entry per enum value, in enum order.
			currentDifficultySetting = data.difficulties[(int)currentDifficulty];
		}

		// Get the current level of the difficulty (wrapped if mastered)
        int _effectiveLevel = 0;
		OverflowGameManager.Difficulty currentDifficulty = OverflowGameManager.Difficulty.Easy;
		OverflowGameManager.DifficultySettings currentDifficultySetting;
		int _currentLevelSolutionLength = 0;
		
		/// <summary>
		/// Returns the sum of levelCount over every difficulty below inDifficulty, e.g. 10 + 10 =
		/// 20 for Hard.
		/// </summary>
		int GetDifficultyStartLevel( Difficulty inDifficulty )
		{
			int startLevel = 0;

			for( Difficulty d = Difficulty.Easy; d < inDifficulty; d++ )
			{
				startLevel += data.difficulties[(int)d].levelCount;
			}

			return startLevel;
		}
		
		/// <summary>
		/// Walks the cumulative level counts and stops at the first difficulty whose end exceeds
		/// inLevel. Master's own count is never checked, so every level past Expert is Master. With
		/// four counts of 10, level 25 is Hard and level 45 is Master.
		/// </summary>
		Difficulty GetDifficultyForLevel( int inLevel )
		{
			int levelCount = 0;

			Difficulty difficulty;
			for( difficulty = Difficulty.Easy; difficulty < Difficulty.Master; difficulty++ )
			{
				levelCount += data.difficulties[(int)difficulty].levelCount;

				if( inLevel < levelCount )
				{
					break;
				}
			}

			return difficulty;
		}

		public int GetWrappedEffectiveLevelIndex()
		{
			if ( currentDifficultySetting == null )
			{
				return 0;
			}
			int diffStartLevel = GetDifficultyStartLevel( currentDifficulty );
			// Gives the position within the current difficulty, wrapped by its levelCount; only
			// Master exceeds the count, e.g. Master starting at 40 with 5 levels maps effective
			// level 47 to 2.
			return ( _effectiveLevel - diffStartLevel ) % currentDifficultySetting.levelCount;
		}

		#endregion

		
		void ResetWater()
		{
			_waterFlowing = false;
			waterTrail.ClearTrail();
			waterTrail.gameObject.SetActive( false );
			if( moatWater.GetComponent<Animation>() )
			{
				moatWater.GetComponent<Animation>().Play( "Moat_Idle" );
			}
		}

		bool inputEnabled
		{
			get { return eventCamera.enabled; }
		}

		void EnableInput()
		{
			if( eventCamera )
			{
				eventCamera.enabled = true;
			}
			uiManager.waterStartButton.isEnabled = true;
		}

		void DisableInput()
		{
			if( eventCamera )
			{
				eventCamera.enabled = false;
			}
			uiManager.waterStartButton.isEnabled = false;
		}

		public void GoToLevel( int inEffectiveLevel )
		{
			// Both counters are set one below the target so CreateNextLevel's increment lands on
			// it.
			currentLevel = inEffectiveLevel - 1;
			_effectiveLevel = inEffectiveLevel - 1;

			CreateNextLevel();

			if( uiManager )
			{
				uiManager.HideDifficultiesScreen();
			}
		}

		public int GetCurrentEffectiveLevel()
		{
			return _effectiveLevel;
		}

		public Difficulty GetCurrentLevelDifficulty()
		{
			return currentDifficulty;
		}

		public int GetCurrentLevelSolutionLength()
		{
			return _currentLevelSolutionLength;
		}

		public int GetCurrentLevelDifficultyLevelCount()
		{
			return currentDifficultySetting.levelCount;
		}
		
		bool _waterFlowing = false;
		float _originalWaterHeight;

		float _masterTimer = 0f;
		int _masterLevelCompleteCount = 0;

		IEnumerator ShowMasterHowToPlay()
		{
			yield return null;

			EnableInput();
		}

		public string GetDifficultyText()
		{
            if (LocalizationChartData.instance == null)
            {
                return string.Empty;
            }

            string locID = string.Empty;
			switch ( currentDifficulty )
			{
			case Difficulty.Easy:
				locID = "17643";
				break;
			case Difficulty.Medium:
				locID = "17641";
				break;
			case Difficulty.Hard:
				locID = "17642";
				break;
			case Difficulty.Expert:
				locID = "17644";
				break;
			case Difficulty.Master:
				locID = "34187";
				break;
			}

            return LocalizationChartData.GetString(locID);
		}

		public string GetDifficultyLevelText()
		{
			int levelID = GetWrappedEffectiveLevelIndex();
			if( currentDifficulty == Difficulty.Master )
			{
				// Master numbering continues across cycles: wrapped index 2, one completed cycle
				// and 5 levels give 2 + 5 + 1 = 8.
				levelID += _masterLevelCompleteCount * currentDifficultySetting.levelCount;
			}
			levelID++;
			return levelID.ToString();
		}
    }
}
