/*
 * Tilts the cone down while the mouse is over this object and back up on exit, playing cone sounds
 * and enabling coneCollider only while the mouse hovers.
 */
using UnityEngine;
using MiniGames.CottonCandy;

public class ConeTilt : MonoBehaviour
{

    public Animator cone;
    public Collider coneCollider;

    void OnMouseOver()
    {
		cone.SetTrigger("Rotate_Down");
		cone.ResetTrigger("Rotate_Up");
    }
	
	void OnMouseEnter()
	{
		CottonCandyAudio.PlayConeDown();
		coneCollider.enabled = true;
	}

	void OnMouseExit()
	{
		CottonCandyAudio.PlayConeUp();
		cone.SetTrigger("Rotate_Up");
		cone.ResetTrigger("Rotate_Down");
		coneCollider.enabled = false;
    }
}
