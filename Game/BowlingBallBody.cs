/*
 * Shrinks the ball as it moves along its local z axis, and gives it one downward push on its first
 * hit with a king or phantom pin collider. ResetBody re-arms that push.
 */
using UnityEngine;

public class BowlingBallBody : MonoBehaviour
{
	private bool _hasCollidedWithPin = false;
	public float _downwardForce;
	public float scaleTo = 0.7f;
	public float scaleDistance = 30.0f;

	private void OnCollisionEnter (Collision col)
	{
		if( !_hasCollidedWithPin ) {
			if( col.gameObject.name == "King_Pin_Collision" || col.gameObject.name == "Phantom_Pin_Collision" ) {
				Rigidbody bodyRb = GetComponent < Rigidbody > ();
				_hasCollidedWithPin = true;
				
				Vector3 pushDown = Vector3.zero;
				pushDown.y = -_downwardForce;
				bodyRb.AddForce (pushDown);
			}
		}
	}
	
	void FixedUpdate ()
	{
		float dist = transform.localPosition.z;
		
		// With scaleDistance 30 and scaleTo 0.7, z = 15 gives t = 0.5 and a scale of 0.85. Any z
		// of 30 or more stays at 0.7.
		float t = Mathf.Clamp01 (dist / scaleDistance);
		
		float s = Mathf.Lerp (1.0f, scaleTo, t);
		
		transform.localScale = (Vector3.one * s);
	}

	public void ResetBody ()
	{
		_hasCollidedWithPin = false;
	}
}
