/*
 * A ScriptableObject asset whose only content is an editable list of textures.
 */
using UnityEngine;

public class WindowSkin : ScriptableObject
{
	public System.Collections.Generic.List<UnityEngine.Texture> skinTextures = new System.Collections.Generic.List<UnityEngine.Texture>();

}
