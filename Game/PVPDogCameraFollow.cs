/*
 * After other Updates have run, moves this object onto the dog spawned by DogJumpReset and turns
 * toward it; does nothing without a target.
 */
using UnityEngine;
public class PVPDogCameraFollow : MonoBehaviour

{
    public DogJumpReset targetNew;

    void LateUpdate()
    {
        if (!targetNew)
        {
            return;
        }
        transform.position = targetNew.dogPrefab.position;
        Vector3 localPosition = transform.position;
        transform.position = localPosition;
        transform.LookAt(targetNew.dogPrefab.position);
    }

}
