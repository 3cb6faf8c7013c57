/*
 * Empty subclass of ManagedBehaviour with no members of its own.
 */
using UnityEngine;

public class EBookPage : ManagedBehaviour {

}
