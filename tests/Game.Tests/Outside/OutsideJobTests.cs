using System.Collections.Generic;
using System.Linq;
using GestureRecognizer;
using MiniGames.PhantomPhrenzy;
using UnityEngine;
using Xunit;

namespace Game.Tests.Outside
{
	/// <summary>
	/// Jobs of the program that go through outside code (its stand-ins): a drawn gesture.
	/// </summary>
	public class OutsideJobTests
	{
		private static List<Vector2> Line(Vector2 inFrom, Vector2 inTo, int inSteps = 12)
		{
			return Enumerable.Range(0, inSteps + 1).Select(i => Vector2.Lerp(inFrom, inTo, i / (float)inSteps)).ToList();
		}

		/// <summary>
		/// Phantom Phrenzy's gesture pad: a stroke drawn with the mouse is matched against the
		/// game's gestures off the main thread, and the result comes back on the main thread as
		/// the game's gesture type.
		/// </summary>
		[Fact]
		public void DrawnStrokeIsRecognisedAsTheClosestGesture()
		{
			Player.Reset();
			GameObject go = new GameObject("gestures");
			go.SetActive(false);
			ContinuousGestureManager pad = go.AddComponent<ContinuousGestureManager>();
			pad.strokeCamera = new GameObject("strokeCamera").AddComponent<Camera>();
			pad.Templates = new List<ContinuousGestureRecognizer.Template>
			{
				new ContinuousGestureRecognizer.Template("Horizontal", Line(new Vector2(0f, 100f), new Vector2(300f, 100f))),
				new ContinuousGestureRecognizer.Template("Vertical", Line(new Vector2(100f, 0f), new Vector2(100f, 300f))),
			};
			GestureTypes? seen = null;
			pad.OnContinuousGestureRecognition.AddListener(r => seen = pad.GetTypeFromResult(r));
			go.SetActive(true);
			Player.Step();

			// A slightly slanted downward stroke.
			List<Vector2> stroke = Line(new Vector2(400f, 500f), new Vector2(420f, 150f), 20);
			Input.SetMouse(stroke[0], 0, true);
			Player.Step();
			foreach (Vector2 p in stroke.Skip(1))
			{
				Input.SetMouse(p, 0, true);
				Player.Step();
			}
			Assert.True(pad.strokeCamera.transform.GetChild(0).GetComponent<LineRenderer>().positionCount > 10);
			Input.SetMouse(stroke[stroke.Count - 1], 0, false);
			Player.Step();

			// The match runs on a worker thread: frames go on while it works.
			for (int i = 0; i < 1000 && seen == null; i++)
			{
				Player.Step();
				System.Threading.Thread.Sleep(2);
			}
			Assert.Equal(GestureTypes.Vertical, seen);
			Assert.Equal(0, pad.strokeCamera.transform.childCount);
		}
	}
}
