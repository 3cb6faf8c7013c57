using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.iOS;

namespace GameStart
{
	/// <summary>
	/// The AR level (MiniGameChartData 45163, level 45164 "AR"), which the HUD's AR button loads like
	/// a minigame: its AR toolkit (blank art), whose start opens the AR window, with the AR camera
	/// the window drives, the plane finder and the scanning effect. The AR camera's device check
	/// switches it off on a device with no AR (this machine), so no plane is found; the window's close
	/// goes back to the previous level.
	/// </summary>
	public static partial class Scenes
	{
		private static void AddWorldAR(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("AR", (root, manager) =>
			{
				GameObject toolkit = NewChild(root, "AR_Toolkit");
				GameObject camera = NewChild(toolkit, "AR_Camera");
				camera.AddComponent<Camera>().enabled = false;
				camera.AddComponent<AR_Camera>().type = AR_Camera.Type.AR;
				camera.AddComponent<AR_DeviceCompatibilityCheck>();
				NewChild<AJARGeneratePlane>(toolkit, "GeneratePlanes");
				NewChild<PointCloudParticleExample>(toolkit, "FX_Scanning");
				toolkit.AddComponent<AR_Toolkit>();
			});
		}
	}
}
