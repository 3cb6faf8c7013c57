using UnityEngine;

/// <summary>
/// Camera management singleton.
/// </summary>
public class CameraManager : SingletonManagerBase<CameraManager>
{
	#region Constructors
	
	/// <summary>
	/// Empty; the base class carries the behaviour.
	/// </summary>
	public CameraManager()
	{
	}
	
	#endregion
}
