/*
 * Declares a managed behaviour whose static Check method takes no action.
 */
using FENSANOR;
using UnityEngine;

public class OptimizeParticleSystem : ManagedBehaviour {
    public static void Check()
    {
    }
}
