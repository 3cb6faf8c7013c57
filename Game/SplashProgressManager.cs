/*
 * Drives the splash progress bar by counting manager fields found through reflection. It collects
 * the public instance fields whose names contain "Manager" on SplashCore and on Core, leaving out
 * Core fields marked NonSerialized, and each one counts as one item. Every frame it checks each
 * pending field type's static "instance" property, and a non-null value marks that item done. A
 * separate coroutine writes done/total to the bar until all items are done and it is stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class SplashProgressManager : SingletonManagerBase<SplashProgressManager>
{
    /// <summary>
    /// Kept as floats so the ratio in UpdateProgressBar is a fractional division. For example, 3
    /// done of 12 gives 0.25.
    /// </summary>
    float                       _currentItemNumber;
    float                       _totalItemNumber;
    string                      _currentItemText = string.Empty;

    List<FieldInfo>             _splashCoreManagerFieldInfos = new List<FieldInfo>();
    List<FieldInfo>             _coreManagerFieldInfos = new List<FieldInfo>();

    IEnumerator                 _progressBarRoutine;

    public override bool HasInitCoroutine()
    {
        return true;
    }

    public override IEnumerator InitCoroutine()
    {
        GCR.instance.StartCoroutine(SharedUtils.InternetConnectionTest());
        // Each started coroutine runs until its first yield inside this call. The field scan in
        // UpdateCurrentItemNumber therefore sets the total before UpdateProgressBar first computes
        // a ratio.
        GCR.instance.StartCoroutine(UpdateCurrentItemNumber());
        _progressBarRoutine = UpdateProgressBar();
        GCR.instance.StartCoroutine(_progressBarRoutine);

        yield break;
    }
    IEnumerator UpdateCurrentItemNumber()
    {
        _totalItemNumber = 0;

        _splashCoreManagerFieldInfos.Clear();
        FieldInfo[] splashCoreFields = typeof(SplashCore).GetFields((BindingFlags.Public | BindingFlags.Instance));
        for (int f = 0; f < splashCoreFields.Length; ++f)
        {
            // The name match is case-sensitive and only checks whether "Manager" appears somewhere
            // in the field name.
            if (splashCoreFields[f].Name.Contains("Manager"))
            {
                _splashCoreManagerFieldInfos.Add(splashCoreFields[f]);
                _totalItemNumber++;
            }
        }

        FieldInfo[] coreFields = typeof(Core).GetFields((BindingFlags.Public | BindingFlags.Instance));
        for (int f = 0; f < coreFields.Length; ++f)
        {
            if (coreFields[f].Name.Contains("Manager"))
            {
                bool isSerialized = true;
                // Passing true also includes attributes inherited through the member's hierarchy.
                // Any NonSerialized attribute excludes the field from the Core count.
                foreach (System.Attribute cAttribute in coreFields[f].GetCustomAttributes(true))
                {
                    if (cAttribute is System.NonSerializedAttribute)
                    {
                        isSerialized = false;
                        break;
                    }
                }

                if (isSerialized)
                {
                    _coreManagerFieldInfos.Add(coreFields[f]);
                    _totalItemNumber++;
                }
            }
        }

        while (CoreBase<SplashCore>.instance == null)
        {
            yield return null;
        }

        // Managers can come up in any order. Each frame, every pending entry whose instance is now
        // non-null is counted once and removed, and the loop ends when none are pending.
        while (_splashCoreManagerFieldInfos.Count > 0)
        {
            _currentItemText = _splashCoreManagerFieldInfos[0].Name;

            for (int i = 0; i < _splashCoreManagerFieldInfos.Count; ++i)
            {
                // FlattenHierarchy lets the lookup find a static "instance" property declared on a
                // base type, such as a generic singleton base, rather than on the field type
                // itself.
                PropertyInfo fieldProp = _splashCoreManagerFieldInfos[i].FieldType.GetProperty("instance", (BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Static));
                if (fieldProp == null)
                {
                    Dbg.LogError("Null instance info on " + _splashCoreManagerFieldInfos[i].FieldType.Name);
                }

                if (fieldProp.GetValue(null, null) == null)
                {
                    continue;
                }

                _currentItemNumber++;
                _splashCoreManagerFieldInfos.RemoveAt(i);
                // Steps the index back after RemoveAt so the entry that shifted into this slot is
                // not skipped.
                --i;
            }

            yield return null;
        }

        // Core managers are only checked once the Core singleton exists, so the SplashCore items
        // always finish counting first.
        while (CoreBase<Core>.instance == null)
        {
            yield return null;
        }

        while (_coreManagerFieldInfos.Count > 0)
        {
            _currentItemText = _coreManagerFieldInfos[0].Name;

            for (int i = 0; i < _coreManagerFieldInfos.Count; ++i)
            {
                PropertyInfo fieldProp = _coreManagerFieldInfos[i].FieldType.GetProperty("instance", (BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Static));
                if (fieldProp == null)
                {
                    Dbg.LogError("Null instance info on " + _coreManagerFieldInfos[i].FieldType.Name);
                }
                
                if (fieldProp.GetValue(null, null) == null)
                {
                    continue;
                }

                _currentItemNumber++;
                _coreManagerFieldInfos.RemoveAt(i);
                --i;
            }

            yield return null;
        }

        // Stops the bar routine by the same IEnumerator reference stored in InitCoroutine.
        GCR.instance.StopCoroutine(_progressBarRoutine);

        yield break;
    }

    /// <summary>
    /// Loops until stopped from outside. It yields before each update and skips frames where the
    /// splash UI does not exist.
    /// </summary>
    IEnumerator UpdateProgressBar()
    {
        while (true)
        {
            yield return null;

            if (UI_Splash.instance == null)
            {
                continue;
            }

            UI_Splash.instance.progressBar.value = _currentItemNumber / _totalItemNumber;
            UI_Splash.instance.labelProgressText.text = "  ";
        }
    }

}
