/*
 * Invokes OnTimeReached once after timer seconds of enabled updates, then disables itself;
 * re-enabling resets the count.
 */
using UnityEngine;
using UnityEngine.Events;

public class TimedEvent : ManagedBehaviour
{
	public float timer = 10f;

	public UnityEvent OnTimeReached;

	float _elapsedTime;

	public override void MOnEnable()
	{
		base.MOnEnable();
		_elapsedTime = 0;
	}
		
	public override void MUpdate()
	{
		base.MUpdate();

		// Checked before time is added, so a timer of 0 fires on the first update.
		if (_elapsedTime >= timer)
		{
			OnTimeReached.Invoke();
			this.enabled = false;
		}
		else
		{
			_elapsedTime += Time.deltaTime;
		}
	}

}
