using UnityEngine;

/// <summary>
/// Destroys its own GameObject delay seconds after Start.
/// </summary>
public class LongShotDestroyAfterDelay : MonoBehaviour
{
	// public vars
	public float delay;
	
	// Use this for initialization
	void Start () 
	{
		GameObject.Destroy(this.gameObject, delay);
	}
}
