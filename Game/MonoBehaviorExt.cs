/*
 * Extension methods that run work on a MonoBehaviour's coroutines: a typed wrapper start, a
 * per-frame interpolation loop, and helpers that invoke an action after a frame count or a delay.
 * Each helper starts its own private iterator through that MonoBehaviour's StartCoroutine and
 * returns Unity's handle.
 */
using UnityEngine;
using System.Collections;
using System;
using Utils;

public static class MonoBehaviorExt 
{
	public static Coroutine<T> StartCoroutine<T>( this MonoBehaviour obj, IEnumerator coroutine )
	{
		Coroutine<T> coroutine0  = new Coroutine<T>();
		coroutine0.coroutine = obj.StartCoroutine( coroutine0.InternalRoutine( coroutine ) );
		return coroutine0;
	}

	/// <summary>
	/// Each frame passes elapsed/time, in [0, 1), through f to action; a final call with f(1) makes
	/// the end state exact. With time 2 at 0.5 s elapsed it calls action(f(0.25)); with time 0 only
	/// the final call happens. The caller must start the returned enumerator.
	/// </summary>
	public static IEnumerator OverTime(this MonoBehaviour obj, float time, Func<float, float> f, Action<float> action)
	{
		var startTime = UnityEngine.Time.time;
		while (UnityEngine.Time.time - startTime < time) {
			var x = f (((UnityEngine.Time.time - startTime) / time));
			action (x);
			yield return null;
		}
		action(f(1));
	}

	//Time
	//Invoke an action after a delay
	public static Coroutine DoNextFrame(this MonoBehaviour me,System.Action a)
	{
		return me.StartCoroutine (_DoNextFrameCoroutine (me, a));
	}

	private static IEnumerator _DoNextFrameCoroutine(MonoBehaviour go, System.Action a)
	{
		yield return null;
		a();
	}

	public static Coroutine DoAfterThreeYields(this MonoBehaviour me,System.Action a)
	{
		return me.StartCoroutine(_DoAfterThreeYields(a));
	}

	private static IEnumerator _DoAfterThreeYields(System.Action a)
	{
		yield return null;
		yield return null;
		yield return null;
		a();
	}

	public static Coroutine DoAfterNumberOfYields(this MonoBehaviour me,int count,System.Action a)
	{
		return me.StartCoroutine(_DoAfterNumberOfYields(count,a));
	}
	
	/// <summary>
	/// A count of zero or less never yields, so the action runs during the StartCoroutine call
	/// itself.
	/// </summary>
	private static IEnumerator _DoAfterNumberOfYields(int count,System.Action a)
	{
		for (int i=0;i<count;i++)
		{
			yield return null;
		}
		a();
	}

	public static Coroutine DoAfterSeconds(this MonoBehaviour me,float seconds,System.Action a)
	{
		return me.StartCoroutine(_DoAfterSeconds(seconds,a));
	}

	private static IEnumerator _DoAfterSeconds(float seconds,System.Action a)
	{
		yield return new WaitForSeconds(seconds);
		a();
	}
}

public class CoroutineCancelledException : Exception
{
	public CoroutineCancelledException() : base("Coroutine was cancelled") {}
}
