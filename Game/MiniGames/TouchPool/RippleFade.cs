/*
 * Drives one float shader property, by default _BumpAmount, from fadeStart to fadeEnd over
 * fadeDuration along fadeAnim, using this object's own material instance.
 */
using UnityEngine;

namespace MiniGames.TouchPool
{
	public class RippleFade : MonoBehaviour
	{
		public float fadeDuration;
		public float fadeStart;
		public float fadeEnd;
		public AnimationCurve fadeAnim;
		public string shaderPropName = "_BumpAmount";

		Material _fadeMat;
		float _timer;

		void Start ()
		{
			Renderer rend = GetComponent<Renderer>();
			if(rend)
			{
				_fadeMat = rend.material;
			}

			_timer = 0.0f;
		}

		void Update ()
		{
			// Lerp off of the material's alpha value
			if (_fadeMat)
			{
				// For example, with fadeDuration 2 and _timer 3, the input clamps to 1 and stays
				// there.
				float curve = fadeAnim.Evaluate(Mathf.Min(_timer, fadeDuration) / fadeDuration);
				float curValue = Mathf.Lerp(fadeStart, fadeEnd, curve);
				_fadeMat.SetFloat(shaderPropName, curValue);
				_timer += Time.deltaTime;
			}
		}
	}
}
