/*
 * Shows one sprite per dart the player could ever hold, with those up to the current ammo visible.
 * It follows the weapon's OnAmmoUpdated event, growing sprites in and shrinking them out over 0.15
 * s. When ammo falls by more than one in a single update, it shows the chomper for 1.5 s at the
 * first emptied slot. Reset destroys the sprites.
 */
namespace MiniGames.CarnivalDarts
{

	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;

	using DG.Tweening;

	public class CarnivalDarts_UI_AmmoPanel : MonoBehaviour
	{
		[SerializeField]
		private UIGrid _ammoGrid;
		[SerializeField]
		private UISprite _ammoItemPrefab;
		[SerializeField]
		private Transform _phantomChomper;

		private UISprite[] _ammoItems;
		private int _ammoCount;
		private Coroutine _currentChomperRoutine;

		public void Initialize(CarnivalDartsWeapon inWeapon) {
			// Slot count is the starting ammo plus what all ammo balloons can give; for example 10
			// + 3 × 2 = 16 slots.
			int maxAmmo = MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.data.startingAmmo + MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.data.balloonAmmoAmount * MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.data.ammoBalloonCount;
			_ammoItems = new UISprite[maxAmmo];

			inWeapon.OnAmmoUpdated += UpdateAmmo;

			for (int i = 0; i < maxAmmo; i++) {
				UISprite ammoItem = Instantiate(_ammoItemPrefab, _ammoGrid.transform, false);
				if (i >= inWeapon.CurrentAmmo) {
					ammoItem.gameObject.SetActive(false);
				}
				_ammoItems[i] = ammoItem;
			}

			_phantomChomper.SetAsLastSibling();
			_phantomChomper.gameObject.SetActive(false);

			_ammoGrid.Reposition();

			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayReset += Reset;
		}

		private void UpdateAmmo(int curAmmo) {
			// A drop of more than one counts as busted: 5 → 3 gives -2, which is below -1, while 5
			// → 4 does not. The first update after Initialize compares against 0.
			bool busted = (curAmmo - _ammoCount < -1);

			for (int i = 0; i < _ammoItems.Length; i++) {
				GameObject item = _ammoItems[i].gameObject;

				if (i < curAmmo && !item.activeInHierarchy) {
					item.SetActive(true);

					// The start value is set to zero so the sprite grows from nothing; -1 keeps
					// the 0.15 s duration.
					item.transform.DOScale(1f, 0.15f)
						.ChangeStartValue(0, -1f);
					
				} else if (i >= curAmmo && item.activeInHierarchy) {
					item.transform.DOScale(0f, 0.15f)
						.OnComplete(delegate() {
							item.SetActive(false);
						});

					// The chomper goes to the slot at index curAmmo, the lowest emptied slot; for
					// 5 → 3 that is slot 3. Any running chomper routine is stopped first, so only
					// one runs.
					if (busted && i == curAmmo) {
						if (_currentChomperRoutine != null) {
							GCR.instance.StopCoroutine(_currentChomperRoutine);
						}
						
						_currentChomperRoutine = GCR.instance.StartCoroutine(DoChompRoutine(item.transform.position));
					}
				}
			}

			_ammoGrid.Reposition();
			_ammoCount = curAmmo;
		}

		private IEnumerator DoChompRoutine(Vector3 inChomperPosition) {
			_phantomChomper.gameObject.SetActive(true);
			_phantomChomper.position = inChomperPosition;

			yield return new WaitForSeconds(1.5f);

			_phantomChomper.gameObject.SetActive(false);
		}

		private void Reset() {
			for (int i = 0; i < _ammoItems.Length; i++) {
				Destroy(_ammoItems[i].gameObject);
			}

			_ammoItems = null;

			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayReset -= Reset;
		}
	}
}
