/*
 * Base type for the AR buttons; it adds nothing to ManagedBehaviour.
 */
using UnityEngine;
using DG.Tweening;

public class AR_Btn : ManagedBehaviour {
}
