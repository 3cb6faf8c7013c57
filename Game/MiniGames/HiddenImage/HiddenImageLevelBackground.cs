/*
 * Shows a level background at a chosen alpha and fades it out as a coroutine. TurnOn must run
 * before startFadeOut, because it is what fetches the material.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.HiddenImage
{
	public class HiddenImageLevelBackground : MonoBehaviour
	{
		private Material _mat;

		public void TurnOn(float inAlfa = 1f)
		{
			_mat = GetComponent<Renderer>().material;
			_mat.SetColor("_Color", new Color(1f, 1f, 1f, inAlfa));
			base.transform.gameObject.SetActive(value: true);
		}

		public IEnumerator startFadeOut(float inFadeOutTime)
		{
			for (float i = 0f; i < 1f; i += Time.deltaTime / inFadeOutTime)
			{
				_mat.SetColor("_Color", new Color(1f, 1f, 1f, Mathf.Lerp(1f, 0f, i)));
				yield return null;
			}
			// Alpha is reset to 1 after deactivation so the next showing starts opaque.
			this.transform.gameObject.SetActive(value: false);
			_mat.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
		}
	}
}
