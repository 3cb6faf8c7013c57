/*
 * Balloon kinds, plus a target interface that receives a hit position and reports whether it is
 * hittable or destroyable.
 */
using UnityEngine;

namespace MiniGames.CarnivalDarts
{
    public enum BalloonType
    {
        Regular,
        Ammo,
        Letter,
    }

    public interface ICarnivalDartsTarget
    {
        void OnHit(Vector3 inHitPos);
        bool IsHittable();
        bool IsDestroyable();
    }
}
