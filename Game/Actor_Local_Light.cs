/*
 * Holds per-area lighting overrides and registers itself with Actor_Global_Light while enabled.
 * Each override flag decides whether its matching value replaces the global default.
 */
using UnityEngine;
 
[ExecuteInEditMode]
public class Actor_Local_Light : MonoBehaviour
{
	public bool overrideDefaultLightPosition = false;
	public bool overrideDefaultLightColor = false;
	
	public Vector3 lightPosition = new Vector3(-5572.5f, 2.2537f, 4147.9f);
	public Color lightColor = Color.white;
 
	public bool overrideDefaultShadowLightRotation = false;
	public bool overrideDefaultShadowLightColor = false;
 
	public Vector3 shadowLightRotation = new Vector3(49.0f, 36.0f, -36.0f);
	public Color shadowLightColor = Color.black;
	
	void OnDrawGizmos()
	{
		// Outside play mode, drawing gizmos calls the global light's Update, so edits are pushed
		// to the shaders.
		if(Application.isPlaying == false)
		{
			if(Actor_Global_Light.instance == null)
			{
				return;
			}
			
			Actor_Global_Light.instance.Update();
		}
	}
	
	void OnEnable()
	{
		Actor_Global_Light.RegisterLocalLight(this);
	}
	
	void OnDisable()
	{
		Actor_Global_Light.UnregisterLocalLight(this);
	}
}
