/*
 * Each frame, moves this object to where the player appears on screen by mapping through the
 * player camera's viewport into the UI camera's world space.
 */
using UnityEngine;

public class LongShotWorldToScreen: MonoBehaviour
{
    public Transform playerPos;
    public Camera playerCam;
    public Camera uiCam;

    private void Update()
    {
    
        Vector3 screenPos = playerCam.WorldToViewportPoint(playerPos.position);
        Vector3 currentWorldPos = uiCam.ViewportToWorldPoint(screenPos);
        transform.position = currentWorldPos;

    }
}
