using System;
using System.Collections.Generic;
using System.Reflection;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// Which of the program's classes a window id stands for. The id is the prefab name and most often
/// the class name; the ids below name another class. When a window's prefab is missing, the bundle
/// loader gives back a blank root and the window manager adds this class to it, so the window still
/// comes up from the project's own code.
/// </summary>
public static class WindowClassMap
{
	private static readonly Dictionary<string, string> _classNameById = new Dictionary<string, string>
	{
		{ "UI_Window_Mail", "UI_Inbox" },
		{ "UI_Window_BuddyCard", "UI_BuddyCard" },
		{ "UI_Window_BuddyList", "UI_BuddyList" },
		{ "UI_Window_Settings", "UI_Settings" },
		{ "UI_Window_Shop", "UI_Shop" },
		{ "UI_Window_AvatarCustomize", "UI_AvatarCustomizer" },
		{ "UI_Window_DenCustomize", "UI_DenCustomize" },
		{ "UI_Popup_Currency", "UI_Window_Currency" },
		{ "UI_Popup_Trade_Success", "UI_Window_Trade_Success" },
		{ "UI_Window_UnlockDen", "UI_Window_LockDen" },
		{ "UI_Window_MiniGameSplash", "UI_MiniGameSplash" },
		{ "UI_Popup_ConfirmBuddy", "UI_ConfirmBuddy" },
	};

	private static Dictionary<string, Type> _typesByName;

	/// <summary>
	/// The class for window id inWindowId that fits inAsked (the type the caller opens it as):
	/// inAsked itself when it is a window class of its own, else the class the id names, else a
	/// plain popup for a popup id, else a plain window. Null when none fits.
	/// </summary>
	public static Type GetWindowClass(string inWindowId, Type inAsked)
	{
		if (inAsked != typeof(AJPWWindow) && inAsked != typeof(UIPopup) && !inAsked.IsAbstract && !inAsked.ContainsGenericParameters)
		{
			return inAsked;
		}

		string className;
		if (!_classNameById.TryGetValue(inWindowId, out className))
		{
			className = inWindowId;
		}

		Type type = FindType(className);
		if (type != null && inAsked.IsAssignableFrom(type) && !type.IsAbstract)
		{
			return type;
		}

		if (inWindowId.StartsWith("UI_Popup_", StringComparison.Ordinal) || inAsked == typeof(UIPopup))
		{
			return inAsked.IsAssignableFrom(typeof(UIPopup)) ? typeof(UIPopup) : null;
		}

		return inAsked.IsAssignableFrom(typeof(AJPWWindow)) ? typeof(AJPWWindow) : null;
	}

	/// <summary>
	/// Adds the window's class to the blank root inWindowObject (named by its window id) and returns
	/// the window. A popup class is stacked as a popup.
	/// </summary>
	public static T AddWindowClass<T>(GameObject inWindowObject) where T : AJPWWindow
	{
		Type type = GetWindowClass(inWindowObject.name, typeof(T));
		if (type == null)
		{
			return null;
		}

		// The class wakes up only once its blank parts are in place.
		bool wasActive = inWindowObject.activeSelf;
		inWindowObject.SetActive(false);
		T window = inWindowObject.AddComponent(type) as T;
		if (window != null)
		{
			AddBlankParts(window);
			if (window is UIPopup)
			{
				window.stackType = AJPWWindow.StackType.Popup;
			}
		}
		inWindowObject.SetActive(wasActive);
		return window;
	}

	/// <summary>
	/// The older generation's form: adds the UIWindow class the id names to the blank root (null
	/// when the id names none).
	/// </summary>
	public static UIWindow AddOldWindowClass(GameObject inWindowObject)
	{
		string className;
		if (!_classNameById.TryGetValue(inWindowObject.name, out className))
		{
			className = inWindowObject.name;
		}
		Type type = FindType(className);
		if (type == null || !typeof(UIWindow).IsAssignableFrom(type) || type.IsAbstract)
		{
			return null;
		}

		bool wasActive = inWindowObject.activeSelf;
		inWindowObject.SetActive(false);
		UIWindow window = inWindowObject.AddComponent(type) as UIWindow;
		AddBlankParts(window);
		inWindowObject.SetActive(wasActive);
		return window;
	}

	/// <summary>
	/// Gives each empty field the prefab would have filled with an engine or widget part (a
	/// GameObject, a label, a slider, a table, ...) a blank child of that kind named like the field;
	/// empty lists and arrays become empty ones. A [Serializable] holder of the program's (a struct or
	/// class of settings and parts) is filled the same way, its parts under the part that holds it. A
	/// field that can hold a part above it (the window a page system links to, a back-reference)
	/// gets that part. Else a field of one of the program's own parts, or a window's field of a window,
	/// gets a blank child with that part (a window's named after its class, the id it is looked up by), filled the same
	/// way, and its parts once more (a window inside as a window of its own: a class met above is
	/// linked, so this ends); a child window stays inactive until opened. A field named as a
	/// prefab or a template gets its part under an inactive holder, as a template to copy.
	/// </summary>
	public static void AddBlankParts(MonoBehaviour inWindow, int inDepth = 0)
	{
		for (Type type = inWindow.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			AddBlankParts(inWindow, inWindow, type, inDepth, 0);
		}
	}

	/// <summary>Fills the fields that inType declares on inHolder: the part inPart itself or a holder inside it.</summary>
	private static void AddBlankParts(MonoBehaviour inPart, object inHolder, Type inType, int inDepth, int inHolderDepth)
	{
		foreach (FieldInfo field in inType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			if (field.IsInitOnly || field.IsLiteral || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) || field.IsDefined(typeof(NonSerializedAttribute), true))
			{
				continue;
			}

			// A page list's first object is the window's own extra button, where it has one: left empty.
			if (inHolder is UI_PageSystem.PageSystemInfo && field.Name == "firstObjectInList")
			{
				continue;
			}

			object value = field.GetValue(inHolder);
			Type fieldType = field.FieldType;
			if (fieldType.IsArray)
			{
				if (value == null) { field.SetValue(inHolder, Array.CreateInstance(fieldType.GetElementType(), 0)); }
				continue;
			}
			if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
			{
				if (value == null) { field.SetValue(inHolder, Activator.CreateInstance(fieldType)); }
				continue;
			}
			bool ownPart = fieldType.Assembly == typeof(WindowClassMap).Assembly;
			// A serializable class field (an event, a settings block) is never empty in a prefab.
			if (!typeof(UnityEngine.Object).IsAssignableFrom(fieldType) && fieldType != typeof(string) && !typeof(Delegate).IsAssignableFrom(fieldType)
				&& fieldType.IsDefined(typeof(SerializableAttribute), false) && !fieldType.IsAbstract && !fieldType.IsPrimitive && !fieldType.IsEnum)
			{
				if (value == null && fieldType.IsClass && fieldType.GetConstructor(Type.EmptyTypes) != null)
				{
					value = Activator.CreateInstance(fieldType);
					field.SetValue(inHolder, value);
				}
				// The program's own holders are filled, a boxed struct set back; a holder in a holder once more.
				if (value != null && ownPart && inHolderDepth < 2)
				{
					for (Type type = fieldType; type != null && type != typeof(object) && type != typeof(ValueType); type = type.BaseType)
					{
						AddBlankParts(inPart, value, type, inDepth, inHolderDepth + 1);
					}
					if (fieldType.IsValueType) { field.SetValue(inHolder, value); }
				}
				continue;
			}
			if (value != null && (!(value is UnityEngine.Object) || (value as UnityEngine.Object) != null))
			{
				continue;
			}
			// A program class built on a widget of the UI library (an input, a button) is a widget.
			Type library = fieldType;
			while (library != null && library.Assembly == typeof(WindowClassMap).Assembly) { library = library.BaseType; }
			bool widget = ownPart && library != typeof(MonoBehaviour) && typeof(Component).IsAssignableFrom(fieldType);
			if (ownPart && !widget)
			{
				if (typeof(MonoBehaviour).IsAssignableFrom(fieldType) && fieldType != typeof(AJPWWindow) && fieldType != typeof(UIPopup) && fieldType != typeof(ManagedBehaviour))
				{
					Component[] above = inPart.GetComponentsInParent(fieldType, true);
					if (above.Length > 0)
					{
						field.SetValue(inHolder, above[0]);
						continue;
					}
				}
				// Only a window holds windows: a part's or a holder's window field links the window it is
				// in (a page system's window). A page system's search and sort tools are the window's own,
				// where it has them.
				bool linkOnly = ((typeof(AJPWWindow).IsAssignableFrom(fieldType) || typeof(UIWindow).IsAssignableFrom(fieldType))
					&& (inHolderDepth > 0 || !(inPart is AJPWWindow || inPart is UIWindow)))
					|| (inHolder is UI_PageSystem.PageSystemInfo && fieldType != typeof(UI_PageSystem_PageCounter));
				if (inDepth > 1 || linkOnly || !typeof(MonoBehaviour).IsAssignableFrom(fieldType))
				{
					continue;
				}
			}
			if (widget && inDepth > 2)
			{
				continue;
			}

			Component own = !ownPart && typeof(Component).IsAssignableFrom(fieldType) && !typeof(Transform).IsAssignableFrom(fieldType) ? inPart.GetComponent(fieldType) : null;
			if (own != null)
			{
				// The root's own part (the window's panel).
				field.SetValue(inHolder, own);
			}
			else if (fieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract))
			{
				bool window = typeof(AJPWWindow).IsAssignableFrom(fieldType) || typeof(UIWindow).IsAssignableFrom(fieldType);
				GameObject part = new GameObject(window && fieldType != typeof(AJPWWindow) && fieldType != typeof(UIPopup) ? fieldType.Name : field.Name);
				part.transform.SetParent(inPart.transform, false);
				if (field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || field.Name.IndexOf("template", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					// A template stays active, as a prefab is, under an inactive holder: copies come up active.
					GameObject holder = new GameObject(field.Name + " (template)");
					holder.SetActive(false);
					holder.transform.SetParent(inPart.transform, false);
					part.transform.SetParent(holder.transform, false);
				}
				if (fieldType == typeof(GameObject))
				{
					// A loading group shows only while something loads.
					part.SetActive(field.Name.IndexOf("loading", StringComparison.OrdinalIgnoreCase) < 0);
					field.SetValue(inHolder, part);
				}
				else if (typeof(Transform).IsAssignableFrom(fieldType))
				{
					// A window that keeps an engine body reads it from its moving part (a wheel), which holds it in the prefab.
					if (Array.Exists(inType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), f => f.FieldType == typeof(Rigidbody)))
					{
						part.AddComponent<Rigidbody>().useGravity = false;
					}
					// A layout part (RectTransform) is that kind of transform.
					field.SetValue(inHolder, part.AddComponent(fieldType));
				}
				else
				{
					if (typeof(CoreAudioSource).IsAssignableFrom(fieldType))
					{
						// A sound's prefab holds the engine source it plays through.
						part.AddComponent<AudioSource>().playOnAwake = false;
					}
					if (window)
					{
						// A window inside a window stays hidden, its work not begun, until it is opened.
						part.SetActive(false);
					}
					Component added = part.AddComponent(fieldType);
					field.SetValue(inHolder, added);
					if (ownPart)
					{
						// With the parts its class requires beside it (a colour wheel's ring menu).
						foreach (MonoBehaviour required in part.GetComponents<MonoBehaviour>())
						{
							if (required != added && required.GetType().Assembly == typeof(WindowClassMap).Assembly)
							{
								AddBlankParts(required, inDepth + 1);
							}
						}
						// A window inside is filled as a window of its own.
						AddBlankParts((MonoBehaviour)added, window ? 0 : inDepth + 1);
					}
				}
			}
		}
	}

	private static Type FindType(string inClassName)
	{
		if (_typesByName == null)
		{
			_typesByName = new Dictionary<string, Type>();
			foreach (Type type in typeof(WindowClassMap).Assembly.GetTypes())
			{
				if (typeof(MonoBehaviour).IsAssignableFrom(type) && !_typesByName.ContainsKey(type.Name))
				{
					_typesByName[type.Name] = type;
				}
			}
		}

		Type found;
		_typesByName.TryGetValue(inClassName, out found);
		return found;
	}
}
