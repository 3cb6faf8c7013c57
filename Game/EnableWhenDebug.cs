using UnityEngine;

/// <summary>
/// Holds only a reference to an object; it has no behaviour of its own.
/// </summary>
public class EnableWhenDebug : ManagedBehaviour
{
    public GameObject enableObj;

    public override void MStart()
    {
        base.MStart();
        // The debug object shows only in a development build.
        if (enableObj != null)
        {
            enableObj.SetActive(GlobalSettingsManager.instance != null && GlobalSettingsManager.instance.IsDevMode);
        }
    }
}   
