using UnityEngine;
using UnityEngine.XR.iOS;

/// <summary>
/// Entry point for AR mode: caches plane and scan FX components, then hands control to the AR
/// window.
/// </summary>
public class AR_Toolkit : MonoBehaviour {
	// Reference to the component that adds a world anchor around each found plane
	private AJARGeneratePlane _planeGenerator;
	public AJARGeneratePlane PlaneGenerator { get { return _planeGenerator; } }
	
	// Reference to the fx component
	private PointCloudParticleExample _fxScanning;
	public PointCloudParticleExample fxScanning { get { return _fxScanning; } }
	
	void Start()
	{
		// Cache a reference
		_planeGenerator = GetComponentInChildren<AJARGeneratePlane>();
		_fxScanning = GetComponentInChildren<PointCloudParticleExample>();
		
		// Open up the AR ui, which puts most of the control in the UI system
		UI_Window_AJAR.Open( UI_Window_AJAR.Mode.AVATAR_VIEW, this );
	}
}
