/*
 * Registers the "MG_Bowling" level builder and fills a bowling manager's game object with its
 * lane, gutters, touch area, pins, ball, pin setter, effects, player places and UI, setting each
 * on the manager's fields. The lane constants fix where the lane, gutters and ball sit. The UI's
 * popups are hidden by reflection and its buttons are wired to the UI manager's handlers by method
 * name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MiniGames.Bowling;
using UnityEngine;

namespace GameStart
{
	/// <summary>Bowling's level.</summary>
	public static partial class Scenes
	{
		static partial void AddMiniGameScenesBowling(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			// The cast throws if the component given for this level is not a BowlingGameManager;
			// the root argument is ignored, and the manager's own game object is built on instead.
			ioScenes.Add("MG_Bowling", (root, manager) => FillBowling((BowlingGameManager)manager));
		}

		private const float BOWLING_LANE_X = -0.3f, BOWLING_LANE_WIDTH = 8.6f, BOWLING_LANE_START = -10f, BOWLING_LANE_END = 8.5f;

		/// <summary>
		/// The lane (its top at y 0, open at the far end: what passes the pins falls into the pit),
		/// the gutter walls along its sides, the ten pins in their triangle (each a body with its
		/// collider, model and poof), the ball (its body "BallBody" on the lane, the aiming paw), the
		/// flat touch area the swipe is read on (layer TouchCollision), the camera behind the ball,
		/// the pin setter (its "SetPins" take calls PinResetReady as it ends), the strike and spare
		/// effects, the turkey, the players' places and the UI (its popups closed, its buttons).
		/// </summary>
		private static void FillBowling(BowlingGameManager inGame)
		{
			GameObject root = inGame.gameObject;
			inGame.overrideGravity = new Vector3(0f, -20f, 0f);
			inGame.gameCamera = GameCamera(root, new Vector3(BOWLING_LANE_X, 5f, -15f), new Vector3(20f, 0f, 0f));
			// With the constants, length = 8.5 - (-10) = 18.5 and middle = (8.5 + -10) / 2 =
			// -0.75.
			float length = BOWLING_LANE_END - BOWLING_LANE_START, middle = (BOWLING_LANE_END + BOWLING_LANE_START) / 2f;
			BoxCollider lane = NewChild<BoxCollider>(root, "Lane");
			// A 1-high box centred at y -0.5 puts the lane's top face at y 0.
			lane.transform.localPosition = new Vector3(BOWLING_LANE_X, -0.5f, middle);
			lane.size = new Vector3(BOWLING_LANE_WIDTH, 1f, length);
			foreach (float side in new[] { -1f, 1f })
			{
				BoxCollider gutter = NewChild<BoxCollider>(root, side < 0f ? "GutterLeft" : "GutterRight");
				gutter.gameObject.AddComponent<BowlingWallBody>();
				// Each 0.5-wide gutter sits flush outside the lane: the left one is centred at
				// -0.3 - (4.3 + 0.25) = -4.85, so its inner face is at -4.6, the lane's left edge.
				gutter.transform.localPosition = new Vector3(BOWLING_LANE_X + side * (BOWLING_LANE_WIDTH / 2f + 0.25f), 0f, middle);
				gutter.size = new Vector3(0.5f, 2f, length);
			}
			BoxCollider touch = NewChild<BoxCollider>(root, "TouchArea");
			touch.gameObject.layer = LayerMask.NameToLayer("TouchCollision");
			touch.isTrigger = true;
			touch.transform.localPosition = new Vector3(BOWLING_LANE_X, 0f, 0f);
			touch.size = new Vector3(60f, 0.02f, 80f);

			inGame._pins = NewChild(root, "Pins");
			// All ten convex pin colliders share this one mesh, whose bounds are a 0.5 by 1.5 by
			// 0.5 box standing on y 0.
			Mesh pinShape = new Mesh { bounds = new Bounds(new Vector3(0f, 0.75f, 0f), new Vector3(0.5f, 1.5f, 0.5f)) };
			// Rows 0 to 3 hold row + 1 pins each, 1 + 2 + 3 + 4 = 10 pins; n runs across rows so
			// they are named Pin0 to Pin9.
			for (int row = 0, n = 0; row < 4; row++)
			{
				for (int k = 0; k <= row; k++, n++)
				{
					BowlingPin pin = NewChild<BowlingPin>(inGame._pins, "Pin" + n);
					pin.body = NewChild<Rigidbody>(pin.gameObject, "Body");
					// k - row / 2 centres each row on the lane, e.g. row 3 gives offsets -1.5,
					// -0.5, 0.5, 1.5; rows step 0.9 from z 5 to 7.7, the single head pin nearest
					// the ball.
					pin.body.transform.localPosition = new Vector3(BOWLING_LANE_X + (k - row / 2f), 0f, 5f + row * 0.9f);
					pin.body.angularDrag = 2f;
					pin.meshCollider = pin.body.gameObject.AddComponent<MeshCollider>();
					pin.meshCollider.sharedMesh = pinShape;
					pin.meshCollider.convex = true;
					pin.bowlingPinBody = pin.body.gameObject.AddComponent<BowlingPinBody>();
					pin.mesh = Mesh(pin.body.gameObject, "Mesh").gameObject;
					pin.destroyFX = NewChild(pin.body.gameObject, "DestroyFX");
					pin.destroyFX.SetActive(false);
				}
			}

			inGame._ball = NewChild<BowlingInputHandler>(root, "Ball");
			inGame._ball._throwForce = 1000f;
			inGame._ball._leftRightVelocity = 3f;
			inGame._ball._leftRightPaw = NewChild(inGame._ball.gameObject, "Paw");
			inGame._ball._leftRightPaw.SetActive(false);
			Rigidbody ball = NewChild<Rigidbody>(inGame._ball.gameObject, "BallBody");
			ball.mass = 5f;
			// Two units past the lane's start at -10; y 0.5 with the 0.5 radius rests the ball on
			// the lane top.
			ball.transform.localPosition = new Vector3(BOWLING_LANE_X, 0.5f, -8f);
			ball.gameObject.AddComponent<SphereCollider>().radius = 0.5f;
			inGame._ballRenderer = ball.gameObject.AddComponent<MeshRenderer>();

			inGame._phantomPinSetter = NewChild<Animator>(root, "PinSetter");
			inGame._phantomPinSetter.gameObject.AddComponent<PinReset>();
			AnimationClip setPins = new AnimationClip { name = "SetPins" };
			setPins.SetLength(1f);
			setPins.AddEvent(new AnimationEvent { functionName = "PinResetReady", time = 1f });
			inGame._phantomPinSetter.runtimeAnimatorController = new RuntimeAnimatorController();
			inGame._phantomPinSetter.runtimeAnimatorController.SetClips(setPins);
			inGame._phantomPinSetter.runtimeAnimatorController.SetTriggerState("SetPins", "SetPins");

			inGame._FXStrike = Template(root, "FXStrike");
			inGame._FXSpare = Template(root, "FXSpare");
			inGame._avatarPos1 = NewChild(root, "AvatarPos1");
			inGame._avatarPos1.transform.localPosition = new Vector3(BOWLING_LANE_X - 6f, 0f, -9f);
			inGame._avatarPos2 = NewChild(root, "AvatarPos2");
			inGame._avatarPos2.transform.localPosition = new Vector3(BOWLING_LANE_X + 6f, 0f, -9f);
			inGame._FXTurkey = NewChild<BowlingTurkeyFX>(root, "Turkey");
			// The turkey's own _FXTurkey is read right after, so FillScene must have set it or
			// SetActive throws.
			FillScene(inGame._FXTurkey, root, 1);
			inGame._FXTurkey._FXTurkey.SetActive(false);

			PVP_Bowling_UI_Manager ui = GameUI<PVP_Bowling_UI_Manager>(root, "UI");
			// Each public GameObject field named obj_ is hidden unless its name ends in Scorecard;
			// every such field must already hold an object, as a null one throws at SetActive.
			foreach (FieldInfo field in typeof(PVP_Bowling_UI_Manager).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (field.FieldType == typeof(GameObject) && field.Name.StartsWith("obj_", StringComparison.Ordinal) && !field.Name.EndsWith("Scorecard", StringComparison.Ordinal))
				{
					((GameObject)field.GetValue(ui)).SetActive(false);
				}
			}
			ui.lbl_numGemsEarned.gameObject.AddComponent<UI_Tick>();
			// The method names must match handlers on the UI manager, since the delegate finds
			// them by name.
			BowlingButton(ui.btn_closeGame, ui, "btnClicked_close_confirmation");
			BowlingButton(ui.btn_quitConfirmationYes, ui, "btnClicked_close_yes");
			BowlingButton(ui.btn_quitConfrimationNo, ui, "btnClicked_close_no");
			BowlingButton(ui.btn_closeHowToPlay, ui, "btnClicked_closeHowToPlay");
			BowlingButton(ui.btn_closeEndGamePopup, ui, "btnClicked_closeEndGamePopup");
			inGame.uiManager = ui;
		}

		/// <summary>A UI button whose click calls the UI manager's method.</summary>
		private static void BowlingButton(UIButton inButton, MonoBehaviour inTarget, string inMethod)
		{
			EventDelegate.Add(inButton.onClick, new EventDelegate(inTarget, inMethod));
		}
	}
}
