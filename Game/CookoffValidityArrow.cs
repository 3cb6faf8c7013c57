using UnityEngine;

// Handles how the validity arrow is turned on and off
public class CookoffValidityArrow : ManagedBehaviour
{
	/// <summary>
	/// Counts callers that want the arrow shown; it is visible while any request is open.
	/// </summary>
	private int _onRequests = 0;
	
	// Use this for initialization
	public override void MStart()
	{
		base.MStart();
		OnRequestCountChanged();
	}
	
	public void AddOnRequest()
	{
		// A disabled component takes no new requests, but removals still count down, so the count
		// can drop below zero.
		if (enabled)
		{
			_onRequests++;
			OnRequestCountChanged();
		}
	}
	
	public void RemoveOnRequest()
	{
		_onRequests--;
		OnRequestCountChanged();
	}
	
	private void OnRequestCountChanged()
	{
		// Deactivating the object also stops it receiving further updates, though Add and Remove
		// still work when called.
		gameObject.SetActive(_onRequests > 0);
	}
}
