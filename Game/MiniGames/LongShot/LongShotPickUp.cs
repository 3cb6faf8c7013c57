using UnityEngine;

namespace MiniGames.LongShot
{
    /// <summary>
    /// A gem pickup worth a set number of gems, collected on contact with the player.
    /// </summary>
    public class LongShotPickUp : MiniGameObject
    {
        LongShotGameManager gameManager;

        public PickUpType type;
        public int worth;

        public GameObject GemFX;
        public GameObject GemModel;

        public CoreAudioSource pickUpAudioSource;

        public override void MStart()
        {
            base.MStart();

            gameManager = LongShotGameManager.instance;
        }

        /// <summary>
        /// The object is not disabled, only its model, so the trigger stays live; re-entry is
        /// ignored while the model is hidden.
        /// </summary>
        void OnTriggerEnter2D(Collider2D col)
        {
            // Check if the other is the player.
            if (col.gameObject.tag == "Player" && GemModel.activeSelf)
            {
                PlayEffect();
                AddGem();
                DestroyObject();
            }
        }

        void PlayEffect()
        {
            GemFX.SetActive(true);
        }

        void DestroyObject()
        {
            GemModel.SetActive(false);
        }

        void AddGem()
        {
            // A pickup worth more than one gem plays the alternate pickup sound.
            LongShotAudio.PlayPickupGem((worth > 1));

            gameManager.AddGems(worth);
        }

        public override void MUpdate()
        {
            base.MUpdate();
        }
    }
}
