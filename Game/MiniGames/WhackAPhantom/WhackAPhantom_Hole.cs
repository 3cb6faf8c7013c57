/*
 * Plays hit effects for one hole and forwards a successful hit to its mole and to the game
 * manager's scoring. The game manager queues the hole and calls HoleHit from its Update; the hit
 * flag set there is cleared here so the hole can be queued again.
 */
using MiniGames;
using UnityEngine;

namespace MiniGames.WhackAPhantom
{
    public class WhackAPhantom_Hole : MonoBehaviour
    {
        #region public variables
        public WhackAPhantom_Mole mole {get; set;}
        public bool hit {get; set;}
        public ParticleSystem goodHitFX;
        public ParticleSystem badHitFX;
        public ParticleSystem holeHitFX;
        public ParticleSystem goldenHitFX;
        #endregion
        #region private variables
        ParticleSystem _goodHitFX;
        ParticleSystem _badHitFX;
        ParticleSystem _goldenHitFX;
        ParticleSystem _holeHitFX;
        WhackAPhantom_GameManager _gameManager;
        #endregion

        /// <summary>
        /// Each hole clones its own copy of every effect prefab as a child, so bursts appear at the
        /// hole and several holes can burst at once.
        /// </summary>
        private void Start()
        {
            _goodHitFX = Instantiate(goodHitFX, this.transform, false);
            _badHitFX = Instantiate(badHitFX, this.transform, false);
            _goldenHitFX = Instantiate(goldenHitFX, this.transform, false);
            _holeHitFX = Instantiate(holeHitFX, this.transform, false);
            _gameManager = WhackAPhantom_GameManager.instance;
        }
        /// <summary>
        /// The hole burst and mallet sound play on every hit, including a hit on an empty hole.
        /// canBeHit is cleared before scoring so the same mole scores once.
        /// </summary>
        public void HoleHit()
        {
            StartCoroutine(_holeHitFX.EmitBurstCycle());
            WhackAPhantom_Audio.PlayMalletHit();

            //hit the hole
            if(mole.canBeHit)
            {
                mole.canBeHit = false;
                if(mole.phantomType == WhackAPhantom_Mole.EPhantomType.Red)
                {
                    WhackAPhantom_Audio.PlayMalletFlash();
                    StartCoroutine(_badHitFX.EmitBurstCycle());
                }
                else if(mole.phantomType == WhackAPhantom_Mole.EPhantomType.Yellow)
                {
                    WhackAPhantom_Audio.PlaySquishGold();
                    StartCoroutine(_goldenHitFX.EmitBurstCycle());
                }
                else if(mole.phantomType != WhackAPhantom_Mole.EPhantomType.NONE)
                {
                    WhackAPhantom_Audio.PlaySquish();
                    StartCoroutine(_goodHitFX.EmitBurstCycle());
                }
                StartCoroutine(mole.Hit());
                _gameManager.ScoreHit();
            }
            // Cleared whether or not a mole was there, so the next touch can queue this hole
            // again.
            hit = false;
        }
    }
}
