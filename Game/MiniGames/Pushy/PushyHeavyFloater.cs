/*
 * Fires the "float" trigger once on Awake, on the Animator found on this object or its children.
 */
using UnityEngine;

namespace MiniGames.Pushy
{
    public class PushyHeavyFloater : MonoBehaviour
    {
        private Animator myAnimator;

        private void Awake()
        {
            myAnimator = GetComponentInChildren<Animator>();

            myAnimator.SetTrigger("float");
        }
    }
}
