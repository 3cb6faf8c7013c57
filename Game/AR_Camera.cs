using UnityEngine;

public class AR_Camera : MonoBehaviour 
{
	/// <summary>
	/// World for the world cameras; AR for the camera that the AR viewer drives (UI_Window_AJAR picks it).
	/// </summary>
	public Type type;
	
	public enum Type
	{
		World,
		AR
	}
}
