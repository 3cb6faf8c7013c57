/*
 * Loads one level prefab at a time from levelList as a child of this object and switches the sky
 * backdrop to match. It keeps session-best times and star counts in arrays and merges them with
 * the values MiniGameUserData stores. Star ratings come from per-level time thresholds in the
 * balance chart. Start must run before any best-value query, because it allocates the arrays those
 * queries index. SetBestLevelValues updates the session bests, reports how many levels have three
 * stars, and saves to user data only when something improved.
 */
using MiniGames.PhantomBlast;
using System;
using UnityEngine;

namespace MiniGames.PhantomBlast {
public class PhantomBlastLevelManager : MonoBehaviour {
    public GameObject[] levelList;

    public PhantomBlastLevel currentLevel { get; protected set; }
    public int leveCount { get { return levelList.Length; } }
    /// <summary>
    /// Returns -1 only when the current index is negative; otherwise it gives the merged best for
    /// the current level.
    /// </summary>
    public int currentLevelBestTime { get { return _currentLevelIndex >= 0 ? GetBestTime(_currentLevelIndex) : -1; } }
    public int currentLevelStarsEarned { get { return _currentLevelIndex >= 0 ? GetEarnedStarCount(_currentLevelIndex) : -1; } }
    /// <summary>
    /// Falls back to this manager's transform while no level is loaded.
    /// </summary>
    public Transform levelStart { get { return currentLevel ? currentLevel.startPosition : transform; } }

    int _currentLevelIndex;
    int[] _bestTimes;
    int[] _bestStarsEarned;

    PhantomBlastGameManager _game;

    public void Start() {
        _game = PhantomBlastGameManager.instance;
        _bestTimes = new int[levelList.Length];
        _bestStarsEarned = new int[levelList.Length];
    }
    
    public void LoadLevel(int index) {
        if (currentLevel != null) {
            // Destroy takes effect at the end of the frame, so the old and new level briefly exist
            // together.
            Destroy(currentLevel.gameObject);
        }

        // Out-of-range indexes are clamped: with 5 levels, 7 loads level 4 and -2 loads level 0.
        _currentLevelIndex = Mathf.Clamp(index, 0, levelList.Length - 1);
        GameObject levelGO = (GameObject)Instantiate(levelList[_currentLevelIndex]);
        if (levelGO) {
            levelGO.transform.position = Vector3.zero;
            levelGO.name = levelList[_currentLevelIndex].name;
        }

        // The prefab root must carry PhantomBlastLevel, or the next line fails.
        currentLevel = levelGO.GetComponent<PhantomBlastLevel>();
        currentLevel.transform.parent = transform;

        if (_game && _game.skyBackdropSwitcher) {
            _game.skyBackdropSwitcher.SwitchBackdrops(currentLevel.backdropForLevel);
        }
    }

    /// <summary>
    /// A time of 0 means none recorded, and lower is better. If stored is 45000 and session is
    /// 42000, the result is 42000. If stored is 0 and session is 42000, Max returns 42000. In fake
    /// server mode the stored value is ignored.
    /// </summary>
    public int GetBestTime(int inLevel) {
        int time = MiniGameUserData.PhantomBlast.GetBestTime(inLevel);

        if (NetworkManager.IsFakeServerMode) {
            time = _bestTimes[inLevel];
        }

        if ((time > 0) && (_bestTimes[inLevel] > 0)) {
            time = Mathf.Min(time, _bestTimes[inLevel]);
        } else {
            time = Mathf.Max(time, _bestTimes[inLevel]);
        }

        return time;
    }
    
    public int GetEarnedStarCount(int inLevel) {
        int count = MiniGameUserData.PhantomBlast.GetStarsEarned(inLevel);

        if (NetworkManager.IsFakeServerMode) {
            count = _bestStarsEarned[inLevel];
        }

        count = Mathf.Max(count, _bestStarsEarned[inLevel]);
        // Writes the merged count back, so the session array also caches counts loaded from user
        // data.
        _bestStarsEarned[inLevel] = count;
        return count;
    }
    
    /// <summary>
    /// inTime is in milliseconds. For 25000 ms (25 s) with thresholds of 30 s for two stars and 20
    /// s for three, the result is 2. Any positive time earns at least 1 star; 0 or less earns 0. A
    /// missing threshold reads as 0, which no positive time beats.
    /// </summary>
    public int CaclulateStarsEarned(int inLevel, int inTime) {
        int count = 0;
        float timeInSeconds = (float)TimeSpan.FromMilliseconds(inTime).TotalSeconds;

        if (timeInSeconds > 0f) {
            count = 1;

            if (timeInSeconds < GetLevelTwoStarTime(inLevel)) {
                count = 2;
            }

            if (timeInSeconds < GetLevelThreeStarTime(inLevel)) {
                count = 3;
            }
        }

        return count;
    }

    /// <summary>
    /// Maps the level index to a balance-chart def ID whose Float is the two-star limit in seconds.
    /// Only levels 0–19 have an entry; a higher index throws IndexOutOfRangeException.
    /// </summary>
    public float GetLevelTwoStarTime(int inLevel) {
        string[] twoStarStageTimes = { "32241", "32217", "32247", "32236", "32223", "32210", "32232", "32226", "32229", "32208", "32230", "32245", "32240", "32243", "32246", "32225", "32212", "32220", "32214", "32238" };

        float time = 0.0f;
        string id = twoStarStageTimes [inLevel];

        if (!string.IsNullOrEmpty(id)) {
            MiniGameBalanceDef def = MiniGameBalanceChartData.GetDefWithDefID(id);
            if (def != null) {
                time = def.Float;
            }
        }

        return time;
    }

    /// <summary>
    /// Same lookup as GetLevelTwoStarTime, using the three-star table.
    /// </summary>
    public float GetLevelThreeStarTime(int inLevel) {
        string[] threeStarStageTimes = { "32237", "32233", "32216", "32235", "32227", "32219", "32222", "32244", "32213", "32221", "32231", "32224", "32218", "32209", "32242", "32234", "32211", "32239", "32215", "32228" };
        
        float time = 0.0f;
        string id = threeStarStageTimes [inLevel];

        if (!string.IsNullOrEmpty(id)) {
            MiniGameBalanceDef def = MiniGameBalanceChartData.GetDefWithDefID(id);
            if (def != null) {
                time = def.Float;
            }
        }

		return time;
    }

    public void SetBestLevelValues(int inLevel, int inTime, int inStarsEarned) {
        if (_currentLevelIndex >= 0) {
            // Set time
            bool isNewTimeBest = false;
            int timeCompare = GetBestTime(inLevel);
            // A compared value of 0 means no time yet, so any run is accepted as the first best.
            if ((inTime < timeCompare) || (timeCompare == 0)) {
                _bestTimes[inLevel] = inTime;
                isNewTimeBest = true;
            }

            // Set stars
            bool isNewStarBest = false;
            int starCompare = GetEarnedStarCount(inLevel);
            if (inStarsEarned > starCompare) {
                _bestStarsEarned[inLevel] = inStarsEarned;
                isNewStarBest = true;
            }

            // Save stars as "Mutations" for stat tracking
            int totalStars = 0;
            // Counts levels rated three stars, not stars in total. Each GetEarnedStarCount call
            // also refreshes that level's cached count.
            for (int i=0; i < _bestStarsEarned.Length; i++) {
                if (GetEarnedStarCount(i) >= 3) {
                    totalStars++;
                }
            }
            MiniGameBase<PhantomBlastGameManager, PhantomBlastData>.instance.SendAchievementUpdate(totalStars, false);

            if (isNewTimeBest || isNewStarBest) {
                // Saves the merged best time rather than inTime, so a lower time already stored is
                // not overwritten.
                MiniGameUserData.PhantomBlast.SetBestLevelValues(inLevel, GetBestTime(inLevel), _bestStarsEarned[inLevel]);
            }
        }
    }
}
}
