/*
 * Declares an empty managed behaviour with no fields or methods.
 */
using UnityEngine;

public class HotSpotNavigation : ManagedBehaviour
{

}
