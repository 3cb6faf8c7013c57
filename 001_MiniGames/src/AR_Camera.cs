using UnityEngine;

public class AR_Camera : MonoBehaviour 
{
	/// <summary>
	/// World is the only value, so every camera carries the same type.
	/// </summary>
	public Type type;
	
	public enum Type
	{
		World
	}
}
