/*
 * Message carrying the camera and screen rectangle to use for a photo.
 */
using UnityEngine;

public class JamCamMessage : Message
{
	public Camera photoCamera;

	public Rect photoRect;

	public JamCamMessage(Camera inPhotoCam, Rect inPhotoRect)
	{
		photoCamera = inPhotoCam;
		photoRect = inPhotoRect;
	}
}
