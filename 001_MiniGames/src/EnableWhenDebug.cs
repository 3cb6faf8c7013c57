using UnityEngine;

/// <summary>
/// Holds only a reference to an object; it has no behaviour of its own.
/// </summary>
public class EnableWhenDebug : ManagedBehaviour
{
    public GameObject enableObj;
}   
