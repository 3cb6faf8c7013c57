/*
 * When it wakes, puts this object on the world-collision layer, instantiates the model prefab as a
 * child with zero offset, and adds a LevelMagnet to the moveToOnTouch object. Touch hover and
 * touch start events received here are forwarded to that magnet.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Touchable))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(NavMeshObstacle))]
public class TravelingSalesmanObject : ManagedBehaviour
{
	private LevelMagnet _magnet;

	public GameObject moveToOnTouch;
	public GameObject model;

	public override void MAwake()
	{
		base.MAwake();
		gameObject.layer = GetLayer.WorldCollision();

		// This local variable hides the model field, so the field still refers to the prefab.
		GameObject model = (GameObject)SharedUtils.Instance(this.model);

		model.transform.parent = gameObject.transform;
		model.transform.localScale = CoreSharedUtils.One;
		model.transform.localPosition = CoreSharedUtils.Zero;
		model.transform.localRotation = CoreSharedUtils.Identity;

		_magnet = moveToOnTouch.AddComponent<LevelMagnet>();
	}

	public void TouchHoverStart(Touchable inTouchable)
	{
		_magnet.TouchHoverStart(inTouchable);
	}

	public void TouchStart(Touchable inTouchable)
	{
		_magnet.TouchStart(inTouchable);
	}
}
