/*
 * Shows a hint mask that fades in at a random spot near a target and then slides toward it while
 * shrinking, in four timed stages. StartHint caches the game manager and material on first use,
 * picks offsets at falling distances from the target, activates the object and starts the showHint
 * coroutine. Each frame's progress comes from chq, which advances only while the game runs, holds
 * still while paused, and calls StopHint in any other state.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.HiddenImage
{
	public class HiddenImageHintMask : MonoBehaviour
	{
		private Vector3 _startScale = new Vector3(4f, 1f, 4f);

		private Vector3 _stage1Scale = new Vector3(3.5f, 1f, 3.5f);

		private Vector3 _stage2Scale = new Vector3(3f, 1f, 3f);

		private Vector3 _stage3Scale = new Vector3(2f, 1f, 2f);

		private Vector3 _endScale = new Vector3(0.5f, 1f, 0.5f);

		private Vector3 _startLocation;

		private Vector3 _stage1Location;

		private Vector3 _stage2Location;

		private Vector3 _stage3Location;

		private Vector3 _objectLocation;

		private float _stageTime;

		private Material _mat;

		private HiddenImageGameManager _game;

		private Vector3 getRndOffset(float inDistance)
		{
			// x and y each fall in [-1, 2 - 1) and z cancels to 0, so this is a random direction
			// in the screen plane.
			Vector3 vector = new Vector3(Random.Range(0f, 2f), Random.Range(0f, 2f), -3f) - new Vector3(1f, 1f, -3f);
			// Pushes the point out along that direction by inDistance, so the offsets of 15, 12, 9
			// and 6 land progressively closer to the target.
			vector += vector.normalized * inDistance;
			return _objectLocation + vector;
		}

		public void StartHint(Transform inObjectLocation)
		{
			// The first call caches the manager and this renderer's material, and later calls
			// reuse them.
			if (!_game)
			{
				_game = MiniGameBase<HiddenImageGameManager, HiddenImageData>.instance;
				_mat = GetComponent<Renderer>().material;
			}
			// The four movement stages split the configured time; for example, a hintMaskTime of 8
			// gives 2 seconds per stage. The alpha fade-in before them adds about one more second.
			_stageTime = MiniGameBase<HiddenImageGameManager, HiddenImageData>.data.hintMaskTime / 4f;
			base.transform.localScale = _startScale;
			// z is fixed at -3 so the mask and all its offsets share one plane in front of the
			// image.
			_objectLocation = new Vector3(inObjectLocation.position.x, inObjectLocation.position.y, -3f);
			_startLocation = getRndOffset(15f);
			_stage1Location = getRndOffset(12f);
			_stage2Location = getRndOffset(9f);
			_stage3Location = getRndOffset(6f);
			base.gameObject.SetActive(value: true);
			StartCoroutine(showHint());
		}

		private float chq()
		{
			if (_game.gameState == HiddenImageGameManager.EgameState.gameRunning)
			{
				return Time.deltaTime;
			}
			if (_game.gameState != HiddenImageGameManager.EgameState.gamePaused)
			{
				// Any state other than running or paused deactivates the mask and stops the
				// coroutine.
				StopHint();
			}
			return 0f;
		}

		private IEnumerator showHint()
		{
			base.transform.position = _startLocation;
			for (float f = 0f; f < 1f; f += chq())
			{
				_mat.SetColor("_Color", new Color(1f, 1f, 1f, Mathf.Lerp(0f, 1f, f)));
				yield return null;
			}
			for (float f = 0f; f < 1f; f += chq() / _stageTime)
			{
				base.transform.position = Vector3.Lerp(_startLocation, _stage1Location, f);
				base.transform.localScale = Vector3.Lerp(_startScale, _stage1Scale, f);
				yield return null;
			}
			for (float f = 0f; f < 1f; f += chq() / _stageTime)
			{
				base.transform.position = Vector3.Lerp(_stage1Location, _stage2Location, f);
				base.transform.localScale = Vector3.Lerp(_stage1Scale, _stage2Scale, f);
				yield return null;
			}
			for (float f = 0f; f < 1f; f += chq() / _stageTime)
			{
				base.transform.position = Vector3.Lerp(_stage2Location, _stage3Location, f);
				base.transform.localScale = Vector3.Lerp(_stage2Scale, _stage3Scale, f);
				yield return null;
			}
			for (float f = 0f; f < 1f; f += chq() / _stageTime)
			{
				// The last stage ends exactly on the target at the smallest scale.
				base.transform.position = Vector3.Lerp(_stage3Location, _objectLocation, f);
				base.transform.localScale = Vector3.Lerp(_stage3Scale, _endScale, f);
				yield return null;
			}
		}

		public void StopHint()
		{
			StopAllCoroutines();
			base.gameObject.SetActive(value: false);
		}
	}
}
