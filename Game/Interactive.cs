/*
 * Empty ManagedBehaviour subclass that several interactive components extend as their base.
 */
using UnityEngine;
using DG.Tweening;

public class Interactive : ManagedBehaviour
{
    public Interactive()
    {
    }
}
