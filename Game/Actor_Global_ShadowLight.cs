/*
 * Exposes the enabled shadow light, whose transform Actor_Global_Light rotates.
 */
using UnityEngine;
 
public class Actor_Global_ShadowLight : MonoBehaviour
{
	public static Actor_Global_ShadowLight instance = null;
	
	void OnEnable()
	{
		instance = this;
	}
	
	void OnDisable()
	{
		instance = null;
	}
}
