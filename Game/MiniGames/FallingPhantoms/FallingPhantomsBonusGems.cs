/*
 * Drops a bonus gem bag once a countdown ends, on the side opposite the player, and awards gems
 * when the player moves within bonusGemRadius of it along x. A pickup plays a sound, hides the
 * bags and restarts the countdown at spawnTime. StopBonusGemSpawn halts the cycle and hides the
 * bags.
 */
using UnityEngine;

namespace MiniGames.FallingPhantoms
{
    public class FallingPhantomsBonusGems : MonoBehaviour
    {
        public GameObject bonusGemLeft;
        public GameObject bonusGemRight;
        public GameObject gemBags;
        public Animation gemBagAnim;
        public float spawnTime = 5.0f;
        public float bonusGemRadius = 0.5f;
        public int bonusGemAmount = 25;

        private bool _spawnBonusGems;
        private float _gemTimer;
        private FallingPhantomsGameManager _game;
        private GameObject _activeGemBag;

        void Start()
        {
            _game = FallingPhantomsGameManager.instance;
            // Spawning starts off; nothing drops until StartBonusGemSpawn is called.
            _activeGemBag = null;
            StopBonusGemSpawn();
        }

        public void StartBonusGemSpawn()
        {
            _spawnBonusGems = true;
            // The countdown starts at zero, so the first bag drops on the next frame.
            _gemTimer = 0.0f;
            gemBags.SetActive(false);
        }

        public void StopBonusGemSpawn()
        {
            _spawnBonusGems = false;
            gemBags.SetActive(false);
        }

        void Update()
        {
            if (!_spawnBonusGems)
            {
                return;
            }

            // The countdown runs only while no bag is showing; while one is shown, Update checks
            // for a pickup instead.
            if (!gemBags.activeSelf)
            {
                _gemTimer -= Time.deltaTime;
                if (_gemTimer <= 0.0f)
                {
                    gemBags.SetActive(true);
                    FallingPhantomsAudio.PlayGemBagDrop();
                    // A player right of centre gets the left bag, so the bag always lands on the
                    // far side.
                    if (_game.Player.transform.position.x > 0.0f)
                    {
                        gemBagAnim.Play("L_BagDrop");
                        _activeGemBag = bonusGemLeft;
                    }
                    else
                    {
                        gemBagAnim.Play("R_BagDrop");
                        _activeGemBag = bonusGemRight;
                    }
                }
            }
            else
            {
                CheckForPickUp();
            }
        }

        private void CheckForPickUp()
        {
            if (_game.Player == null)
            {
                return;
            }

            bool pickUp = false;
            if (_activeGemBag)
            {
                // Only horizontal distance counts, so height makes no difference to a pickup.
                float distX = Mathf.Abs(_activeGemBag.transform.position.x - _game.Player.transform.position.x);
                if (distX <= bonusGemRadius)
                {
                    pickUp = true;
                }
            }
            
            if (pickUp)
            {
                // The countdown restarts only on pickup; an uncollected bag stays until the player
                // reaches it.
                _gemTimer = spawnTime;
                _game.AwardBonusGems(bonusGemAmount, _activeGemBag.transform.position);
                FallingPhantomsAudio.PlayGemNew();
                gemBags.SetActive(false);
            }
        }
    }
}
