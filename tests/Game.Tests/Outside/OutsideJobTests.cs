using System.Collections.Generic;
using System.Linq;
using Game.Tests.DenShop;
using GestureRecognizer;
using MiniGames.PhantomPhrenzy;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Outside
{
	/// <summary>
	/// Jobs of the program that go through outside code (its stand-ins): a drawn gesture, a pet's
	/// state machine.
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

		/// <summary>
		/// A pet placed in my den (its den item creates the pet actor from its prefab and starts its
		/// state machine) has no owner to follow, so it wanders about its item; when the den is
		/// customized the program stops its play and starts it wandering again.
		/// </summary>
		[Fact]
		public void DenPetWandersAndStartsAgainWhenTheDenIsCustomized()
		{
			using (new DenShopWorld())
			{
				DenShopWorld.CloseTheLoginWindows();
				DenShopWorld.AdoptAPetAndPlaceItInTheDen();
				Actor_Pet pet = null;
				// The den item's pet (not the one that follows the avatar).
				Assert.True(DenShopWorld.Wait(() => (pet = Object.FindObjectsOfType<Actor_Pet>().FirstOrDefault(p => p.GetComponentInParent<DenItem>() != null)) != null, 300));
				// Started with no owner, it wanders: its mover finds paths.
				Assert.True(DenShopWorld.Wait(() => pet.Mover.NavType == ActorMoverNavType.StandardPathFind && pet.Mover.navMaxSpeed == 9f));
				Assert.Null(pet.OwnerActor);
				// Frames go by and nothing else sets its mover.
				pet.Mover.navMaxSpeed = 1f;
				pet.Mover.NavType = ActorMoverNavType.SmoothFollowTarget;
				Player.Run(5);
				Assert.Equal(1f, pet.Mover.navMaxSpeed);

				// Customizing the den (the HUD's button) stops its play: the pet moves on to following or
				// wandering, whose Enter readies its mover for path finding.
				UI_HUD.instance.BtnClicked_Mode_Customize();
				Assert.True(DenShopWorld.Wait(() => UI_DenCustomize.instance != null && UI_DenCustomize.instance.IsOpen, 600));
				Assert.Equal(9f, pet.Mover.navMaxSpeed);
				Assert.Equal(ActorMoverNavType.StandardPathFind, pet.Mover.NavType);
			}
		}
	}
}
