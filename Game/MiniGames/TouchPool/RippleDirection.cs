/*
 * Fades this ripple's material colour alpha from startAlpha to endAlpha over duration, shaped by
 * alphaCurve, after picking one of four random texture offsets.
 */
using UnityEngine;

namespace MiniGames.TouchPool
{
	public class RippleDirection : MonoBehaviour
	{
		public float duration;
		public float startAlpha;
		public float endAlpha;
		public Renderer rippleRenderer;
		public AnimationCurve alphaCurve;

		Material _rippleMat;
		float _timer;
		Color _rippleColor;

		void Start ()
		{
			if(rippleRenderer)
			{
				_rippleMat = rippleRenderer.material;
				// Each offset component is either 0 or 0.5, giving four possible offsets.
				_rippleMat.SetTextureOffset("_MainTex", new Vector2(Random.Range(0, 2) * .5f, Random.Range(0, 2) * .5f));
				_rippleColor = _rippleMat.GetColor("_Color");
			}
		}

		void Update ()
		{
			// Lerp off the material's alpha value
			if (_rippleMat)
			{
				// The timer is clamped to duration, so the curve input stops at 1 and the alpha
				// holds its final value.
				float curve = alphaCurve.Evaluate(Mathf.Min(_timer, duration) / duration);
				_rippleColor.a = Mathf.Lerp(startAlpha, endAlpha, curve);
				_rippleMat.SetColor("_Color", _rippleColor);
				_timer += Time.deltaTime;
			}
		}
	}
}
