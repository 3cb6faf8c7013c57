/*
 * A component holding an inspector-assigned Transform and two integer fields, with no behaviour of
 * its own.
 */
using UnityEngine;

public class PhantomBlastSpawnerHelper : MonoBehaviour
{
    public Transform helperTrans;
    
    public int helperInt;
    public int helperFloat;
}
