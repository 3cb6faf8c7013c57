/*
 * Empty state behaviour with no states or members of its own.
 */
using UnityEngine;
using MonsterLove.StateMachine;

public class TravelingSalesmanStateMachine : StateBehaviour
{
}
