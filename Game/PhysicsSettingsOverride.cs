/*
 * Replaces global gravity and the solver iteration count in Start, only for the options that are
 * enabled, and restores the saved values in OnDestroy.
 */
using UnityEngine;

/// <summary>
/// Physics settings.
/// </summary>
public class PhysicsSettingsOverride : MonoBehaviour 
{
	#region Public Fields
	public bool overrideGravity;
	public Vector3 gravity;
	
	public bool overrideIterationCount;
	public int solverIterationCount;
	#endregion
	
	#region Private Fields
	private Vector3 _savedGravity;
	private int _savedIterationCount;
	
	/// <summary>
	/// Record which settings were actually changed, so OnDestroy restores only those. Changing the
	/// override flags after Start does not affect what gets restored.
	/// </summary>
	private bool _gravityOverridden = false;
	private bool _iterationCountOverriden = false;
	#endregion
	
	#region Public Methods
	void Start () 
	{
		if(overrideGravity)
		{
			_savedGravity = Physics.gravity;
			Physics.gravity = gravity;
			_gravityOverridden = true;
		}
		
		if(overrideIterationCount)
		{
			_savedIterationCount = Physics.defaultSolverIterations;
			Physics.defaultSolverIterations = solverIterationCount;
			_iterationCountOverriden = true;
		}
	}
	
	/// <summary>
	/// Resets the physics settings.
	/// </summary>
	void OnDestroy( )
	{
		if( _gravityOverridden )
		{
			Physics.gravity = _savedGravity;
		}
		
		if( _iterationCountOverriden )
		{
			Physics.defaultSolverIterations = _savedIterationCount;	
		}
	}

	#endregion
}
