/*
 * Spawns PopN balloons from three coroutines (good, bad and bonus), and each coroutine reads its
 * own pre-built sequence of seeded random values. Two managers given the same seed produce the
 * same order of prefabs, rotations, IDs, spawn points and delays. Good balloons come in
 * yellow/purple pairs with consecutive IDs and are skipped when the game reports their ID as
 * already network-popped. SetSeed must run before StartBalloons because it allocates the random
 * arrays and resets the ID counters. StartBalloons copies the spawn point arrays into working
 * arrays that the GetNextSpawnPoint methods reorder in place, and StopBalloons ends all spawning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.PopN
{
    public class BalloonManager : MonoBehaviour
    {
        /// <summary>
        /// Prefab pools: SpawnBalloons spawns one yellow and one purple per cycle, SpawnBadBalloons
        /// uses the negative ones and BonusBalloons the positive ones. A prefab is chosen by
        /// scaling a random value by the array length, e.g. 3 prefabs and 0.5 give index 1.
        /// </summary>
        public GameObject[] yellowBalloons;
        public GameObject[] purpleBalloons;
		public GameObject[] positiveBalloons;
		public GameObject[] negativeBalloons;

        /// <summary>
        /// Good balloons alternate between spawnPoints and spawnPoints2, switching after each full
        /// pass. Bad and bonus balloons have their own lists. Only the shuffled copies are
        /// reordered, never these arrays.
        /// </summary>
        public Transform[] spawnPoints;
        public Transform[] spawnPoints2;
        public Transform[] spawnPointsBad;
		public Transform[] spawnPointsBonus;

        public Vector3 spawnValues;

        /// <summary>
        /// Handed unchanged to every spawned BalloonMover through Setup.
        /// </summary>
        public BalloonInfo balloonInfo;

        /// <summary>
        /// Loop condition for all three spawn coroutines; cleared by Start and StopBalloons.
        /// </summary>
        public bool balloonsActive;

        /// <summary>
        /// SetSeed fills each array with 100 values from UnityEngine.Random.value, so every value
        /// is between 0 and 1. After 100 reads a stream starts over from its first value.
        /// </summary>
        float[] _randomGeneratorGood;              // sequence of random values for good balloons
        float[] _randomGeneratorBad;               // sequence of random values for bad balloons
        float[] _randomGeneratorBonus;             // sequence of random values for bonus balloons

        int _randomGeneratorIndexGood = 0;         // index into arrays above
        int _randomGeneratorIndexBad = 0;          // index into arrays above
        int _randomGeneratorIndexBonus = 0;        // index into arrays above

        /// <summary>
        /// SetSeed starts good IDs at 0, bad at 20000 and bonus at 40000, so the three kinds draw
        /// from separate number ranges.
        /// </summary>
        int _balloonID_Good = 0;
        /// <summary>
        /// Used only by GetNextSpawnPoint. The counter counts picks within the current pass,
        /// starting at 1, and the toggle (0 or 1) selects which good spawn list is in use.
        /// </summary>
        int _balloonID_GoodCounter = 0;
        int _balloonID_GoodToggle = 0;
        int _balloonID_Bad;
        int _balloonID_Bonus;

        Transform[] shuffledSpawnPoints;
        Transform[] shuffledSpawnPoints2;
        Transform[] shuffledSpawnPointsBad;
		Transform[] shuffledSpawnPointsBonus;

		PopNGameManager game;

        /// <summary>
        /// Serializable so Unity can edit it in the inspector. BalloonMover reads the frequency,
        /// magnitude and timing offset to compute its sideways sway.
        /// </summary>
        [Serializable]
        public class BalloonInfo
        {
            public float balloonFrequency;
            public float balloonMagnitude;
            public float balloonTimingOffset;

            public int scoreValue;
            public int scoreValueBonus;
            public int scoreValueBad;
        }

        void Start()
        {
            balloonsActive = false;
        }

        /// <summary>
        /// Resets every ID counter, pick counter and stream index. It then seeds Unity's global
        /// generator and draws 300 values interleaved good, bad, bonus.
        /// </summary>
        public void SetSeed(int inSeed)
        {
            _balloonID_Good = 0;
            _balloonID_GoodCounter = 1;
            _balloonID_GoodToggle = 0;
            _balloonID_Bad = 20000;
            _balloonID_Bonus = 40000;

            // The values are drawn right after seeding, so the contents of the three arrays depend
            // only on inSeed.
            UnityEngine.Random.InitState(inSeed);

            _randomGeneratorIndexGood = 0;
            _randomGeneratorIndexBad = 0;
            _randomGeneratorIndexBonus = 0;

            int numberOfRandomValues = 100;
            _randomGeneratorGood = new float[numberOfRandomValues];
            _randomGeneratorBad = new float[numberOfRandomValues];
            _randomGeneratorBonus = new float[numberOfRandomValues];
            // Interleaved draws: changing the count or the fill order changes all three sequences,
            // not just one.
            for (int i = 0; i < numberOfRandomValues; ++i)
            {
                _randomGeneratorGood[i] = UnityEngine.Random.value;
                _randomGeneratorBad[i] = UnityEngine.Random.value;
                _randomGeneratorBonus[i] = UnityEngine.Random.value;
            }
        }

        /// <summary>
        /// StopAllCoroutines also ends coroutines that are partway through a wait. Balloons already
        /// spawned stay in the scene.
        /// </summary>
        public void StopBalloons()
        {
            balloonsActive = false;
            StopAllCoroutines();
        }

        public void StartBalloons()
        {
			game = PopNGameManager.instance;
			balloonsActive = true;

            shuffledSpawnPoints = new Transform[spawnPoints.Length];
            shuffledSpawnPoints2 = new Transform[spawnPoints2.Length];
            shuffledSpawnPointsBad = new Transform[spawnPointsBad.Length];
			shuffledSpawnPointsBonus = new Transform[spawnPointsBonus.Length];

            for (int i = 0; i < spawnPoints.Length; ++i)
                shuffledSpawnPoints.SetValue(spawnPoints[i], i);
            for (int i = 0; i < spawnPoints2.Length; ++i)
                shuffledSpawnPoints2.SetValue(spawnPoints2[i], i);
            for (int i = 0; i < spawnPointsBad.Length; ++i)
                shuffledSpawnPointsBad.SetValue(spawnPointsBad[i], i);
			for (int i = 0; i < spawnPointsBonus.Length; ++i)
				shuffledSpawnPointsBonus.SetValue(spawnPointsBonus[i], i);

            // Stops any spawners left from an earlier start, so a repeated call does not run two
            // copies that consume the same random streams.
            StopAllCoroutines();
            StartCoroutine(SpawnBadBalloons());
            StartCoroutine(SpawnBalloons());
			StartCoroutine(BonusBalloons());
        }

        /// <summary>
        /// Returns the value at the stream's index and advances it, wrapping to 0 at the array
        /// length. Any type other than Good or Bad reads the bonus stream.
        /// </summary>
        public float GetNextBalloonRandomValue(BalloonRandomType inType)
        {
            float value;
            switch(inType)
            {
                case BalloonRandomType.Good:
                    value = _randomGeneratorGood[_randomGeneratorIndexGood++];
                    if (_randomGeneratorIndexGood >= _randomGeneratorGood.Length)
                        _randomGeneratorIndexGood = 0;
                    break;

                case BalloonRandomType.Bad:
                    value = _randomGeneratorBad[_randomGeneratorIndexBad++];
                    if (_randomGeneratorIndexBad >= _randomGeneratorBad.Length)
                        _randomGeneratorIndexBad = 0;
                    break;

                default:
                    value = _randomGeneratorBonus[_randomGeneratorIndexBonus++];
                    if (_randomGeneratorIndexBonus >= _randomGeneratorBonus.Length)
                        _randomGeneratorIndexBonus = 0;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Picks without repeats within a pass over the current list. The pick range shrinks by one
        /// on each call, and the chosen point is swapped to just past the new range.
        /// </summary>
        public Vector3 GetNextSpawnPoint(float inRandomValue)
        {
            Transform[] spawnPointList;
            if (_balloonID_GoodToggle == 0)
                spawnPointList = shuffledSpawnPoints;
            else
                spawnPointList = shuffledSpawnPoints2;

            // Example: with 5 points and the counter at 1, swapIndex is 3 and a value of 0.6 gives
            // index 1. Slot 1 is then swapped with slot 3, so the next call picks from indices
            // 0..2. With a value of exactly 1.0, randomIndex equals swapIndex, which is still in
            // range.
            int swapIndex = spawnPointList.Length - _balloonID_GoodCounter - 1;
            int randomIndex = (int)(inRandomValue * swapIndex);

            Transform point = spawnPointList[randomIndex];

            //do the swap
            _balloonID_GoodCounter++;
            // End of a pass: the counter restarts at 1 and the other good spawn list becomes
            // active for the next call.
            if (_balloonID_GoodCounter >= spawnPointList.Length)
            {
                _balloonID_GoodCounter = 1;
                _balloonID_GoodToggle += 1;
                if(_balloonID_GoodToggle > 1)
                {
                    _balloonID_GoodToggle = 0;
                }
                 
                // On a full pass swapIndex was 0 on this call, so randomIndex is also 0, and these
                // two writes leave the list as it was.
                spawnPointList[randomIndex] = spawnPointList[spawnPointList.Length - 1];
                spawnPointList[swapIndex] = point;
            }
            else
            {
                spawnPointList[randomIndex] = spawnPointList[swapIndex];
                spawnPointList[swapIndex] = point;
            }

            return point.position;
        }

        /// <summary>
        /// The index runs from 0 to Length-2, except for a value of exactly 1.0. The chosen point
        /// moves to the last slot, so the next call will not repeat it. Example: 4 points and 0.5
        /// give index 1, which is then swapped with slot 3.
        /// </summary>
        public Vector3 GetNextSpawnPointBad()
        {
            int randomIndexBad = (int)(GetNextBalloonRandomValue(BalloonRandomType.Bad) * (shuffledSpawnPointsBad.Length -1));
            Transform point = shuffledSpawnPointsBad[randomIndexBad];

            shuffledSpawnPointsBad[randomIndexBad] = shuffledSpawnPointsBad[shuffledSpawnPointsBad.Length - 1];
            shuffledSpawnPointsBad[shuffledSpawnPointsBad.Length - 1] = point;
            return point.position;
        }

		/// <summary>
		/// Same pick-and-move-to-end scheme as GetNextSpawnPointBad, but it reads the bonus random
		/// stream.
		/// </summary>
		public Vector3 GetNextSpawnPointBonus()
		{
			int index = (int)(GetNextBalloonRandomValue(BalloonRandomType.Bonus) * (shuffledSpawnPointsBonus.Length - 1));
			Transform point = shuffledSpawnPointsBonus[index];
			
			shuffledSpawnPointsBonus[index] = shuffledSpawnPointsBonus[shuffledSpawnPointsBonus.Length - 1];
			shuffledSpawnPointsBonus[shuffledSpawnPointsBonus.Length - 1] = point;
			return point.position;
		}

        /// <summary>
        /// Good-balloon loop. The delay between pairs defaults to 0.5–2 s, and balance chart
        /// entries override it when they exist.
        /// </summary>
        IEnumerator SpawnBalloons()
        {
			float spawnMin = 0.5f;
			float spawnMax = 2.0f;

			MiniGameBalanceDef def = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28775", true);
			if (def != null)
			{
				spawnMax = def.Float;
			}
			def = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28773", true);
			if (def != null)
			{
				spawnMin = def.Float;
			}
            while (balloonsActive == true)
            {
                // Yaw within ±20 degrees, e.g. a value of 0.25 gives -20 + 10 = -10 degrees. Both
                // balloons of the pair share this rotation.
                Quaternion spawnRotation = Quaternion.Euler(new Vector3(0.0f, -20.0f + GetNextBalloonRandomValue(BalloonRandomType.Good) * 40.0f, 0));

                // Both IDs are reserved even if a balloon is skipped, so the ID numbering stays
                // the same whatever the network has popped.
                int balloonID1 = _balloonID_Good++;
                int balloonID2 = _balloonID_Good++;

                // Three values are read per balloon before the NetworkPopped check, so skipping a
                // balloon does not change which stream values later balloons get.
                float rnd1 = GetNextBalloonRandomValue(BalloonRandomType.Good);
                float rnd2 = GetNextBalloonRandomValue(BalloonRandomType.Good);
                float rnd3 = GetNextBalloonRandomValue(BalloonRandomType.Good);
                if(!game.NetworkPopped(balloonID1))
                {
                    GameObject balloon = yellowBalloons[(int)(rnd1 * yellowBalloons.Length)];
                    GameObject balloonMover = (GameObject)SharedUtils.Instance(balloon, GetNextSpawnPoint(rnd2), spawnRotation);
                    BalloonMover mover = balloonMover.GetComponent<BalloonMover>();
					mover.Setup(balloonInfo, balloonID1, rnd3);
                }

                rnd1 = GetNextBalloonRandomValue(BalloonRandomType.Good);
                rnd2 = GetNextBalloonRandomValue(BalloonRandomType.Good);
                rnd3 = GetNextBalloonRandomValue(BalloonRandomType.Good);
                if (!game.NetworkPopped(balloonID2))
                {
                    GameObject balloon = purpleBalloons[(int)(rnd1 * purpleBalloons.Length)];
                    GameObject balloonMover = (GameObject)SharedUtils.Instance(balloon, GetNextSpawnPoint(rnd2), spawnRotation);
                    BalloonMover mover = balloonMover.GetComponent<BalloonMover>();
					mover.Setup(balloonInfo, balloonID2, rnd3);
                }

                // Delay is spawnMin + r × (spawnMax − spawnMin). With the defaults and r = 0.4
                // that is 0.5 + 0.6 = 1.1 s.
                yield return new WaitForSeconds(spawnMin + GetNextBalloonRandomValue(BalloonRandomType.Good) * (spawnMax - spawnMin));
            }
        }

        /// <summary>
        /// Bad-balloon loop with a default gap of 8–15 s. It waits before spawning, so the first
        /// bad balloon appears only after one delay. Each balloon reads five values from the bad
        /// stream.
        /// </summary>
        IEnumerator SpawnBadBalloons()
        {
			float spawnMin = 8.0f;
			float spawnMax = 15.0f;

			MiniGameBalanceDef def = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28778", true);
			if (def != null)
			{
				spawnMax = def.Float;
			}
			def = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28780", true);
			if (def != null)
			{
				spawnMin = def.Float;
			}
			while (balloonsActive == true)
            {
                yield return new WaitForSeconds(spawnMin + GetNextBalloonRandomValue(BalloonRandomType.Bad) * (spawnMax - spawnMin));
                Quaternion spawnRotation = Quaternion.Euler(new Vector3(0.0f, -20.0f + GetNextBalloonRandomValue(BalloonRandomType.Bad) * 40.0f, 0));
                GameObject balloonPrefab = negativeBalloons[(int)(GetNextBalloonRandomValue(BalloonRandomType.Bad) * negativeBalloons.Length)];
                GameObject balloonMover = (GameObject)SharedUtils.Instance(balloonPrefab, GetNextSpawnPointBad(), spawnRotation);
                BalloonMover mover = balloonMover.GetComponent<BalloonMover>();
                mover.Setup(balloonInfo, _balloonID_Bad++, GetNextBalloonRandomValue(BalloonRandomType.Bad));
            }
        }

		/// <summary>
		/// Bonus-balloon loop with a default gap of 10–15 s. It also waits first, and its IDs
		/// continue upward from 40000.
		/// </summary>
		IEnumerator BonusBalloons()
		{
			float spawnMin = 10.0f;
			float spawnMax = 15.0f;

			MiniGameBalanceDef def = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28779", true);
			if (def != null)
			{
				spawnMax = def.Float;
			}
			def = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("28777", true);
			if (def != null)
			{
				spawnMin = def.Float;
			}

			while (balloonsActive == true)
			{
				yield return new WaitForSeconds(spawnMin + GetNextBalloonRandomValue(BalloonRandomType.Bonus) * (spawnMax - spawnMin));
				Quaternion spawnRotation = Quaternion.Euler(new Vector3(0.0f, -20.0f + GetNextBalloonRandomValue(BalloonRandomType.Bonus) * 40.0f, 0));
				GameObject balloonPrefab = positiveBalloons[(int)(GetNextBalloonRandomValue(BalloonRandomType.Bonus) * positiveBalloons.Length)];
                GameObject balloonMover = (GameObject)SharedUtils.Instance(balloonPrefab, GetNextSpawnPointBonus(), spawnRotation);
				BalloonMover mover = balloonMover.GetComponent<BalloonMover>();
				mover.Setup(balloonInfo, _balloonID_Bonus++, GetNextBalloonRandomValue(BalloonRandomType.Bonus));
			}
		}
    }
}
