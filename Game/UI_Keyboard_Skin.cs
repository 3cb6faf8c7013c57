/*
 * Holds a keyboard skin's atlas, key colors and per-skin-ID textures. GetTextureForSkinID returns
 * the texture of the first entry whose ID matches. If no entry matches, it returns
 * defaultSkinEntry, so any later duplicate of an ID is never reached.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class KeyboardSkinEntry {
	public KeyboardSkinID skinID;
	public Texture2D texture;
}

[CreateAssetMenu(menuName="Keyboard/Skin", fileName="UI_Keyboard_Skin", order=100)]
public class UI_Keyboard_Skin : ScriptableObject
{
	public UIAtlas skinAtlas;
	public Texture2D defaultSkinEntry;
	public Color colorKeyDefault;
	public Color colorKeyPressed;
	public Color colorInlineInputText;
	public Color colorKeyOutline;
	public List<KeyboardSkinEntry> skinEntries = new List<KeyboardSkinEntry>();
	
	
	public Texture2D GetTextureForSkinID(KeyboardSkinID inSkinID) {
		for (int i = 0; i < skinEntries.Count; i++) {
			if (skinEntries[i].skinID == inSkinID) {
				return skinEntries[i].texture;
			}
		}
		return defaultSkinEntry;
	}
}
