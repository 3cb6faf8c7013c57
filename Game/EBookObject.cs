/*
 * Base class for the e-book game components; it adds nothing to ManagedBehaviour.
 */
using UnityEngine;

public class EBookObject : ManagedBehaviour {

}
