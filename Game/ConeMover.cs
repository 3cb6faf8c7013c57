/*
 * Moves this object toward the point where the mouse ray meets a fixed horizontal plane, by at
 * most moveSpeed units per second.
 */
using UnityEngine;

public class ConeMover : MonoBehaviour
{
	public LayerMask collisionLayer;
	Plane _intersectPlane;
    public float moveSpeed = 0.2f;

	void Start()
	{
		_intersectPlane = new Plane(Vector3.up, new Vector3(0f, 0.838f, 0f));
	}
	
	// Update is called once per frame
	void Update() {
		Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);

		float rayDistance;
		if (_intersectPlane.Raycast(mouseRay, out rayDistance)) 
		{
			transform.position =  Vector3.MoveTowards(transform.position, mouseRay.GetPoint(rayDistance), moveSpeed*Time.deltaTime);
		}
	}
}
