using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The bundles part of the scenes: the hub's featured bundle sign (FeaturedBundleItem over the bundle
	/// list, ListChartData 34392), a world object touched on the World touch layer; it opens the one
	/// buyable bundle's details, or the bundle list when several are on sale.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The bundles on offer (ListChartData over BundlePackChartData).</summary>
		public const string BUNDLE_LIST = "34392";

		static partial void AddDenShopBundleScenes(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			AddToLevel(ioScenes, "TownCenter", root =>
			{
				// The sign (blank art): its mesh shows the first bundle's icon, its collider takes the touch.
				GameObject sign = NewChild(root, "FeaturedBundle");
				sign.transform.position = new Vector3(2f, 1f, 6f);
				sign.layer = GetLayer.InteractableCollision();
				sign.AddComponent<BoxCollider>();
				FeaturedBundleItem item = sign.AddComponent<FeaturedBundleItem>();
				item.listDefID = BUNDLE_LIST;
				item.signMesh = sign.AddComponent<MeshRenderer>();
				item.signMesh.material = new Material(Shader.Find("Unlit/Color"));
				item.groupLoading = NewChild(sign, "Loading");
				Touchable touch = sign.AddComponent<Touchable>();
				touch.UsesTouchLayerID = "34330";
				touch.isSelectable = false;
			});
		}
	}
}
