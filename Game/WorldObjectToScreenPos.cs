/*
 * Each frame, places this object where the target appears on screen: gameCam gives the target's
 * viewport position, and uiCam turns that into a world point.
 */
using UnityEngine;

public class WorldObjectToScreenPos : MonoBehaviour
{
    public Transform objPos;
    public Camera gameCam;
    public Camera uiCam;

	public void SetTargetObject(Transform inObject)
	{
		objPos = inObject;
	}

    private void Update()
    {
        if(objPos != null)
        {
            Vector3 vpPos = gameCam.WorldToViewportPoint(objPos.position);
            Vector3 screenPos = uiCam.ViewportToWorldPoint(vpPos);

            transform.position = screenPos;
        }
    }
}
