/*
 * Golden phantom target: Init plays its spawn sound, hides the hit effect, restores the body's
 * scale and shows its point value from the game data on the label. On hit it unparents itself,
 * shows the effect, shrinks the body over 0.15 s, awards the points and despawns after one second.
 * Every Despawn, hit or not, plays the destroyed sound.
 */
namespace MiniGames.CarnivalDarts
{
	using UnityEngine;

	using DG.Tweening;

	public class CarnivalDartsGoldenPhantomTarget : CarnivalDartsSpawnedTarget
	{
        /// <summary>
        /// The initial 5 is replaced in each Init by goldPhantomValue from the game data.
        /// </summary>
        private int _pointValue = 5;

        [SerializeField]
		private Transform _phantomBody;
		[SerializeField]
		private GameObject _fxObject;
		[SerializeField]
		private UILabel _pointLabel;

		public override void Init(CarnivalDartsTargetSpawner inSpawner)
		{
			CarnivalDartsAudio.GoldPhantomSpawned();
			_fxObject.SetActive(false);
			_phantomBody.localScale = Vector3.one;
            _pointValue = MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.data.goldPhantomValue;
            _pointLabel.text = "+ " + _pointValue.ToString();

			base.Init(inSpawner);
		}

		public override void OnHit(Vector3 inHitPos) {
			transform.SetParent(null);
			_fxObject.SetActive(true);
			_phantomBody.DOScale(0f, 0.15f);
			
			_actualDespawnDelay = 1f;
			
			CarnivalDartsAudio.PlayPopPhantomGold();
			
			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportPointsEarned(_pointValue);
			
			base.OnHit(inHitPos);
		}

		public override void Despawn() {
			CarnivalDartsAudio.GoldPhantomDestroyed();
			base.Despawn();
		}
	}
}
