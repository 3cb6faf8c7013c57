/*
 * Tags an object with a tutorial category chosen in the inspector. NONE is 10, and the others are
 * 0 to 3.
 */
using UnityEngine;

public class UI_TutorialObject : MonoBehaviour {

	public Type type;
	public enum Type{
		DISABLE,
		AVATAR,
		EMOTE,
		CURRENCY,
		NONE = 10
	}
}
