/*
 * Sets up a pooled balloon target each time it is spawned: it picks a random color variant, starts
 * a randomized swinging rotation, and asks the game manager whether it should carry ammo or a
 * letter, reporting whichever it takes. Ammo is checked first, so a balloon carries at most one of
 * the two. On hit it awards points by type, shows the effect object matching its color with a "+
 * N" label, shrinks the body and lets the base class return it to the pool after one second. A
 * despawn without a hit reports the unclaimed ammo or letter back to the manager instead.
 */
namespace MiniGames.CarnivalDarts
{
    using System.Collections.Generic;

	using UnityEngine;

	using DG.Tweening;

	public class CarnivalDartsBalloonTarget : CarnivalDartsSpawnedTarget
    {
        // Animation
        [SerializeField]
        private Vector2 _rotationRange = new Vector2(18f, 22f);
        [SerializeField]
        private Vector2 _durationRange = new Vector2(0.9f, 1.15f);
        [SerializeField]
        private Vector2 _delayRange = new Vector2(0f, 0.1f);

        // Visuals.
        [SerializeField]
        private GameObject[] _colorObjects = null;
        [SerializeField]
        private GameObject[] _fxObjects = null;
        [SerializeField]
        private List<KeyGameObjectPair> _letterObjects = null;
        [SerializeField]
        private GameObject _ammoObject = null;

        [Header("TweenParameters")]
        [SerializeField]
        private TweenRotation _tween = null;

        /// <summary>
        /// Taken on hit from the children of the activated effect object, so it matches the
        /// balloon's color.
        /// </summary>
        private UILabel _pointLabel;

        // Private controls.
        private int _colorIndex;
        private char _letter;
        private BalloonType _type;
        /// <summary>
        /// Separates a pop from a timed-out despawn, so Despawn reports unclaimed ammo or letters
        /// only when the balloon was not hit.
        /// </summary>
        private bool _despawnedFromHit;

        public override void Init(CarnivalDartsTargetSpawner inSpawner)
        {
            // The base resets local position, the spawner link, the despawn delay to 0 and the
            // despawned flag.
            base.Init(inSpawner);

            _despawnedFromHit = false;
            // The instance is reused from the pool, so the zero scale left by the previous OnHit
            // must be undone.
            _tween.transform.localScale = Vector3.one;

            foreach (GameObject fx in _fxObjects)
            {
                fx.SetActive(false);
            }

            // Setup balloon appearance.
            // Choose color of the balloon.
            _colorIndex = Random.Range(0, _colorObjects.Length);

            for (int i = 0; i < _colorObjects.Length; i++)
            {
                _colorObjects[i].SetActive(i == _colorIndex);
            }

            RandomizeTween();

            // Reset on every Init so a reused instance does not keep the previous spawn's type;
            // the branches below may override it.
            _type = BalloonType.Regular;

            // Hide every letter first, so at most the one chosen below stays visible.
            foreach (KeyGameObjectPair pair in _letterObjects)
            {
                if (pair.Value != null)
                {
                    pair.Value.SetActive(false);
                }
            }

            if (_ammoObject != null)
            {
                _ammoObject.SetActive(false);
            }

            // Ammo takes precedence over letters.
            if (MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.CanSpawnAmmo)
            {
                _type = BalloonType.Ammo;

                if (_ammoObject != null)
                {
                    _ammoObject.SetActive(true);
                }

                // Each report here is later balanced either by ReportAmmoCollected in OnHit or by
                // ReportAmmoDespawned in Despawn.
                MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportAmmoSpawned();
            }
            else if (MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.CanSpawnLetter)
            {
                char letter = MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.GetAvailableLetter();

                // A '0' result means no letter is available, and the balloon stays Regular.
                if (letter != '0')
                {
                    _letter = letter;
                    _type = BalloonType.Letter;

                    // Activate Letter
                    KeyGameObjectPair foundPair = _letterObjects.Find(p => p.Key == _letter);

                    if (foundPair != null && foundPair.Value != null)
                    {
                        foundPair.Value.SetActive(true);
                    }

                    MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportLetterSpawned(_letter);
                }
            }
        }

        public override void OnHit(Vector3 inHitPos)
        {
            // Set before base.OnHit, because base.OnHit calls Despawn, which checks this flag.
            _despawnedFromHit = true;

            int points = 0;

            if (_type == BalloonType.Ammo)
            {
                CarnivalDartsAudio.PlayPopItem();
                points = MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.data.ammoBalloonValue;
                MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportPointsEarned(points);
                MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportAmmoCollected();
            }
            else if (_type == BalloonType.Letter)
            {
                CarnivalDartsAudio.PlayPopLetter();
                points = MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.GetLetterPointValue();
                MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportPointsEarned(points);
                MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportLetterCollected(_letter);
            }
            else
            {
                CarnivalDartsAudio.PlayPopEmpty();
                points = MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.data.balloonValue;
                MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportPointsEarned(points);
            }

            // Only the effect whose index equals the color index is turned on; the others stay off
            // from Init.
            for (int i = 0; i < _fxObjects.Length; i++)
            {
                if (i == _colorIndex)
                {
                    _fxObjects[i].SetActive(true);
                    _pointLabel = _fxObjects[i].GetComponentInChildren<UILabel>();
                    SetupPointLabel(points);
                }
            }

            // The 0.15 s shrink fits inside the 1 s despawn delay, so the pop plays before the
            // object goes back to the pool.
            _tween.transform.DOScale(0f, 0.15f);

            // Must be set before base.OnHit: the despawn coroutine reads this value when it starts
            // waiting.
            _actualDespawnDelay = 1f;

            base.OnHit(inHitPos);
        }

        public override void Despawn()
        {
            if (_type == BalloonType.Letter && !_despawnedFromHit)
            {
                MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportLetterDespawned(_letter);
            }
            else if (_type == BalloonType.Ammo && !_despawnedFromHit)
            {
                MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportAmmoDespawned();
            }

            base.Despawn();
        }

        /// <summary>
        /// Example: a rotation range of (18, 22) may give 20, negated on a coin flip to -20, so the
        /// tween swings from -20 to 20 degrees over a random duration after a random delay.
        /// </summary>
        private void RandomizeTween()
        {
            if (_tween != null)
            {
                float rotationValue = Random.Range(_rotationRange.x, _rotationRange.y);

                if (Random.value > 0.5f)
                {
                    rotationValue *= -1f;
                }

                float duration = Random.Range(_durationRange.x, _durationRange.y);
                float delay = Random.Range(_delayRange.x, _delayRange.y);

                _tween.from.z = rotationValue;
                _tween.to.z = -rotationValue;
                _tween.duration = duration;
                _tween.delay = delay;
                // Restarting from the beginning applies the new from/to values, even when the
                // pooled tween was mid-swing.
                _tween.ResetToBeginning();
                _tween.PlayForward();
            }
        }

        private void SetupPointLabel(int inPointValue)
        {
            if (_pointLabel != null)
            {
                // Produces text such as "+ 10".
                _pointLabel.text = "+ " + inPointValue.ToString();
            }
        }
    }
}
