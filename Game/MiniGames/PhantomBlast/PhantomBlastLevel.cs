/*
 * Per-level settings on a level prefab: a spawn point, a fall-out height, and the backdrop that
 * PhantomBlastLevelManager switches to when the level loads.
 */
using MiniGames.PhantomBlast;
using UnityEngine;

namespace MiniGames.PhantomBlast {
public class PhantomBlastLevel : MonoBehaviour {
    public Transform startPosition;
    public float failBelowHeight = -300f;
    public EnvironmentType backdropForLevel;

    PhantomBlastGameManager gameManager;
}
}
