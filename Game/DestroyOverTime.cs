/*
 * Destroys its own GameObject lifetime seconds after MStart, using Unity's delayed Destroy.
 */
using UnityEngine;

public class DestroyOverTime : ManagedBehaviour
{
	#region ManagedBehaviour

	public float lifetime = 1.0f;

	public override void MStart()
	{	
		base.MStart();

		Destroy(gameObject, lifetime);
	}

	#endregion
}
