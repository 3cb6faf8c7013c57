// Stand-in for the UI widget library's property reference (not the library): names a field or
// property of a component and reads its value through reflection.
using System;
using System.Reflection;
using UnityEngine;

[Serializable]
public class PropertyReference
{
    [SerializeField] Component mTarget;
    [SerializeField] string mName;

    public Component target { get => mTarget; set => mTarget = value; }
    public string name { get => mName; set => mName = value; }

    public object Get()
    {
        if (mTarget == null || string.IsNullOrEmpty(mName)) return null;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        Type type = mTarget.GetType();
        FieldInfo field = type.GetField(mName, flags);
        if (field != null) return field.GetValue(mTarget);
        PropertyInfo property = type.GetProperty(mName, flags);
        return property != null && property.CanRead ? property.GetValue(mTarget, null) : null;
    }
}
