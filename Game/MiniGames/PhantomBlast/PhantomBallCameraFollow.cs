/*
 * Declares a MiniGameObject subtype that adds no members of its own.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
    public class PhantomBallCameraFollow : MiniGameObject
    {
    }
}
