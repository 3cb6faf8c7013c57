/*
 * Tells each balloon entering this trigger that it is now on screen, starting its entry sounds.
 */
using UnityEngine;

public class EnterScreenBoundary : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
	    MiniGames.PopN.BalloonMover balloon = other.gameObject.GetComponent<MiniGames.PopN.BalloonMover>();
			balloon.EnterScreen();
	}
}
