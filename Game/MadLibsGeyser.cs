/*
 * Drives one geyser's animation. PlayFlip fires the flip trigger and switches on the flip effect
 * object, and PlayRise fires the rise trigger. Activate and Deactivate switch the geyser object
 * itself on or off.
 */
using UnityEngine;

public class MadLibsGeyser : MonoBehaviour
{
	#region CONSTANTS
	private const string IDLE_TRIGGER = "Idle";	
	private const string RISE_TRIGGER = "Rise";	
	private const string FALL_TRIGGER = "Fall";	
	private const string FLIP_TRIGGER = "Flip";	
	#endregion

	#region PUBLIC METHODS
	/// <summary>
	/// Called by MadLibsWordSign at the start of each round, just before its sign shows a new word.
	/// </summary>
	public void PlayFlip()
	{
		_animator.SetTrigger(FLIP_TRIGGER);
		_flipFX.SetActive(true);
	}
	
	/// <summary>
	/// Called by MadLibsWordSign when the chosen word index matches that sign's index.
	/// </summary>
	public void PlayRise()
	{
		_animator.SetTrigger(RISE_TRIGGER);
	}
	#endregion
	
	#region PRIVATE METHODS
	private void Activate()
	{
		_geyser.SetActive(true);
	}
	
	private void Deactivate()
	{
		_geyser.SetActive(false);
	}
	#endregion	

	#region INSPECTOR FIELDS	
	[SerializeField]
	private GameObject _geyser;
	[SerializeField]
	private Animator _animator;
	[SerializeField]
	private GameObject _flipFX;
	#endregion
}
