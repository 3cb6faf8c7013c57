/*
 * Plays the plushie animation's Plushie_Down clip when an object tagged Player enters this
 * trigger, and Plushie_Up when it leaves.
 */
using UnityEngine;

public class ClawPlushies : MonoBehaviour
{
	public Animation plushieAnim;

	private void OnTriggerEnter(Collider inCollider)
	{
		if (inCollider.tag == "Player")
		{
			plushieAnim.Play("Plushie_Down");
		}
	}

	private void OnTriggerExit(Collider inCollider)
	{
		if (inCollider.tag == "Player")
		{
			plushieAnim.Play("Plushie_Up");
		}
	}
}
