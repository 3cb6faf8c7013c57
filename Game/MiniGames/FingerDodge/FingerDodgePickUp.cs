/*
 * Gem pickup. When an object tagged Player enters its trigger while the model is showing, it plays
 * the sound for its colour, turns on the gem effect, adds worth gems through the game manager and
 * hides the model.
 */
namespace MiniGames.FingerDodge {
using UnityEngine;
using MiniGames.LongShot;

	public class FingerDodgePickUp : MiniGameObject 
	{
		/// <summary>
		/// Red has no case of its own below, so it uses the default branch, which plays the red
		/// sound as well.
		/// </summary>
		public enum soundType {Blue, Purple, Red, Green, Yellow};
		private FingerDodgeGameManager gameManager;
		public PickUpType type;
		/// <summary>
		/// Gems passed to the game manager for each pickup.
		/// </summary>
		public int worth;
		/// <summary>
		/// Only turned on at pickup; nothing here turns it off again.
		/// </summary>
		public GameObject GemFX;
		public GameObject GemModel;
		public soundType pickUpSoundType;
		
		public override void MStart()
		{
			base.MStart ();
			gameManager = MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance;
		}

		/// <summary>
		/// The gem is only hidden, not destroyed; the trigger is ignored while the model is hidden.
		/// </summary>
		private void OnTriggerEnter2D(Collider2D col)
		{
			if(col.gameObject.tag == "Player" && GemModel.activeSelf)
			{
                switch (pickUpSoundType)
                {
                    default:
                        FingerDodgeAudio.PlayPickUpRed(transform.position);
                        break;
                    case soundType.Purple:
                        FingerDodgeAudio.PlayPickUpPurple(transform.position);
                        break;
                    case soundType.Green:
                        FingerDodgeAudio.PlayPickUpGreen(transform.position);
                        break;
                    case soundType.Blue:
                        FingerDodgeAudio.PlayPickUpBlue(transform.position);
                        break;
                    case soundType.Yellow:
                        FingerDodgeAudio.PlayPickUpYellow(transform.position);
                        break;
                }
                PlayEffect();
				AddGem();
				DestroyObject();
			}
		}

		private void PlayEffect()
		{
			GemFX.SetActive(true);
		}
		private void DestroyObject()
		{
			GemModel.SetActive(false);
		}
		private void AddGem()
		{
			gameManager.AddGems(worth);
		}

		public override void MUpdate ()
		{
			base.MUpdate ();
		}
	}
}
