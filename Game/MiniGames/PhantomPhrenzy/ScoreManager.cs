/*
 * Keeps the total and per-level score, scaling each hit by a combo multiplier that survives only
 * while hits keep arriving within the data's combo cooldown. Phantom and boss hits both go through
 * ComputeScore. Update counts the combo timer down and sends the combo and its remaining-time
 * fraction to the UI each frame. Start must run before any hit, because scoring reads the data and
 * UI it fetches.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace MiniGames.PhantomPhrenzy
{
    public class ScoreManager : MonoBehaviour
    {
        private PhrenzyData _data;
        private PhrenzyUI _ui;

        private float _comboTimer;

        private int _currentLevelScore;
        private int _totalScore;
        private int _combo;

        public int TotalScore { get { return _totalScore; } }
        public int Combo
        {
            get
            {
                // Once the timer has run out, reading Combo restarts the multiplier at 1, so
                // callers see the reset even before Update clears the field.
                if (_comboTimer <= 0) _combo = 1;
                return _combo;
            }

            set { _combo = value; }
        }

        private void Start()
        {
            _data = MiniGameBase<PhrenzyGame, PhrenzyData>.data;
            _ui = MiniGameBase<PhrenzyGame, PhrenzyData>.instance.uiManager;

            ResetScore();
        }

        private void Update()
        {
            // Shows Combo - 1, the chained hits beyond the first, and the remaining timer as a 0-1
            // fill.
            if (_ui != null)
                _ui.UpdateComboText(Combo - 1, Mathf.Clamp01(_comboTimer / _data.comboCooldown));

            if (_comboTimer > 0)
            {
                _comboTimer -= Time.deltaTime;
            }
            else
            {
                Combo = 0;
            }
        }

        private void ComputeScore(int inHits, int inScorePerHit)
        {
            // Each hit scores at the current multiplier and then raises it. With the combo
            // expired, three hits worth 10 score 10, 20 and 30, 60 in total, leaving Combo at 4
            // and the timer refreshed.
            for(int A = 0; A < inHits; ++A)
            {
                AddScore(inScorePerHit * Combo);
                ++Combo;
                _comboTimer = _data.comboCooldown;
            }

            if (inHits > 0)
                _ui.PulseComboText();
        }

        public void ResetScore()
        {
            _currentLevelScore = 0;
            _totalScore = 0;
            Combo = 0;
        }

        public void ResetCurrentLevelScore()
        {
            _currentLevelScore = 0;
        }

        public void AddScore(int inScore)
        {
            _totalScore += inScore;
            _currentLevelScore += inScore;
        }

        public int ComputeGemsForCurrentLevel()
        {
            int gems = 0;

            int currentLevelScore = _currentLevelScore;

            int i = 0;
            // Splits the level score into 10,000-point bands, each divided by its own entry, and
            // the last entry takes everything left. With entries 100, 200 and 400 and 25,000
            // points: 10000/100 = 100, 10000/200 = 50, 5000/400 = 12, which gives 162 gems.
            // Integer division drops each band's remainder.
            for (; i < MiniGameBase<PhrenzyGame, PhrenzyData>.data.scorePerGem_Group10Thousand.Length - 1; ++i)
            {
                int computeScore = Mathf.Min(currentLevelScore, 10000);
                gems += computeScore / MiniGameBase<PhrenzyGame, PhrenzyData>.data.scorePerGem_Group10Thousand[i];
                currentLevelScore -= computeScore;
            }

            if (currentLevelScore > 0)
            {
                gems += currentLevelScore / MiniGameBase<PhrenzyGame, PhrenzyData>.data.scorePerGem_Group10Thousand[i];
            }

            return gems;
        }

        public void OnHitPhantoms(int inHits)
        {
            ComputeScore(inHits, _data.basePhantomHitScore);
        }

        public void OnHitBoss(int inHits)
        {
            ComputeScore(inHits, _data.baseBossHitScore);
        }

        public void OnHitFailure()
        {
            // A negative timer makes the next Combo read return 1, so the chain breaks at once
            // instead of after the cooldown.
            _comboTimer = -1;
        }
    }
}
