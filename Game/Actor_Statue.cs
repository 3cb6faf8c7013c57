using System.Collections;
using System.Collections.Generic;

public class Actor_Statue : ActorBase
{
	[RootSelector("Statue Color", "ColorChartData", false, false)]
	public string statueColor;
	
	public override void MOnEnable ()
	{
		base.MOnEnable ();
		StartCoroutine(SetDirty());
	}

	/// <summary>
	/// Waits until the mesh and its accessories are built, because the animations to freeze only
	/// exist after that.
	/// </summary>
	private IEnumerator SetDirty()
	{
		while(Mesh == null || Mesh.finishedBuilding == false)
		{
			yield return null;
		}
		while(Mesh.finishedBuildingAccessories == false)
		{
			yield return null;
		}
		List<UnityEngine.Animation> animators = TransformExtensions.GetAllComponentsOfType<UnityEngine.Animation>(Mesh.OffsetBase);
		for(int i = 0; i < animators.Count; i++)
		{
			// Disabling every Animation keeps the statue in a fixed pose.
			animators[i].enabled = false;
		}
		yield return null;	//Had to add this here as setting animators.enabled false and then changing eye quality right away causes momentary freeze of avi.
		//Only low eyes for statues
		Mesh.SetEyeQuality(AssetQualityLevel.Low);
	}
}
