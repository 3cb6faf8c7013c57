/*
 * Declares a MiniGameObject subtype whose body adds nothing further.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
    public class PhantomBlastAimReticle : MiniGameObject
    {
    }
}
