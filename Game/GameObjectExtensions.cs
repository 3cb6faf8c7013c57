using UnityEngine;

/// <summary>
/// Extensions on GameObject.
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// Puts the object and every object below it on the layer.
	/// </summary>
	public static void SetLayerRecursively(this GameObject inObject, int inLayer)
	{
		if (inObject == null)
		{
			return;
		}

		inObject.transform.SetLayer(inLayer);
	}

	public static void SetActiveUI(this GameObject inObject, bool inActive)
	{
		SharedUtils.SetActiveUI(inObject, inActive);
	}

	public static void PlayTweenGroup(this GameObject inObject, int inTweenGroup, bool inForward = true, bool inStartOver = true)
	{
		UIUtils.PlayTweenGroup(inObject, inTweenGroup, inForward, inStartOver);
	}

	/// <summary>
	/// Adds a component of the template's type and copies the template's public fields and
	/// settable properties onto it.
	/// </summary>
	public static T AddComponentCopy<T>(this GameObject inObject, T inTemplate) where T : Component
	{
		T copy = inObject.AddComponent(inTemplate.GetType()) as T;
		System.Type type = inTemplate.GetType();

		foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
		{
			field.SetValue(copy, field.GetValue(inTemplate));
		}

		foreach (System.Reflection.PropertyInfo property in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
		{
			if (!property.CanWrite || !property.CanRead || property.GetIndexParameters().Length > 0 ||
				property.DeclaringType == typeof(Component) || property.DeclaringType == typeof(Object) ||
				property.Name == "name" || property.Name == "tag" || property.Name == "hideFlags")
			{
				continue;
			}

			try
			{
				property.SetValue(copy, property.GetValue(inTemplate, null), null);
			}
			catch (System.Exception)
			{
				// Properties the component refuses to take over (e.g. read-only at run time) keep
				// their defaults.
			}
		}
		return copy;
	}
}
