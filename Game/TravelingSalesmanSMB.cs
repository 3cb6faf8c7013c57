/*
 * Animator state behaviour that picks a random blend value on each state entry. At random
 * intervals between minTime and maxTime it fires a random trigger from triggerNames.
 */
using System.Collections.Generic;
using UnityEngine;

public class TravelingSalesmanSMB : StateMachineBehaviour
{
    public List<string> triggerNames;
    public string blendName;
    public float minTime;
    public float maxTime;

    /// <summary>
    /// -1 forces a fresh interval on the first entry. A timer left running from an earlier visit
    /// carries over instead of restarting.
    /// </summary>
    private float _timer = -1f;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        // The int overload excludes 4, so the blend is 0, 1, 2 or 3.
        animator.SetFloat(blendName, Random.Range(0, 4));

        if(_timer <= 0f)
		{
			_timer = Random.Range(minTime, maxTime);
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_timer -= Time.deltaTime;

		if(_timer <= 0f)
		{
            animator.SetTrigger(SharedUtils.Random(triggerNames));
            _timer = Random.Range(minTime, maxTime);
		}
	}
}
