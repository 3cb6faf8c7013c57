using System;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The engine's part for the actor prefabs, which the game loads from asset bundles that are not
	/// here (like its scenes): answers AssetBundle.assetResolver with what each bundle asset holds.
	/// An actor prefab of AvatarActorChartData ("Avatar_*": Avatar_Local, Avatar_Network,
	/// Avatar_FakeClone by name, any other an AvatarBase; the pet "Pet_Network" an Actor_Pet with its
	/// state machine) gets a character controller with its
	/// pivot at the feet, the actor, its ActorMesh and Actor_Mover_World; an actor model
	/// (".../Model/") its Animator; the actor UI ("UI/Windows/UI_Actor") a UI_Actor with blank
	/// parts. Everything else is left to the bundle folder or the blank placeholder.
	/// </summary>
	public static class Prefabs
	{
		private static GameObject _holder;

		public static UnityEngine.Object Resolve(AssetBundle inBundle, string inAssetName, Type inType)
		{
			if (!typeof(GameObject).IsAssignableFrom(inType))
			{
				return null;
			}
			string key = (inBundle.name + "/" + inAssetName).ToLowerInvariant();
			string name = inAssetName.ToLowerInvariant();
			if (key.EndsWith("/ui_actor"))
			{
				GameObject ui = NewPrefab(inAssetName);
				WindowClassMap.AddBlankParts(ui.AddComponent<UI_Actor>());
				return ui;
			}
			if (key.Contains("model"))
			{
				GameObject model = NewPrefab(inAssetName);
				model.AddComponent<Animator>();
				return model;
			}
			if (!name.StartsWith("avatar_") && name != "pet_network")
			{
				return null;
			}
			GameObject prefab = NewPrefab(inAssetName);
			prefab.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
			ActorBase actor;
			if (name == "avatar_local")
			{
				actor = prefab.AddComponent<Avatar_Local>();
			}
			else if (name == "avatar_network")
			{
				actor = prefab.AddComponent<Avatar_Network>();
			}
			else if (name == "avatar_fakeclone")
			{
				actor = prefab.AddComponent<Avatar_FakeClone>();
			}
			else if (name == "pet_network")
			{
				Actor_Pet pet = prefab.AddComponent<Actor_Pet>();
				pet.stateMachine = prefab.AddComponent<Actor_Pet_StateMachine>();
				actor = pet;
			}
			else
			{
				actor = prefab.AddComponent<AvatarBase>();
			}
			actor.usesActorUI = true;
			prefab.AddComponent<ActorMesh>();
			prefab.AddComponent<Actor_Mover_World>();
			return prefab;
		}

		/// <summary>A prefab is kept under an inactive holder, so that only its copies run.</summary>
		private static GameObject NewPrefab(string inName)
		{
			if (_holder == null)
			{
				_holder = new GameObject("Prefabs");
				_holder.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(_holder);
			}
			GameObject prefab = new GameObject(inName);
			prefab.transform.SetParent(_holder.transform, false);
			return prefab;
		}
	}
}
