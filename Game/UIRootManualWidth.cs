/*
 * When enabled, switches the UIRoot to fixed-size scaling and, on screens taller than
 * maxAcceptAspectRatio, sets manualHeight to manualWidth times height over width.
 */
using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class UIRootManualWidth : MonoBehaviour {
	
	public int manualWidth;

	private Rect _lastPixelRect;
	private Camera _cam;
	private UIRoot _uiRoot;

	public float maxAcceptAspectRatio = 1.67f;

	Camera cam{ get { 
			if( _cam == null ) 
				_cam = GetComponentInChildren<Camera>(); 

			return _cam;
		}
	}
	UIRoot uiRoot{ get {
			if( _uiRoot == null )
				_uiRoot = GetComponentInChildren<UIRoot>();

			return _uiRoot;
		}
	}
	void OnEnable()
	{
		UpdateHeight();
	}

	void UpdateHeight()
	{
		// Returns early when the camera's pixel rect has not changed since the last run.
		if( cam.pixelRect == _lastPixelRect )
			return;

		_lastPixelRect = cam.pixelRect;


		if( uiRoot.scalingStyle != UIRoot.Scaling.FixedSize )
		{
			uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;
		}

		
		float aspectRatio = ((float)cam.pixelHeight / (float)cam.pixelWidth);

		if( aspectRatio > maxAcceptAspectRatio )
		{
			// Example: manualWidth 640 on a 1080x2160 screen gives a ratio of 2.0, above 1.67, so
			// manualHeight becomes 1280.
			int setHeightManual = (int)(manualWidth * aspectRatio);

			if( uiRoot.manualHeight != setHeightManual )
			{
				uiRoot.manualHeight = setHeightManual;
			}
		}
	}
}
