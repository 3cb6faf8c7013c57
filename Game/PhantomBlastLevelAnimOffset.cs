/*
 * In Start, sets each Animator's "speed" parameter to the shared speed and gives each a staggered
 * "waitDelay", so the level pieces start one after another. Only parameters that actually exist on
 * an Animator are set.
 */
using UnityEngine;

public class PhantomBlastLevelAnimOffset : MonoBehaviour {

    public float waitDelay;
    public Animator[] levelPieces;
    public float speed = 1.0f;

    // Use this for initialization
    void Start () {
        float waitDelayOffset = 0.0f;

        for (int i = 0, count = levelPieces.Length; i < count; i++) {
            foreach (AnimatorControllerParameter param in levelPieces [i].parameters) {
                if (param.name == "speed") {
                    levelPieces [i].SetFloat ("speed", speed);
                }

                if (param.name == "waitDelay") {
                    levelPieces [i].SetFloat ("waitDelay", waitDelayOffset);
                    // The offset grows only for Animators that have a waitDelay parameter. With
                    // waitDelay 0.5 and three such pieces, they get 0, 0.5 and 1.0.
                    waitDelayOffset += waitDelay;
                }
            }
        }
    }
}
