using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bundled settings of the customizer backgrounds: one entry per kind of customizer (normal,
/// member, best dressed) with the bundle ids of its 3D environment and of the buddy-card
/// background.
/// </summary>
public class CustomizerData : ScriptableObject
{
	public enum ECustomizerType
	{
		NONE = 0,
		CUSTOMIZER = 1,
		CUSTOMIZER_MEMBER = 2,
		CUSTOMIZER_BESTDRESSED = 3
	}

	[System.Serializable]
	public class CustomizerInfo
	{
		public ECustomizerType type;
		public string environmentBundleID;
		public string buddyCardBGBundleID;
	}

	public List<CustomizerInfo> customizerInfos = new List<CustomizerInfo>();

	public CustomizerInfo GetCustomizerInfo(ECustomizerType inType)
	{
		for (int i = 0; i < customizerInfos.Count; i++)
		{
			if (customizerInfos[i] != null && customizerInfos[i].type == inType)
			{
				return customizerInfos[i];
			}
		}
		return null;
	}
}
