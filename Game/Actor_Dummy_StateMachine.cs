/*
 * Runs an idle loop for a dummy avatar: wait in Idle, pick a random action, then return to Idle.
 * Init must be called first to register the DummyAIState states and enter Idle. Under the
 * StateBehaviour naming convention, each _Enter method runs when its state is entered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Actor_Dummy_StateMachine : MonsterLove.StateMachine.StateBehaviour
{
    public Actor_Dummy avatar;

    private enum DummyAIState
    {
        Idle = 0,
        RunToNewPoint = 1,
        RandomAction = 2
    }

    public void Init()
    {
        Initialize<DummyAIState>();
        ChangeState(DummyAIState.Idle);
    }

    private IEnumerator Idle_Enter()
    {
        // The integer overload of Random.Range excludes the upper bound, so the wait is a whole
        // number of seconds from 10 to 29.
        yield return new WaitForSeconds(Random.Range(10, 30));
        ChangeState(DummyAIState.RandomAction);
    }

    private void RandomAction_Enter()
    {
        // Range(0, 4) yields 0 to 3, so each case is picked about a quarter of the time.
        switch (Random.Range(0, 4))
        {
            case 0:
                ChangeState(DummyAIState.RunToNewPoint);
                break;
            case 1:
                avatar.Emote(ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetRandomDef());
                ChangeState(DummyAIState.Idle);
                break;
            case 2:
                avatar.Action(ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetRandomDef());
                ChangeState(DummyAIState.Idle);
                break;
            case 3:
                {
                    // Picks a random entry from this list, loads its localized string and splits
                    // it on '|' into alternatives; "a|b" would yield one of two messages.
                    List<string> list = ListChartData.GetListWithDefID("2927");
                    string defID = list[Random.Range(0, list.Count)];
                    string[] messages = LocalizationChartData.GetString(defID).Split('|');
                    string message = messages[Random.Range(0, messages.Length)];
                    avatar.Chat(message, ChatType.Safe);
                    ChangeState(DummyAIState.Idle);
                    break;
                }
        }
    }

    private IEnumerator RunToNewPoint_Enter()
    {
        Vector3 rndPos = base.transform.position;
        // Offsets x and z by up to 5 units in either direction and keeps y, then snaps to the
        // nearest NavMesh point within 50 units.
        rndPos = new Vector3(Random.Range(-5f, 5f) + rndPos.x, rndPos.y, Random.Range(-5f, 5f) + rndPos.z);
        NavMeshHit navHit;
        NavMesh.SamplePosition(rndPos, out navHit, 50f, 1);
        rndPos = navHit.position;
        avatar.NavigateToPos(rndPos);
        // The speed check runs before any wait, so if the avatar is not yet moving faster than
        // 0.2, the state goes straight back to Idle; otherwise it polls every 0.5 seconds.
        while (avatar.Mover.VelocityMagnitude > 0.2f)
        {
            yield return new WaitForSeconds(0.5f);
        }
        ChangeState(DummyAIState.Idle);
    }
}
