/*
 * Applies scene-specific shadow distance and projection to the global QualitySettings in Start,
 * and puts the previous values back in OnDestroy. The previous values are kept in a second
 * OverrideValues instance.
 */
using UnityEngine;

namespace MiniGames
{
	/// <summary>
	/// Quality settings override.
	/// </summary>
	public class QualitySettingsOverride : MonoBehaviour 
	{
		[System.Serializable]
		public class OverrideValues
		{
			/// <summary>
			/// Defaults used when the inspector leaves them unchanged: a distance of 20 and
			/// StableFit.
			/// </summary>
			public float shadowDistance = 20f;
			public ShadowProjection shadowProjectionOverride = ShadowProjection.StableFit;
		}
		
		#region Public Fields
		public OverrideValues overrides;
		#endregion

		#region Private Fields
		private OverrideValues _savedValues;
		#endregion

		#region Public Methods
		void Start () 
		{	
			// The current values are saved before they are overwritten. Because these settings are
			// global, overlapping instances restore in the order they are destroyed.
			_savedValues = new OverrideValues();
			_savedValues.shadowDistance = QualitySettings.shadowDistance;
			_savedValues.shadowProjectionOverride = QualitySettings.shadowProjection;
			
			QualitySettings.shadowDistance = overrides.shadowDistance;
			QualitySettings.shadowProjection = overrides.shadowProjectionOverride;
		}

		void OnDestroy()
		{
			QualitySettings.shadowDistance = _savedValues.shadowDistance;
			QualitySettings.shadowProjection = _savedValues.shadowProjectionOverride;
		}
		#endregion
	}	
}
