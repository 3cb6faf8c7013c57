/*
 * Pushes lighting settings into global shader properties each Update, only when a value differs
 * from the cached copy of what was last sent. Local lights add themselves to a shared static list,
 * and the last entry in that list can override each default value one flag at a time. The
 * component also runs in edit mode, where local lights refresh it from their gizmo drawing.
 */
using UnityEngine;
using System.Collections.Generic;
 
[ExecuteInEditMode]
public class Actor_Global_Light : MonoBehaviour
{
	/// <summary>
	/// Set when enabled and cleared when disabled. Disabling any instance clears it, even if
	/// another enabled instance is still around.
	/// </summary>
	public static Actor_Global_Light instance = null;
	
	void OnEnable()
	{
		instance = this;
	}
	
	void OnDisable()
	{
		instance = null;
	}
 
	/// <summary>
	/// The _last fields cache the values that were last pushed, so unchanged values send nothing to
	/// the shader. The textures start null on both sides, so nothing is sent until a texture is
	/// assigned.
	/// </summary>
	Texture2D _lastBrdfTexture = null;
	public Texture2D brdfTexture = null;
 
	Texture2D _lastEyeBrdfTexture = null;
	public Texture2D eyeBrdfTexture = null; 
	
	/// <summary>
	/// Static, so it is shared by every instance. The Contains checks keep each light in the list
	/// at most once.
	/// </summary>
	static List<Actor_Local_Light> _localLightList = new List<Actor_Local_Light>();
	
	public static void RegisterLocalLight(Actor_Local_Light inLight)
	{
		if(_localLightList.Contains(inLight))
		{
			return;
		}
		
		_localLightList.Add(inLight);
	}
	
	public static void UnregisterLocalLight(Actor_Local_Light inLight)
	{
		if(!_localLightList.Contains(inLight))
		{
			return;
		}
		
		_localLightList.Remove(inLight);
	}
 
	Color _lastLightColor;
	public Color defaultLightColor = Color.white;
 
	Vector3 _lastShadowLightRotation;
	public Vector3 defaultShadowLightRotation = new Vector3(49.0f, 36.0f, -36.0f);
	Color _lastShadowLightColor;
	public Color defaultShadowLightColor = new Color(0.25f, 0.0f, 0.25f, 0.5f);
	
	/// <summary>
	/// Only the last list entry is consulted. If it leaves this flag off, the default is used even
	/// when an earlier light overrides it.
	/// </summary>
	Vector3 position
	{
		get
		{
			if(_localLightList.Count > 0 && _localLightList[_localLightList.Count-1].overrideDefaultLightPosition)
			{
				return _localLightList[_localLightList.Count-1].lightPosition;
			}
			
			return defaultLightPosition;
		}
	}
	
	Color lightColor
	{
		get
		{
			if(_localLightList.Count > 0 && _localLightList[_localLightList.Count-1].overrideDefaultLightColor)
			{
				return _localLightList[_localLightList.Count-1].lightColor;
			}
			
			return defaultLightColor;
		}
	}
 
	Vector3 shadowLightRotation
	{
		get
		{
			if(_localLightList.Count > 0 && _localLightList[_localLightList.Count-1].overrideDefaultShadowLightRotation)
			{
				return _localLightList[_localLightList.Count-1].shadowLightRotation;
			}
			
			return defaultShadowLightRotation;
		}
	}
	
	Color shadowLightColor
	{
		get
		{
			if(_localLightList.Count > 0 && _localLightList[_localLightList.Count-1].overrideDefaultShadowLightColor)
			{
				return _localLightList[_localLightList.Count-1].shadowLightColor;
			}
			
			return defaultShadowLightColor;
		}
	}
 
	Vector3 _lastPosition = Vector3.zero;
	public Vector3 defaultLightPosition = new Vector3(-5572.5f, 2.2537f, 4147.9f);
	
	public void Update()
	{
		if(brdfTexture != _lastBrdfTexture)
		{
			_lastBrdfTexture = brdfTexture;
			Shader.SetGlobalTexture("_AJ_Global_BRDF", brdfTexture);
		}
 
		if(eyeBrdfTexture != _lastEyeBrdfTexture)
		{
			_lastEyeBrdfTexture = eyeBrdfTexture;
			Shader.SetGlobalTexture("_AJ_Global_Eye_BRDF", eyeBrdfTexture);
		}
	
		// The cache is updated only once the shadow light exists, so a pending rotation is applied
		// as soon as that light appears.
		if(_lastShadowLightRotation != shadowLightRotation)
		{
			if(Actor_Global_ShadowLight.instance != null)
			{
				_lastShadowLightRotation = shadowLightRotation;
				Actor_Global_ShadowLight.instance.transform.eulerAngles = _lastShadowLightRotation;
			}
		}
		
		// A change in any one of these three values resends all three.
		if(_lastPosition != position || _lastLightColor != lightColor || _lastShadowLightColor != shadowLightColor)
		{
			_lastPosition = position;
			Shader.SetGlobalVector("_AJ_Global_Light_Pos", _lastPosition);
		
			_lastLightColor = lightColor;
			Shader.SetGlobalColor("_AJ_Global_Light_Color", _lastLightColor);
			
			_lastShadowLightColor = shadowLightColor;
			Shader.SetGlobalColor("_AJ_Global_Shadow_Color", _lastShadowLightColor);
		}
	}
}
