using System;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The world levels' ground and the hub's interactives (blank art). Every world level gets ground
	/// on layer TouchCollision, which a tap casts at to walk there and the avatar stands on. The hub
	/// (spawn point at its root) holds, each apart from the others and from the paths to them: a lamp
	/// a touch switches, a shop's trigger that shows its sign, a dance floor whose effect starts when
	/// a player dances on it (its reward: RewardChartData 24701), a ball pit that fills on a timer,
	/// a slide, a teleporter pad, a trampoline, a gate to the beach (1448) and a secret area's gate
	/// to the carnival (37842) that lets only tigers (avatar 3) through.
	/// </summary>
	public static partial class Scenes
	{
		public static readonly Vector3 HubLamp = new Vector3(3f, 0.5f, -2f);
		public static readonly Vector3 HubShop = new Vector3(10f, 0f, 8f);
		public static readonly Vector3 HubDanceFloor = new Vector3(-10f, 0f, 12f);
		public static readonly Vector3 HubBallPit = new Vector3(12f, 0.5f, 16f);
		public static readonly Vector3 HubSlide = new Vector3(-8f, 0f, 20f);
		public static readonly Vector3 HubSlideEnd = new Vector3(-18f, 0f, 30f);
		public static readonly Vector3 HubTeleporter = new Vector3(6f, 0f, 22f);
		public static readonly Vector3 HubTeleporterTarget = new Vector3(16f, 0f, 34f);
		public static readonly Vector3 HubTrampoline = new Vector3(-6f, 0f, -1f);
		public static readonly Vector3 HubBeachGate = new Vector3(0f, 0f, 30f);
		public static readonly Vector3 HubSecretGate = new Vector3(-14f, 0f, 6f);

		private static void AddWorldInteractives(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			foreach (string level in new[] { "TownCenter", "Beach", "Carnival", "Tutorial", "Party_Beach", "Party_Snow" })
			{
				AddToLevel(ioScenes, level, root =>
				{
					// The ground, top at the spawn point's height.
					GameObject ground = NewChild(root, "collision_ground");
					ground.layer = GetLayer.TouchCollision();
					ground.transform.localPosition = new Vector3(0f, -0.5f, 0f);
					ground.AddComponent<BoxCollider>().size = new Vector3(120f, 1f, 120f);
				});
			}
			AddToLevel(ioScenes, "TownCenter", CreateHubInteractives);
		}

		private static GameObject Trigger(GameObject inRoot, string inName, Vector3 inPosition, Vector3 inSize)
		{
			GameObject volume = NewChild(inRoot, inName);
			// On the layer of what the player walks into, which the UI camera does not see.
			volume.layer = GetLayer.PlayerInteract();
			volume.transform.localPosition = inPosition;
			BoxCollider box = volume.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = inSize;
			return volume;
		}

		private static void CreateHubInteractives(GameObject inRoot)
		{
			// The lamp: a world object that a touch on the world layer switches on and off.
			GameObject lamp = NewChild(inRoot, "Lamp");
			lamp.layer = GetLayer.InteractableCollision();
			lamp.transform.localPosition = HubLamp;
			lamp.AddComponent<BoxCollider>();
			GameObject light = NewChild(lamp, "Light");
			light.SetActive(false);
			lamp.AddComponent<InteractiveToggleLight>().lightObject = light;
			lamp.AddComponent<Touchable>().UsesTouchLayerID = "34330";

			// A shop's trigger: its sign grows (tween group 18) while the player is inside.
			GameObject shop = Trigger(inRoot, "Shop", HubShop, new Vector3(4f, 2f, 4f));
			GameObject sign = NewChild(shop, "ShopSign");
			sign.transform.localScale = Vector3.zero;
			TweenScale grow = sign.AddComponent<TweenScale>();
			grow.from = Vector3.zero;
			grow.to = Vector3.one;
			grow.duration = 0.2f;
			grow.tweenGroup = 18;
			grow.enabled = false;
			shop.AddComponent<InteractiveShop>().buttonObject = sign;

			// The dance floor: a dancer (AvatarActionChartData 1858) on it starts its fireworks and gets its reward.
			GameObject floor = Trigger(inRoot, "DanceFloor", HubDanceFloor, new Vector3(4f, 2f, 4f));
			GameObject fireworks = NewChild(floor, "Fireworks");
			fireworks.SetActive(false);
			InteractiveSocialTrigger trigger = floor.AddComponent<InteractiveSocialTrigger>();
			trigger.socialActions = new[] { new InteractiveSocialTrigger.Socials { socialID = "1858" } };
			trigger.startObjects.Add(fireworks.AddComponent<InteractiveSocialObject>());
			InteractiveSocialCollider dancers = floor.AddComponent<InteractiveSocialCollider>();
			dancers._socialTriggers.Add(trigger);
			SocialTriggerReward reward = floor.AddComponent<SocialTriggerReward>();
			reward.socialCollider = dancers;
			reward.socialTrigger = trigger;
			reward.rewardDefID = "24701";

			// The ball pit: two balls a second up to four, the oldest replaced.
			GameObject pit = Trigger(inRoot, "BallPit", HubBallPit, new Vector3(4f, 1f, 4f));
			InteractiveSpawner spawner = pit.AddComponent<InteractiveSpawner>();
			spawner.prefab = Prefabs.NewPrefab("Ball").AddComponent<Interactive>();
			spawner.maxSpawns = 4;
			spawner.spawnSize = 2;
			spawner.spawnTime = 1f;
			spawner.spawnAllOnInit = false;

			// The slide: its ride carries the "attach" point from the top to the end in one second.
			GameObject ride = Prefabs.NewPrefab("SlideRide");
			NewChild(ride, "attach");
			AnimationClip clip = new AnimationClip { name = "Ride" };
			clip.SetCurve("attach", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, HubSlide.x, 1f, HubSlideEnd.x));
			clip.SetCurve("attach", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0f, HubSlide.z + 1f, 1f, HubSlideEnd.z));
			ride.AddComponent<Animation>().clip = clip;
			InteractiveSlide slide = Trigger(inRoot, "Slide_A", HubSlide, new Vector3(1.5f, 2f, 1.5f)).AddComponent<InteractiveSlide>();
			slide.animations.Add(new InteractiveSlideAnimation { animationObject = ride, kickOff = new InteractiveSlideEffect() });

			// The teleporter pad and where it sends the player.
			InteractiveTeleporter teleporter = Trigger(inRoot, "Teleporter_A", HubTeleporter, new Vector3(1.5f, 2f, 1.5f)).AddComponent<InteractiveTeleporter>();
			teleporter.targetPosition = NewChild(inRoot, "Teleporter_A_Target").transform;
			teleporter.targetPosition.localPosition = HubTeleporterTarget;

			// The trampoline: ground (named as the mover reads it) a little above the rest.
			GameObject pad = NewChild(inRoot, "collision_trampoline");
			pad.layer = GetLayer.TouchCollision();
			pad.transform.localPosition = HubTrampoline;
			pad.AddComponent<BoxCollider>().size = new Vector3(3f, 0.1f, 3f);
			InteractiveTrampoline trampoline = pad.AddComponent<InteractiveTrampoline>();
			trampoline.Bounce = new TrampolineBounce { bounceAnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 2f), new Keyframe(1f, 0f)) };
			trampoline.SuperBounce = new TrampolineBounce { bounceAnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 4f), new Keyframe(1f, 0f)), bounceTime = 1.5f };

			// The gate to the beach.
			Trigger(inRoot, "Gate_Beach", HubBeachGate, new Vector3(3f, 2f, 1f)).AddComponent<LevelGate>().toLevelID = "1448";

			// The secret area's gate to the carnival: tigers only; its obstacle stays solid for the
			// others, and its button (near the gate) shows the avatars that may pass.
			GameObject secret = Trigger(inRoot, "SecretGate_Carnival", HubSecretGate, new Vector3(1f, 2f, 3f));
			LevelGate gate = secret.AddComponent<LevelGate>();
			gate.type = LevelGateType.SecretAreaObstacle;
			gate.toLevelID = "37842";
			gate.secretAvatarIds = new List<string> { "3" };
			gate.obstacleCollider = NewChild<BoxCollider>(secret, "Obstacle");
			gate.obstacleCollider.gameObject.layer = GetLayer.PlayerInteract();
			UI_InteractiveButtonSecretArea secretButton = NewChild<UI_InteractiveButtonSecretArea>(secret, "SecretAreaButton");
			WindowClassMap.AddBlankParts(secretButton);
			EventDelegate.Add(secretButton.button.AddComponent<UIButton>().onClick, new EventDelegate(secretButton, "BtnClicked"));
		}
	}
}
