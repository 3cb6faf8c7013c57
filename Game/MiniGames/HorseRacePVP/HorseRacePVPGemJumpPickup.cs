/*
 * Makes a gem bag on the track collectable once: the first Collect spawns the optional effect,
 * credits the pickup value through the game manager and shrinks the object away.
 */
using DG.Tweening;
using UnityEngine;


namespace MiniGames.HorseRacePVP
{
	public class HorseRacePVPGemJumpPickup : ManagedBehaviour
	{
        #region Configurables

        [SerializeField]
        private GameObject _collectFX;

        #endregion

        #region Attributes

        bool _collected;

        #endregion

        #region Accessors

        public bool Collected
        {
            get
            {
                return _collected;
            }
        }

        #endregion

        public void Collect()
		{
			if(_collected == false)
			{
				if(_collectFX != null)
				{
					GameObject fx = Instantiate(_collectFX);
					fx.transform.position = transform.position;
				}

				_collected = true;
				MiniGameBase<HorseRacePVPGameManager, HorseRasePVPData>.instance.OnPlayerGemJumpPickup();
				// Scales to zero over 0.1 seconds and then deactivates, so the pickup vanishes
				// after its animation rather than at once.
				transform.DOScale(0, 0.1f)
					.SetEase(Ease.InOutQuad)
					.OnComplete(() => gameObject.SetActive(false));
			}
		}
	}
}
