using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The login part's layouts: the actors' loading spiral (UI/Windows/UI_Actor_Loading), which an
	/// avatar shows while it builds (the account-creation avatars, den items).
	/// </summary>
	public static partial class Prefabs
	{
		static partial void AddLoginLayouts(Dictionary<string, Func<string, GameObject>> ioLayouts)
		{
			ioLayouts.Add("ui_actor_loading", inName =>
			{
				GameObject spiral = NewPrefab(inName);
				GameObject group = new GameObject("LoadingSpiral");
				group.transform.SetParent(spiral.transform, false);
				spiral.AddComponent<UI_Actor_LoadingSpiral>().groupLoadingSpiral = group;
				return spiral;
			});
		}
	}
}
