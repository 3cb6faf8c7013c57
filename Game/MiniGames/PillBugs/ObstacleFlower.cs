/*
 * Adds no members; only its type sets it apart from MiniGameObject.
 */
using UnityEngine;

namespace MiniGames.PillBugs
{
    public class ObstacleFlower : MiniGameObject
    {

    }
}
