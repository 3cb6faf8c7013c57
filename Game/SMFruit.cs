/*
 * Pushes the fruit down with a constant force of 7 every physics step, on top of any gravity the
 * Rigidbody applies.
 */
using UnityEngine;

public class SMFruit : MonoBehaviour {
	private Rigidbody 	rigidBody;
	private Vector3 	acceleration;

	void Start () {
		rigidBody = GetComponent<Rigidbody>();
		acceleration = new Vector3(0, -7, 0);
	}
	
	void FixedUpdate () {
		rigidBody.AddForce( acceleration );
	}
}
