/*
 * Turns the object on each managed update so it faces the same way as the main camera.
 */
using UnityEngine;


public class CookoffCameraFacingBillboard : ManagedBehaviour
{
    public override void MUpdate()
    {
        base.MUpdate();

        transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward, Camera.main.transform.rotation * Vector3.up);
    }
}
