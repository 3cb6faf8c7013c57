using UnityEngine;

/// <summary>
/// Keeps its object (a root object, or the root it sits under) alive across scene loads.
/// </summary>
public class CoreDoNotDestroyOnLoad : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(transform.root.gameObject);
	}
}
