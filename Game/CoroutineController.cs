using UnityEngine;
using System.Collections;

public class CoroutineController : MonoBehaviour
{
	#region Members
	public IEnumerator _routine;
	public Object _initializingObject;
	public CoroutineState state = CoroutineState.Ready;
	#endregion Members

	#region Public Methods
	/// <summary>
	/// Must be called before StartRoutine, which throws unless the state is Ready.
	/// </summary>
	public void Setup( IEnumerator routine, Object inInitializingObject )
	{
		_routine = routine;
		_initializingObject = inInitializingObject;
		state = CoroutineState.Ready;
	}
	#endregion Public Methods

	#region Private Methods
	IEnumerator FinishRoutine()
	{
		// this should allow the rest of whatever was waiting inside the coroutine
		// to finish - especially after disposing the gameObject
		yield return new WaitForEndOfFrame();
		Destroy( gameObject );
		yield break;
	}

	void Update()
	{
		// If the owner is destroyed or the routine cleared while running, the runner object
		// removes itself.
		if( _initializingObject == null || _routine == null )
		{
			if( state == CoroutineState.Running )
			{
				Destroy(gameObject);
			}
		}
	}

	#endregion Private Methods

	#region Coroutines
	public IEnumerator StartRoutine()
	{
		// Keeps the runner alive across scene loads, so only the checks in Update or FinishRoutine
		// end it.
		gameObject.AddComponent<CoreDoNotDestroyOnLoad>();

		// if we weren't ready beforehand, something wasn't setup correctly.
		// for example, Setup( ... ) wasn't called.
		if( state != CoroutineState.Ready )
		{
			throw new System.InvalidOperationException( "Unable to start coroutine in state: " + state );
		}

		state = CoroutineState.Running;

		// Steps the routine by hand, so the runner can mark it finished and clean up afterwards.
		while( _routine != null && _routine.MoveNext() )
		{
			yield return _routine.Current;
		}
		
		state = CoroutineState.Finished;
		
		// this will run after _routine has completed ( its destroyed inside of there )
		yield return StartCoroutine( FinishRoutine() );
		yield break;
		
	}
	#endregion Coroutines
}
