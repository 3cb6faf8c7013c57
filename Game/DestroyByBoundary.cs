/*
 * Pops any balloon that enters this trigger as RemoveIt, destroying it without burst effects.
 */
using UnityEngine;

public class DestroyByBoundary : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        MiniGames.PopN.BalloonMover balloon = other.gameObject.GetComponent<MiniGames.PopN.BalloonMover>();
        balloon.PopBalloon(MiniGames.PopN.PoppedType.RemoveIt);
    }
}
