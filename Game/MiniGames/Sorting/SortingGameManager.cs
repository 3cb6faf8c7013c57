/*
 * Runs the sorting game's wave loop. BeginGame resets the counters and sets up wave 0. While a
 * wave runs, MUpdate reapplies the wave's conveyor speeds and switches spawners on as their start
 * times pass. Matches count toward the wave goal; reaching the goal starts a coroutine that stops
 * belts and spawners, clears pooled items, awards gems, shows the results and sets up the next
 * wave. Reaching maxMismatches misses ends the game instead. The flags _betweenWaves and
 * _gameStarted stop scoring and updates during these transitions.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.Sorting
{
    public class SortingGameManager : MiniGameBase<SortingGameManager, SortingData>
    {
        public Camera gameCamera;
        public SortingUIManager uiManager;
        public MinigamePhysicsInteractor inputManager;
        public GameObjectPoolManager poolManager;
        public Transform sortingItemParent;
        public WaveInfo[] waves;

        /// <summary>
        /// This is the number of misses allowed per wave. SetupWave resets the miss counter, so
        /// hearts refill at the start of each wave.
        /// </summary>
        [Space(8)]
        public int maxMismatches = 3;
        
        [Header("Waves")]
        public float timeBetweenWaves = 2;
        /// <summary>
        /// Extra matches added to the goal for each wave index beyond the last defined wave.
        /// </summary>
        public int additionalWaveGoal = 10;

        [Header("Conveyor & Spawner Scene Objects")]
        public SortingItemSpawner[] spawners;
        public ConveyorBelt[] conveyors;

        /// <summary>
        /// A zero-based wave index that may exceed the last index of waves; past the end, the last
        /// wave's settings repeat.
        /// </summary>
        private int _currentWave;
        private float _waveTimer;
        private int _waveMatchGoal;
        private int _sortingMatches;
        private int _sortingMismatches;

        private bool _gameStarted;
        private bool _betweenWaves;
        private int _overallGemsAwarded;

        [MGConsoleField]
        private bool _godMode;


        /// <summary>
        /// The index is clamped, so with 3 waves and _currentWave at 5 this returns waves[2].
        /// </summary>
        public WaveInfo CurrentWave
        {
            get { return waves[Mathf.Clamp(_currentWave, 0, waves.Length - 1)]; }
        }


        /// <summary>
        /// Belts stay stopped and input stays off until BeginGame runs.
        /// </summary>
        public override void MStart()
        {
            base.MStart();
            SetConveyorSpeeds(0f);
            DisableInput();
        }

        protected override void StartGame()
        {
            base.StartGame();
            if (uiManager)
            {
                uiManager.SetupFlashupPool();
                uiManager.ShowHowToPlay();
            }
        }

        /// <summary>
        /// Gems awarded are accumulated across every wave of a run, so they are reset only here.
        /// </summary>
        public void BeginGame()
        {
            _overallGemsAwarded = 0;
            _sortingMismatches = 0;
            _currentWave = 0;
            SetupWave(_currentWave);
            EnableInput();
            _gameStarted = true;
            _betweenWaves = false;

            SortingAudio.PlayMainMusic();
        }

        public override void MUpdate()
        {
            base.MUpdate();
            if (_gameStarted && CurrentWave != null && !_betweenWaves)
            {
                // Speeds are pushed every frame while a wave runs, so changes to conveyor settings
                // during a wave take effect at once.
                SetConveyorSpeeds(CurrentWave);
                _waveTimer += Time.deltaTime;
                UpdateSpawners(CurrentWave, _waveTimer);
            }
        }

        private void SetupWave(int inWaveIndex)
        {
            // With 3 waves, index 4 clamps to 2, which adds (4 − 2) × 10 = 20 to
            // waves[2].matchGoal when additionalWaveGoal is 10.
            int index = Mathf.Clamp(inWaveIndex, 0, waves.Length - 1);
            WaveInfo wave = waves[index];
            if (wave == null)
                return;

            int additionalWaveMatchGoal = 0;
            if (inWaveIndex > index)
                additionalWaveMatchGoal = (inWaveIndex - index) * additionalWaveGoal;

            _waveTimer = 0f;
            _waveMatchGoal = wave.matchGoal + additionalWaveMatchGoal;
            _sortingMatches = 0;
            _sortingMismatches = 0;

            SetConveyorSpeeds(wave);
            UpdateSpawners(wave, 0f);
            UpdateWaveCountUI();
            UpdateMatchCountUI();
            UpdateMissCountUI();

            // PlayStartConveyors plays the conveyor start sound and starts the conveyor loop.
            SortingAudio.PlayStartConveyors();
        }

        /// <summary>
        /// A conveyor's position enum value is used as its index into conveyors, so that array must
        /// be ordered Top, Middle, Bottom. Conveyors that the wave does not list keep their current
        /// speed.
        /// </summary>
        private void SetConveyorSpeeds(WaveInfo wave)
        {
            if (wave == null)
                return;

            for (int i = 0; i < wave.conveyors.Length; i++)
            {
                ConveyorBelt conveyor = conveyors[(int) wave.conveyors[i].position];
                if (conveyor)
                {
                    conveyor.conveyorSpeed = wave.conveyors[i].speed;
                }
            }
        }

        /// <summary>
        /// Sets every belt, not only those used by a wave.
        /// </summary>
        private void SetConveyorSpeeds(float inSpeed)
        {
            for (int i = 0; i < conveyors.Length; i++)
            {
                conveyors[i].conveyorSpeed = inSpeed;
            }
        }

        /// <summary>
        /// A negative spawnStartTime keeps that spawner off for the whole wave. Otherwise the
        /// spawner switches on once waveTime reaches its start time, and switches off if its start
        /// time is still ahead. Spawners that the wave does not list are left as they are, which is
        /// off after EndWave.
        /// </summary>
        private void UpdateSpawners(WaveInfo wave, float waveTime)
        {
            if (wave == null)
                return;

            for (int i = 0; i < wave.conveyors.Length; i++)
            {
                SortingItemSpawner spawner = spawners[(int)wave.conveyors[i].position];
                if (spawner != null)
                {
                    spawner.badItemChance = wave.phantomItemSpawnChance;
                    spawner.spawnInterval = wave.conveyors[i].spawnInterval;
                    spawner.spawnItemParent = sortingItemParent;
                    
                    // Update spawner enabled state if appropriate for wave
                    float spawnTime = wave.conveyors[i].spawnStartTime;
                    if (spawnTime >= 0)
                    {
                        if (!spawner.enabled && spawnTime <= waveTime)
                        {
                            spawner.enabled = true;
                        }
                        else if (spawner.enabled && spawnTime > waveTime)
                        {
                            spawner.enabled = false;
                        }
                    }
                    else
                    {
                        spawner.enabled = false;
                    }
                }
            }
        }

        private void UpdateMatchCountUI()
        {
            if (uiManager)
            {
                uiManager.SetMatchCount(_sortingMatches, _waveMatchGoal);
            }
        }

        private void UpdateMissCountUI()
        {
            if (uiManager)
            {
                uiManager.SetMissCount(_sortingMismatches);
            }
        }

        private void UpdateWaveCountUI()
        {
            if (uiManager)
            {
                uiManager.SetWaveCount(_currentWave + 1);
            }
        }

        private void ShowMatchFlashup(Vector3 inWorldPos)
        {
            if (uiManager)
            {
                uiManager.ShowMatchFlashup(inWorldPos);
            }
        }
        
        private void ShowMissFlashup(Vector3 inWorldPos)
        {
            if (uiManager)
            {
                uiManager.ShowMissFlashup(inWorldPos);
            }
        }

        /// <summary>
        /// Matches are ignored between waves and once the miss limit has been reached.
        /// </summary>
        public void OnSortingMatch(Vector3 inMatchPosition)
        {
            if (_betweenWaves || _sortingMismatches >= maxMismatches)
                return;

            _sortingMatches++;
            SortingAudio.PlayItemMatch();
            UpdateMatchCountUI();

            ShowMatchFlashup(inMatchPosition);

            // When all items are sorted, wave is complete
            if (_sortingMatches >= _waveMatchGoal)
            {
                // WaitAndSetupNextWave sets _betweenWaves before its first yield, so any later
                // matches in this frame are ignored.
                OnWaveComplete();
            }
        }

        /// <summary>
        /// Console command. The loop stops scoring once the goal is hit, because completing the
        /// wave sets _betweenWaves at once.
        /// </summary>
        [MGConsoleCommand]
        private void GivePoints(int inNumPoints)
        {
            for (int i = 0; i < inNumPoints; i++)
            {
                if (!_betweenWaves)
                {
                    OnSortingMatch(Vector3.zero);
                }
            }
        }
        /// <summary>
        /// Console command. It brings matches to one short of the goal and then adds three misses;
        /// with maxMismatches at 3 the third miss starts EndGame, so the final match is ignored.
        /// </summary>
        [MGConsoleCommand("DoBug6079")]
        private void DoBug6079()
        {
            GivePoints(_waveMatchGoal - _sortingMatches - 1);
            
            OnSortingMismatch(Vector3.zero);
            OnSortingMismatch(Vector3.zero);
            OnSortingMismatch(Vector3.zero);
            OnSortingMatch(Vector3.zero);
        }

        /// <summary>
        /// Misses are ignored between waves, before the game starts, and once the goal is reached,
        /// so a completed wave can no longer be lost.
        /// </summary>
        public void OnSortingMismatch(Vector3 inMismatchPosition)
        {
            if (_betweenWaves || !_gameStarted || _sortingMatches >= _waveMatchGoal)
                return;

            _sortingMismatches++;
            UpdateMissCountUI();
            
            ShowMissFlashup(inMismatchPosition);
            SortingAudio.PlayItemMiss();

            if (_sortingMismatches >= maxMismatches)
                StartCoroutine(EndGame());
        }

        /// <summary>
        /// The wave index is incremented before the coroutine runs, so inside it _currentWave − 1
        /// refers to the wave just finished.
        /// </summary>
        public void OnWaveComplete()
        {
            _currentWave++;
            StartCoroutine(WaitAndSetupNextWave(_currentWave));
        }

        private void RemoveAllSortingItems()
        {
            if (poolManager)
            {
                poolManager.ResetAllPools();
            }
        }

        private void EnableInput()
        {
            if (inputManager)
            {
                inputManager.enabled = true;
            }
        }

        private void DisableInput()
        {
            if (inputManager)
            {
                inputManager.enabled = false;
            }
        }

        IEnumerator WaitAndSetupNextWave(int inWaveIndex)
        {
            _betweenWaves = true;
            DisableInput();
            yield return StartCoroutine(EndWave());
            // Misses are reset only in SetupWave, which runs later, so this counts the hearts left
            // in the finished wave.
            int heartsLeft = maxMismatches - _sortingMismatches;

            int bonusGems = 0;
            MiniGameBalanceDef bonusDef = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28802", true);
            if (bonusDef != null)
            {
                // The balance entry's Int is a gem bonus per remaining heart: an Int of 5 with 2
                // hearts left gives 10. Without the entry there is no bonus.
                bonusGems = bonusDef.Int * heartsLeft;
            }

            int totalGems = bonusGems;
            MiniGameBalanceDef gemsPerItemDef = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28801", true);
            if (gemsPerItemDef != null)
            {
                // Per-match gems are rounded once over the whole wave: a Float of 0.4 with 7
                // matches gives 2.8, which rounds to 3.
                totalGems += Mathf.RoundToInt(gemsPerItemDef.Float * _sortingMatches);
            }
            GiveGems(totalGems);
            _overallGemsAwarded += totalGems;

            // The bound check keeps _currentWave − 1 inside waves, so waves beyond the last
            // defined one never grant a reward.
            if (_currentWave <= waves.Length && waves[_currentWave-1].givesReward)
                MiniGameUserData.SortingGame.SetPrizeLevelCompleted(waves[_currentWave - 1].rewardBit);

            if (uiManager)
            {
                // The next wave waits for the results screen coroutine to finish.
                yield return StartCoroutine(uiManager.ShowWaveResultsAndWait(heartsLeft, bonusGems, totalGems));
            }

            SortingAudio.PlayMainMusic();
            yield return new WaitForSeconds(1f);
            // Input stays off and _betweenWaves stays true until the new wave is fully set up.
            SetupWave(inWaveIndex);
            EnableInput();
            _betweenWaves = false;
        }

        /// <summary>
        /// Spawners and belts stop, and the stop sounds play. Items stay visible for
        /// timeBetweenWaves seconds before the pool reset clears them. Input is left unchanged
        /// here.
        /// </summary>
        IEnumerator EndWave()
        {
            for (int i = 0; i < spawners.Length; i++)
            {
                spawners[i].enabled = false;
            }
            SetConveyorSpeeds(0f);
            
            SortingAudio.PlayStopConveyors();
            SortingAudio.StopMainMusic();

            yield return new WaitForSeconds(timeBetweenWaves);

            RemoveAllSortingItems();
        }
        /// <summary>
        /// _gameStarted is cleared first so that further misses are ignored while the wave winds
        /// down. Only per-match gems are awarded here, with no heart bonus. The end screen shows
        /// the total for the whole run.
        /// </summary>
        public IEnumerator EndGame()
        {
            _gameStarted = false;
            DisableInput();
            yield return StartCoroutine(EndWave());
            int gems = 0;
            
            MiniGameBalanceDef gemsPerItemDef = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28801", true);
            if (gemsPerItemDef != null)
            {
                gems += Mathf.RoundToInt(gemsPerItemDef.Float * _sortingMatches);
            }
            GiveGems(gems);
            _overallGemsAwarded += gems;

            if (uiManager)
            {
                uiManager.ShowEndGameScreen(_overallGemsAwarded);
            }
        }

        public override void OnGamePaused()
        {
            base.OnGamePaused();
            // Only the conveyor loop is paused. Input is re-enabled on unpause even if it was
            // disabled between waves.
            DisableInput();
            SortingAudio.PauseConveyors();
        }

        public override void OnGameUnPaused()
        {
            base.OnGameUnPaused();
            EnableInput();
            SortingAudio.ResumeConveyors();
        }
        
        /// <summary>
        /// spawnStartTime is measured in seconds from the start of the wave; a negative value keeps
        /// the spawner off. spawnInterval and speed are copied to the spawner and belt at that
        /// position.
        /// </summary>
        [System.Serializable]
        public class ConveyorInfo
        {
            public ConveyorPosition position;
            public float speed;
            public float spawnStartTime;
            public float spawnInterval;
        }

        [System.Serializable]
        public class WaveInfo
        {
            public int matchGoal;
            /// <summary>
            /// Passed to each spawner in the wave as badItemChance.
            /// </summary>
            public float phantomItemSpawnChance = 0.25f;
            public ConveyorInfo[] conveyors;
            public bool givesReward;
            /// <summary>
            /// Passed to SetPrizeLevelCompleted when givesReward is set and the wave is completed.
            /// </summary>
            public int rewardBit;
        }

        /// <summary>
        /// These values index both the spawners and the conveyors arrays.
        /// </summary>
        public enum ConveyorPosition
        {
            Top = 0,
            Middle = 1,
            Bottom = 2
        }
    }
}
