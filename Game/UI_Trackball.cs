/*
 * Rotates a target transform when a touch is dragged across a virtual sphere centred on this
 * object. TouchStart records the target's rotation and maps the first touch point onto the sphere.
 * Each TouchDrag maps the current drag point onto the sphere, builds a rotation from the start
 * vector to the new one, applies it on top of the stored start rotation, clears the roll and then
 * invokes onTrackball. All ray casts use the HUD camera that MStart assigns, so MStart has to run
 * before any touch arrives. With constrainToAxis set, the mapped vectors are flattened into the
 * plane perpendicular to constrainAxis.
 */
using UnityEngine;
using System;


[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Trackball : ManagedBehaviour
{
	public Transform targetTransform;
	public Vector3 constrainAxis = Vector3.up;
	public bool constrainToAxis;
	
	private Vector2 _dragPosition;
	private Vector2 _prevMousePosition;
	
	private float _radius;
	private Vector3 _startDrag;
	private Vector3 _endDrag;
	
	private Quaternion _startRotation;
	private Quaternion _newRotation;

	private Camera _camera;

	public System.Action onTrackball;

	private float raycastDist = 1000f;
	
	public override void MStart()
	{
		_camera = UI_HUD_Camera.cam;
		GetComponent<Touchable>().customCamera = _camera;
	}
	
	public void TouchRelease(Touchable inTouchable)
	{
		
	}
	
	public void TouchStart(Touchable inTouchable)
	{
		InitArcball();
		
		_startRotation = targetTransform.rotation;
		
		_prevMousePosition = _dragPosition = inTouchable.currentTouchPos;
		_startDrag = MapToSphere(_dragPosition);
	}
	
	public void TouchDrag(Touchable inTouchable)
	{
		// The position is built up from per-frame deltas. Because _prevMousePosition starts equal
		// to _dragPosition, it ends up following the touch position.
		_dragPosition += inTouchable.currentTouchPos - _prevMousePosition;
		
		_endDrag = MapToSphere(_dragPosition);
		// If the start and end vectors coincide, the cross product is zero. Unity's normalized
		// then yields a zero vector, and Angle returns 0.
		Vector3 axis = Vector3.Cross(_startDrag, _endDrag).normalized;
		float angle = Vector3.Angle(_startDrag, _endDrag);
		
		// The rotation is three times the angle between the sphere vectors. For example, vectors
		// 10° apart turn the target by 30°.
		Quaternion deltaRotation = Quaternion.AngleAxis(angle * 3.0f, axis);
		// The delta is applied to the rotation captured at touch start rather than added frame by
		// frame. The result therefore depends only on where the drag began and where it is now.
		_newRotation = deltaRotation * _startRotation;
		
		Vector3 eulerAngles = _newRotation.eulerAngles;
		// Zeroing the Euler z keeps only pitch and yaw, so the target never rolls.
		eulerAngles.z = 0;
		
		_newRotation = Quaternion.Euler(eulerAngles);
		
		targetTransform.rotation = _newRotation;
		
		_prevMousePosition = inTouchable.currentTouchPos;

		if (onTrackball != null) {
			onTrackball.Invoke();
		}
	}
	
	private void InitArcball()
	{
		
		Ray r = _camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		
		if (GetComponent<Collider>().Raycast(r, out hit, raycastDist))
		{
			_radius = (Vector3.Distance(hit.point, transform.position));
		}
		
		_radius = 5f;
	}
	
	private Vector3 MapToSphere(Vector2 position)
	{
		Vector3 projection = Vector3.zero;
		
		Ray r = _camera.ScreenPointToRay(position);
		
		// The plane passes through this object's centre and faces the camera. The ray's hit on
		// that plane is the touch point in world space.
		Vector3 dir = (transform.position - _camera.transform.position).normalized;
		Plane plane = new Plane(dir, transform.position);
		float distance = 0;
		plane.Raycast(r, out distance);
		
		Vector3 hit = r.GetPoint(distance);
		float distanceFromCenter = Vector3.Distance(hit, transform.position); 
		// Points inside the radius are lifted off the plane onto the sphere. Points outside it are
		// pulled back to the rim.
		bool projectToSphere = distanceFromCenter < _radius;
		
		if (projectToSphere)
		{
			// The hit is moved toward the camera by sqrt(radius - distance). For example, with
			// radius 5 and distance 1 it moves 2 units.
			float color = Mathf.Sqrt(_radius - distanceFromCenter);
			hit -= dir * color;
		}		
		else
		{
			// An outside point keeps its direction from the centre but is set to exactly _radius
			// away. For example, a hit 8 units out lands 5 units out.
			Vector3 projectOnSphereSurface  = (hit - transform.position).normalized;
			hit = transform.position + projectOnSphereSurface * _radius;
		}
		
		if (constrainToAxis)
		{
			projection = ConstrainVector(hit - transform.position);
		}
		else
		{
			projection = (hit - transform.position).normalized;
		}
		
		return projection;
	}
	
	private float GetRadiusFromCollider()
	{
		var type = GetComponent<Collider>().GetType();
		float r;
		switch(type.ToString())
		{
		case "UnityEngine.BoxCollider":
			BoxCollider boxCollider = (BoxCollider)GetComponent<Collider>();
			r = Vector3.Scale(boxCollider.size, transform.localScale).magnitude * 0.5f;
			break;
		case "UnityEngine.SphereCollider":
			
			SphereCollider sphereCollider = (SphereCollider)GetComponent<Collider>();
			Vector3 localScale = transform.localScale;
			float scale = localScale.x;
			if (localScale.y > scale) scale = localScale.y;
			if (localScale.z > scale) scale = localScale.z;
			r = scale * sphereCollider.radius;
			break;
		default:
			r = 5;
			break;
		}
		
		return r;
	}
	
	private Vector3 ConstrainVector(Vector3 vector)
	{
		Vector3 planeNormal = constrainAxis;
		// This removes the part of the vector along constrainAxis. With the default up axis,
		// (1,2,3) becomes (1,0,3) before it is normalized.
		vector -= planeNormal * Vector3.Dot(planeNormal, vector);
		
		return vector.normalized;
	}
}
