/*
 * A findable object that carries its large and small scale, a localized display name, and a
 * Disappear routine. Disappear deletes its mesh colliders so it can no longer be picked, spawns an
 * optional particle effect at its parent, then shrinks the parent along a curve and destroys it.
 * It relies on having a parent, which placeObject provides.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.HiddenImage
{
	public class HiddenImageSelectableObject : MonoBehaviour
	{
		public float largeScale = 2.0f;
		public float smallScale = 1.0f;

		public ParticleSystem disappearFX;

		[RootSelectorAttribute("Localization", "LocalizationChartData", false, false)]
		public string displayNameID;

		string _displayName = string.Empty;
		public string displayName
		{
			get
			{
				// The lookup result is cached; an empty result is looked up again on the next
				// read.
				if(_displayName == string.Empty && displayNameID != string.Empty)
				{
					_displayName = LocalizationChartData.GetString(displayNameID);
				}
				return _displayName;
			}
		}
	
		private float _hiddenObjectDissapearTime = 1;
		private Vector3 _endSize = Vector3.zero;
		private Vector3 _startSize;
		AnimationCurve _hiddenObjectDisappearCurve;

		public bool inHintMode
		{	
			get;
			set;
		}
		
		public void Disappear(float inTime, AnimationCurve inCurve)
		{
			// prevent the hidden objects from being picked / seen
			MeshCollider[] colliders = transform.GetComponentsInChildren<MeshCollider>();
			for(int i = 0, count = colliders.Length; i < count; i++)
			{
				// DestroyImmediate removes the colliders within this frame rather than at its end.
				DestroyImmediate(colliders[i]);
			}

			if(disappearFX)
			{
				ParticleSystem fx = Instantiate(disappearFX);
				fx.transform.parent = transform.parent;
				fx.transform.localPosition = Vector3.zero;
				fx.transform.rotation = Quaternion.identity;
				fx.transform.localScale = Vector3.one;
			}

			_hiddenObjectDissapearTime = inTime;
			_hiddenObjectDisappearCurve = inCurve;
			// The parent's current scale is the full size that shrink starts from.
			_startSize = transform.parent.localScale;
			StartCoroutine(shrink());
		}

		private IEnumerator shrink()
		{
			// f goes from 0 to 1 over inTime seconds, and the curve is sampled at 1 - f, so a
			// curve rising from 0 to 1 shrinks the parent from full size to zero. Destroying the
			// parent also ends this object and its coroutine.
			for(float f = 0; f < 1; f += Time.deltaTime / _hiddenObjectDissapearTime)
			{
				transform.parent.localScale = Vector3.Lerp(_endSize, _startSize, _hiddenObjectDisappearCurve.Evaluate(Mathf.Clamp01(1 - f)));
				yield return null;
			}
			Destroy(transform.parent.gameObject);
		}
	}
}
