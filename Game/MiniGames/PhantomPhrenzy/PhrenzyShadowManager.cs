/*
 * Sets up camera-rendered shadows: UpdateShadowSettings either turns the shadow camera off or
 * makes it render into a square render texture that the blob shadow projector's material samples
 * as _ShadowTex. Start does nothing, so settings apply only when that method is called.
 */
using DG.Tweening;
using UnityEngine;
using FENSANOR.NGUI;

namespace MiniGames.PhantomPhrenzy 
{
	/************************************************************************************************************************/
	public class PhrenzyShadowManager : MonoBehaviour
	{
		/************************************************************************************************************************/

		public Camera           shadowCamera;
		public Projector        blobShadowProjector;
		public int              shadowRT_Size = 512;

		RenderTexture           shadowRT;
		int                     _qualityLevel;
		bool                    _intialized;

		/************************************************************************************************************************/

		void Start()
		{
			// have to do this in game
		}

		/************************************************************************************************************************/
		
		public void UpdateShadowSettings()
		{
			// Device quality values above 10 turn the camera shadow off; all others turn it on.
			if ( (int)(CorePlatformManager.DeviceQuality) > 10 ) {

				// disable camera shadows
				shadowCamera.gameObject.SetActive( false );

			} else {

				// enable camera shadows
				shadowCamera.gameObject.SetActive( true );

				if ( shadowRT == null ) {
					// Built once with a 24-bit depth buffer and reused by later calls.
					shadowRT = new RenderTexture( shadowRT_Size, shadowRT_Size, 24 );
				}

				shadowCamera.targetTexture = shadowRT;
				
				blobShadowProjector.material.SetTexture( "_ShadowTex", shadowRT );
			}
			
			_qualityLevel = QualitySettings.GetQualityLevel();

			_intialized = true;
		}
		
		/************************************************************************************************************************/
	}

}// namespace PhantomPhrenzy
