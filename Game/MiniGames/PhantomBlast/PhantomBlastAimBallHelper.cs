/*
 * Declares a MiniGameObject subtype with no added fields or methods.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
    public class PhantomBlastAimBallHelper : MiniGameObject
    {
    }
}
