/*
 * Calls the editor assembly's Editor_SetInstance.ForceSetEditorInstances by reflection, so runtime
 * code needs no compile-time editor reference. A found method is cached in a static field; a
 * failed lookup leaves it null and is retried next call.
 */
using System;
using System.Reflection;
using UnityEngine;

public static class Runtime_SetInstance
{
    public static void ForceSetEditorInstances(bool inForceEvenIfGlobalHasInstance = false)
    {
        // Skipped when the global settings manager already has an instance, unless forced.
        if (!inForceEvenIfGlobalHasInstance && CoreManagerBase<CoreGlobalSettingsManager>.coreInstance != null)
            return;

        if (_methodForceSetInstances == null)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assembly.FullName.Contains("Assembly-CSharp-Editor"))
                    continue;

                Type classEditorSetInstance = assembly.GetType("Editor_SetInstance");
                if (classEditorSetInstance == null)
                    continue;

                _methodForceSetInstances = classEditorSetInstance.GetMethod("ForceSetEditorInstances", BindingFlags.Public | BindingFlags.Static);
                break;
            }
        }

        _methodForceSetInstances?.Invoke(null, null);
    }

    private static MethodInfo _methodForceSetInstances = null;
}
