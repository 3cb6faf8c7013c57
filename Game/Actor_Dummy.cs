/*
 * Network avatar whose initialization only starts its dummy state machine.
 */
using UnityEngine;

public class Actor_Dummy : Avatar_Network
{
	public Actor_Dummy_StateMachine stateMachine;

	protected override void Init()
	{
		stateMachine.Init();
	}
}
