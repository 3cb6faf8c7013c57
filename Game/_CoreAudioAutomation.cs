/*
 * On each managed update, reads a numeric property from a chosen component by reflection and maps
 * it to a 0–1 fraction between the min and max driving values. That fraction goes to every
 * non-null driven parameter. Each DrivenAudioParameter reshapes it with its curve, scales it into
 * its own range and writes the result as an exposed float on its mixer group's AudioMixer.
 */
using System;
using System.Reflection;
using UnityEngine;

[ManagedBehaviourManager("CoreAudioManager")]
[AddComponentMenu("Audio/CoreAudioAutomation")]
public class CoreAudioAutomation : ManagedBehaviour
{
	public Component componentThatWillDrive;
    public DrivenAudioParameter[] drivenProperties = new DrivenAudioParameter[1];
    public string propertyThatWillDrive = null;
    public float maxForDrivingProperty = 1f;
    public float minForDrivingProperty = 0f;

    public float curPropValue = 0f;
    private object _propValue = null;

	public override void MUpdate()
	{
		base.MUpdate();

        if (componentThatWillDrive == null || drivenProperties == null || drivenProperties.Length <= 0)
			return;

        Type componentType = componentThatWillDrive.GetType();
        string propName = propertyThatWillDrive;
        object propVal = GetProperty(componentType, propName, componentThatWillDrive);

        if (propVal == null)
            return;

        // The cast unboxes, so the property must be a float; an int or double value throws here.
        curPropValue = (float)propVal;

        float propertyDelta = maxForDrivingProperty - minForDrivingProperty;
        float curValDelta = curPropValue - minForDrivingProperty;

        // Example: min 0, max 10, value 15 gives 1.5, clamped to 1; value 5 gives 0.5.
        float driverT = Mathf.Clamp01(curValDelta / propertyDelta);
        for (int i = 0; i < drivenProperties.Length; ++i)
        {
            DrivenAudioParameter drivenProp = drivenProperties[i];
            if (drivenProp == null)
                continue;

            drivenProp.UpdateValue(driverT);
        }
	}
    
    /// <summary>
    /// Dotted names walk nested properties. "a.b" reads public property a, then b on a's declared
    /// type. Returns null if a name matches no public property or a property on the way is null.
    /// </summary>
    private object GetProperty(Type type, string propName, object inObj)
    {
        PropertyInfo[] props = type.GetProperties();
        
        string checkPropName = propName;
        string invokeSubProp = string.Empty;

        if (checkPropName.Contains("."))
        {
            // Splits at the first dot: "a.b.c" gives "a" now and "b.c" for the recursive call.
            checkPropName = propName.Remove(propName.IndexOf("."[0]));
            invokeSubProp = propName.Remove(0, checkPropName.Length + 1);
        }

        foreach (PropertyInfo prop in props)
        {
            if (prop.Name == checkPropName)
            {
                // The field is overwritten at each level of recursion, so it ends with the
                // innermost value read.
                _propValue = prop.GetValue(inObj, null);
                if (invokeSubProp.Length > 0 && _propValue != null)
                {
                    return GetProperty(prop.PropertyType, invokeSubProp, _propValue);
                }
                return _propValue;
            }
        }

        return null;
    }
}

[Serializable]
public class DrivenAudioParameter
{
    public string audioPropertyThatWillBeDriven = "pitch";
    public float minForAudioProperty = 0f;
    public float maxForAudioProperty = 1f;
    public AnimationCurve adjustmentCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public UnityEngine.Audio.AudioMixerGroup targetMixerGroup = null;

    public void UpdateValue(float inDriverT)
    {
        float adjustedT = adjustmentCurve.Evaluate(inDriverT);
        float targetRange = maxForAudioProperty - minForAudioProperty;
        // Example: linear curve, range 0.5 to 2, driver 0.5 gives 0.5 × 1.5 + 0.5 = 1.25.
        float currentVal = (adjustedT * targetRange) + minForAudioProperty;

        // With no mixer group the value is computed but written nowhere; the name must match a
        // parameter exposed on that mixer.
        if (targetMixerGroup != null)
            targetMixerGroup.audioMixer.SetFloat(audioPropertyThatWillBeDriven, currentVal);
    }
}
