using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// Match3's avatar (AvatarActorChartData 22117, "Avatar_MiniGame_Match3"): the actor prefab like
	/// any other avatar's, its waist node (where the chained tiles fly to) and its animator bundle
	/// (BundleIDChartData 22121, "MiniGame_Match3"): the controller whose attack triggers lead to the
	/// attack states, each clip sending the attack's event halfway (the hit the game deals its damage on).
	/// </summary>
	public static partial class Prefabs
	{
		static partial void AddMiniGameLayoutsMatch3Pushy(Dictionary<string, Func<string, GameObject>> ioLayouts)
		{
			ioLayouts.Add("avatar_minigame_match3", inName =>
			{
				GameObject prefab = NewPrefab(inName);
				prefab.layer = GetLayer.Player();
				prefab.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
				AvatarBase actor = prefab.AddComponent<AvatarBase>();
				actor.animatorBundleIDDefID = "22121";
				actor.usesActorUI = true;
				prefab.AddComponent<ActorMesh>();
				prefab.AddComponent<Actor_Mover_World>();
				Scenes.NewChild<Transform>(prefab, "Waist_Accessory_Attach").localPosition = new Vector3(0f, 0.8f, 0f);
				return prefab;
			});
			ioLayouts.Add("minigame_match3", inName =>
			{
				GameObject prefab = NewPrefab(inName);
				RuntimeAnimatorController controller = new RuntimeAnimatorController();
				List<AnimationClip> clips = new List<AnimationClip>();
				foreach (string attack in new[] { "Basic", "Super", "Mega" })
				{
					AnimationClip clip = new AnimationClip { name = "Match3_Attack_" + attack };
					clip.SetLength(1f);
					clip.AddEvent(new AnimationEvent { functionName = "OnPlayerAttack" + attack, time = 0.5f });
					clips.Add(clip);
					controller.SetTriggerState(attack + " Attack", clip.name);
				}
				controller.SetClips(clips.ToArray());
				prefab.AddComponent<Animator>().runtimeAnimatorController = controller;
				return prefab;
			});
		}
	}
}
