/*
 * Runs a single gem from the gem tree. It starts at zero scale, grows when Grow is called, and
 * after ExplodeOff flies off under physics. It then homes in on the local avatar and removes
 * itself once it is close or touches the player. MStart builds its own sphere collider and
 * kinematic rigidbody, which ExplodeOff and MagnetToPlayer later switch between physics and
 * scripted motion.
 */
using System.Collections;
using UnityEngine;

public class HideoutGem : ManagedBehaviour
{
	/// <summary>
	/// Collider radius shared by all gems, in local units before scaling.
	/// </summary>
	private static float _radius = 0.2f;
	
	/// <summary>
	/// Growth progress from 0 toward 1. It is never reset, so only the first Grow animates.
	/// </summary>
	private float _scaleLerp;
	/// <summary>
	/// Target scale, set by the tree from its spawn point and kept out of serialization.
	/// </summary>
	[System.NonSerialized]
	public Vector3 fullScale = Vector3.one;
	
	private SphereCollider _sphereCollider;
	private Rigidbody _rigidbody;
	
	public override void MStart()
	{
		base.transform.localScale = CoreSharedUtils.Zero;
		
		_sphereCollider = base.gameObject.AddComponent<SphereCollider>();
		_sphereCollider.radius = _radius;
		_sphereCollider.sharedMaterial = new PhysicMaterial();
		_sphereCollider.sharedMaterial.bounciness = 0.7f;
		
		_rigidbody = base.gameObject.AddComponent<Rigidbody>();
		// The body stays kinematic until ExplodeOff, so the gem holds its place on the tree.
		_rigidbody.isKinematic = true;
	}

	public void Grow()
	{
		StartCoroutine(UpdateScale());
	}

	public void ExplodeOff(float inForce, Vector3 inPosition, float inRadius, float inUpwardsModifier)
	{
		_rigidbody.useGravity = true;
		_rigidbody.isKinematic = false;
		_rigidbody.AddExplosionForce(inForce, inPosition, inRadius, inUpwardsModifier, ForceMode.Impulse);

		StartCoroutine(MagnetToPlayer());
	}

	private IEnumerator UpdateScale()
	{
		// A random delay of up to 0.5 seconds staggers the gems. At 2 per second the growth then
		// takes about half a second and ends just under 75% of fullScale.
		yield return new WaitForSeconds(Random.value * 0.5f);
		while (_scaleLerp < 1f)
		{
			transform.localScale = Vector3.Slerp(Vector3.zero, fullScale * 0.75f, _scaleLerp);
			_scaleLerp += Time.deltaTime * 2f;
			yield return null;
		}
	}

	private IEnumerator MagnetToPlayer()
	{
		float randomWait = Random.value + 2f;
		Vector3 vPlayerPos = Avatar_Local.instance.CachedTrans.position;
		// The gem waits while it is still above the avatar and its 2 to 3 second random timer
		// runs, giving it time to fly and fall first.
		while (transform.position.y >= vPlayerPos.y && randomWait >= 0f)
		{
			randomWait -= Time.deltaTime;
			yield return null;
			
			vPlayerPos = Avatar_Local.instance.CachedTrans.position;
		}

		float fSpeed = 20f;
		
		// From here on the script moves the gem: gravity off, kinematic, and a trigger so it no
		// longer bounces.
		_sphereCollider.isTrigger = true;

		_rigidbody.useGravity = false;
		_rigidbody.isKinematic = true;

		while (true)
		{
			vPlayerPos = Avatar_Local.instance.CachedTrans.position;
			vPlayerPos.y += 0.5f;

			float fStep = fSpeed * Time.deltaTime;
			Vector3 vPos = transform.position;
			transform.position = Vector3.MoveTowards(vPos, vPlayerPos, fStep);

			// Distance is measured from the position before this frame's step to a point 0.5 above
			// the avatar. Within 1.5 the gem is collected; meanwhile it shrinks by 1 per second.
			var bContains = Vector3.Distance(vPos, vPlayerPos) <= 1.5f;
			if (bContains)
			{
				OnCollideWithPlayer();
			}
			transform.localScale = transform.localScale - Vector3.one * Time.deltaTime;
			yield return null;
		}
	}

	public void OnCollisionEnter(Collision inCol)
	{
		// Only colliders whose parent is on the player layer count.
		if (inCol.collider.transform.parent != null
		    && inCol.collider.transform.parent.gameObject.layer == GetLayer.Player(false))
		{
			OnCollideWithPlayer();
		}		
	}

	public void OnTriggerEnter(Collider inCol)
	{
		if (inCol.transform.parent != null
		    && inCol.transform.parent.gameObject.layer == GetLayer.Player(false))
		{
			OnCollideWithPlayer();
		}
	}

	private void OnCollideWithPlayer()
	{
		CoreAudioManager.PlayUISound(DenManager.instance.hideoutInfo.sfxGemCollected);
		// Destroying the object also ends the homing coroutine.
		Destroy(gameObject);			
	}
}
