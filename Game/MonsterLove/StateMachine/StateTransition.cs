/*
 * Two state transition modes: Overwrite as 0 and Safe as 1.
 */
namespace MonsterLove.StateMachine
{
	public enum StateTransition
	{
		Overwrite = 0,
		Safe = 1,
	}
}
