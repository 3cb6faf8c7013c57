using System;
using System.Collections.Generic;
using System.Reflection;
using MiniGames;
using MiniGames.FourGem;
using MiniGames.Overflow;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The minigame levels' shared scene part (the engine's part: what the level's scene file holds).
	/// A minigame level root (CreateLevel, for each scene of MiniGameRoots) is built in this order:
	///  1. the root (LevelBase) and the game's manager with its miniGameID, inactive;
	///  2. AddMiniGamePopups: child "MiniGamePopupUI", the MiniGamePopupUIManager with one hidden
	///     MiniGamePopupUI a MiniGamePopupType (child named after the type; labels Title, Description,
	///     Gems, Score, ButtonGreen/Label, group HighScore, a MiniGameFactUI, 8 result rows), so that
	///     every PopupResult*/PopupAlert* shows; its buttons are MiniGamePopupUI.BtnClicked_Green/Red/Blue/X;
	///  3. the game's own part, if a group file registered one: in AddMiniGameScenesAtoL/MtoP/StoZ,
	///     ioScenes.Add("MG_Game", (root, manager) => { ... }): real objects where the code reads them
	///     (a collider it casts at, a child it finds by name, a prefab it instantiates: ScenePrefab);
	///     put them under the root (NewChild);
	///  4. FillScene(manager, root): every scene reference still null is filled the way the scene wires
	///     it: a reference of a type that an object under the root already has (one made in step 3)
	///     points at that object; otherwise one object a game class (shared by every reference of that
	///     class, its own references filled in turn), a blank object for any other component or
	///     GameObject (a UI_Tick on its UILabel), 4 elements for an empty array; all made under the
	///     root. A step-3 fill may call FillScene itself first and then adjust what it made: it only
	///     fills what is null;
	///  5. the popups' uiActions: the game's own MiniGameUIActions (the class in the manager's
	///     namespace), the object under the root if there is one.
	/// A test loads a level through this with MiniGameScene.Level&lt;T&gt;("MG_Game") (or the whole
	/// program's SharedUtils.LoadMiniGame with SceneManager.SceneLoader = Scenes.Load).
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The levels of the games that play a full round from here.</summary>
		static partial void AddMiniGameScenes(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("MG_FourGem", FourGemScene);
			ioScenes.Add("MG_ClawMachine", ClawMachineScene);
			ioScenes.Add("MG_Overflow", OverflowScene);
		}

		/// <summary>
		/// Overflow: the game's settings (each tier a path of five pipes, no loops, extra pipes or
		/// decorations, 3 gems a tile; the Master timer 60 s); the camera looking down on the board,
		/// carrying the UICamera (eventCamera) that a tap on a tile goes through; a 9 x 6 board made
		/// from the tile prefab (a pipe graphic a tap turns, its collider); the water; the shore above
		/// the top row (the gate and a shore tile beside it in each other column); the gem pool.
		/// </summary>
		private static void OverflowScene(GameObject inRoot, Component inManager)
		{
			OverflowGameManager game = (OverflowGameManager)inManager;
			OverflowGameManager.DifficultySettings tier = new OverflowGameManager.DifficultySettings { solutionLengthMin = 5, solutionLengthMax = 5, gemsAwardedPerTile = 3, levelCount = 10 };
			typeof(MiniGameBase<OverflowGameManager, OverflowData>).GetField("_miniGameData", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(game, new OverflowData { difficulties = new[] { tier, tier, tier, tier, tier }, masterLevelTime = 60f });
			OverflowTile tile = ScenePrefab<OverflowTile>("OverflowTile");
			tile.gameObject.AddComponent<BoxCollider>();
			TileAnimator turner = tile.gameObject.AddComponent<TileAnimator>();
			turner.tileGFX = tile.tileGFXContainer;
			turner.verticalMovementCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			game.gameCamera = GameCamera(inRoot, new Vector3(4f, 10f, 3f), new Vector3(90f, 0f, 0f));
			game.eventCamera = game.gameCamera.gameObject.AddComponent<UICamera>();
			game.grid = NewChild<OverflowGrid>(inRoot, "Grid");
			game.grid.width = 9;
			game.grid.height = 6;
			game.grid.tilePrefab = tile.gameObject;
			game.waterTrail = NewChild<OverflowWaterTrail>(inRoot, "Water");
			game.waterTrail.trailSpeed = 4f;
			game.waterTrail.segmentsPerTile = 4;
			game.shorelineManager = NewChild<OverflowShorelineManager>(inRoot, "Shore");
			game.shorelineManager.shoreTiles = new GameObject[8];
			for (int i = 0; i < 8; i++)
			{
				game.shorelineManager.shoreTiles[i] = NewChild(inRoot, "Shore" + i);
			}
			game.gemManager = NewChild<OverflowGemManager>(inRoot, "Gems");
			game.gemManager.poolSize = 4;
		}

		/// <summary>
		/// The claw machine (its pay step): the scene's parts, each button light a
		/// lit/unlit texture on its renderer.
		/// </summary>
		private static void ClawMachineScene(GameObject inRoot, Component inManager)
		{
			FillScene(inManager, inRoot);
			foreach (ClawButtonBlink light in inRoot.GetComponentsInChildren<ClawButtonBlink>(true))
			{
				light.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
			}
		}

		/// <summary>
		/// FourGem: the camera over the board, whose touch area (TouchCollision) the input casts at;
		/// the board's marks (ColumnPositions/Bugs: 7 columns, x falling; RowPositions/Bugs: 6 rows
		/// and the drop height), a leaf a cell, a ray a column; the two bug prefabs (a body renderer
		/// first, an animator whose take-off triggers lead to the falling states); the end-of-round
		/// popup (FourGemEndGamePopUp, its gem count ticking).
		/// </summary>
		private static void FourGemScene(GameObject inRoot, Component inManager)
		{
			FourGemGameManager game = (FourGemGameManager)inManager;
			game.gameCamera = NewChild<Camera>(inRoot, "GameCamera");
			game.gameCamera.orthographic = true;
			game.gameCamera.orthographicSize = 5f;
			game.gameCamera.transform.position = new Vector3(0f, 0f, -10f);
			game._gameBoard = NewChild(inRoot, "GameBoard");
			BoxCollider touch = NewChild<BoxCollider>(game._gameBoard, "TouchArea");
			touch.gameObject.layer = LayerMask.NameToLayer("TouchCollision");
			touch.size = new Vector3(14f, 10f, 0.1f);
			GameObject columns = NewChild(NewChild(game._gameBoard, "ColumnPositions"), "Bugs");
			GameObject rows = NewChild(NewChild(game._gameBoard, "RowPositions"), "Bugs");
			game._leaves = NewChild(inRoot, "Leaves");
			game._raysPlayer1 = NewChild(inRoot, "RaysPlayer1");
			game._raysPlayer2 = NewChild(inRoot, "RaysPlayer2");
			for (int i = 0; i < 7; i++)
			{
				NewChild(columns, "Column" + i).transform.localPosition = new Vector3(3 - i, 0f, 0f);
				NewChild(rows, "Row" + i).transform.localPosition = new Vector3(0f, i - 3, 0f);
				GameObject leaves = NewChild(game._leaves, "Column" + i);
				for (int row = 0; row < 7; row++)
				{
					NewChild(leaves, "Leaf" + row);
				}
				NewChild(game._raysPlayer1, "Ray" + i).transform.localPosition = new Vector3(3 - i, 0f, 0f);
				NewChild(game._raysPlayer2, "Ray" + i).transform.localPosition = new Vector3(3 - i, 0f, 0f);
			}
			RuntimeAnimatorController bug = new RuntimeAnimatorController();
			bug.SetTriggerState("Fly", "Fly");
			bug.SetTriggerState("Fly_Down", "Dive_Down");
			bug.SetTriggerState("Fly_Down_Skip_Fly", "Flying_Down");
			bug.SetTriggerState("Land", "Land");
			game._bugTemplatePlayer1 = LadybugPrefab("LadybugBlue", bug);
			game._bugTemplatePlayer2 = LadybugPrefab("LadybugRed", bug);
			game.uiManager = NewChild<FourGemUIManager>(inRoot, "UI");
			game.uiManager.groupEndGamePopup = NewChild(inRoot, "EndGamePopup");
			FourGemEndGamePopUp end = game.uiManager.groupEndGamePopup.AddComponent<FourGemEndGamePopUp>();
			FillScene(end, end.gameObject, 1);
			end.labelNumGems.gameObject.AddComponent<UI_Tick>();
		}

		private static Ladybug_Script LadybugPrefab(string inName, RuntimeAnimatorController inController)
		{
			GameObject prefab = Prefabs.NewPrefab(inName);
			NewChild<MeshRenderer>(prefab, "Body");
			Ladybug_Script bug = prefab.AddComponent<Ladybug_Script>();
			bug._animator = prefab.AddComponent<Animator>();
			bug._animator.runtimeAnimatorController = inController;
			return bug;
		}

		/// <summary>The popup set of a minigame root (step 2).</summary>
		public static MiniGamePopupUIManager AddMiniGamePopups(GameObject inRoot)
		{
			GameObject holder = NewChild(inRoot, "MiniGamePopupUI");
			MiniGamePopupUIManager popups = holder.AddComponent<MiniGamePopupUIManager>();
			foreach (MiniGamePopupType type in Enum.GetValues(typeof(MiniGamePopupType)))
			{
				GameObject go = NewChild(holder, type.ToString());
				go.SetActive(false);
				MiniGamePopupUI popup = go.AddComponent<MiniGamePopupUI>();
				popup.type = type;
				popup.labelTitle = NewChild<UILabel>(go, "Title");
				popup.labelDescription = NewChild<UILabel>(go, "Description");
				popup.labelGems = NewChild<UILabel>(go, "Gems");
				popup.labelScore = NewChild<UILabel>(go, "Score");
				popup.labelButtonGreen = NewChild<UILabel>(NewChild(go, "ButtonGreen"), "Label");
				popup.groupHighScore = NewChild(go, "HighScore");
				popup.factUI = NewChild<MiniGameFactUI>(go, "FactUI");
				popup.factUI.factDescription = NewChild<UILabel>(popup.factUI.gameObject, "Fact");
				popup.factUI.factImage = NewChild<UITexture>(popup.factUI.gameObject, "FactImage");
				for (int i = 0; i < 8; i++)
				{
					MiniGamePopupUI_MPResultRow row = NewChild<MiniGamePopupUI_MPResultRow>(go, "Row" + i);
					row.labelName = NewChild<UILabel>(row.gameObject, "Name");
					row.labelGems = NewChild<UILabel>(row.gameObject, "Gems");
					row.labelPlace = NewChild<UILabel>(row.gameObject, "Place");
					row.highlightLocalPlayer = NewChild(row.gameObject, "Highlight");
					popup.resultRows.Add(row);
				}
				popups.popups.Add(popup);
			}
			return popups;
		}

		/// <summary>Steps 4 and 5, after the game's own part.</summary>
		private static void FinishMiniGameScene(GameObject inRoot, Component inManager, MiniGamePopupUIManager inPopups)
		{
			FillScene(inManager, inRoot);
			Type actions = null;
			foreach (Type t in typeof(MiniGameBase).Assembly.GetTypes())
			{
				if (t.IsSubclassOf(typeof(MiniGameUIActions)) && !t.IsAbstract && t.Namespace == inManager.GetType().Namespace)
				{
					actions = t;
				}
			}
			if (inPopups != null && inPopups.uiActions == null && actions != null)
			{
				inPopups.uiActions = (MiniGameUIActions)(inRoot.GetComponentInChildren(actions, true) ?? NewChild(inRoot, actions.Name).AddComponent(actions));
			}
		}

		/// <summary>
		/// Fills the null scene references (public or [SerializeField]) of inTarget, and of the game
		/// objects it reaches, to inDepth levels (step 4); what it makes goes under inRoot.
		/// </summary>
		public static void FillScene(Component inTarget, GameObject inRoot, int inDepth = 4)
		{
			SceneFiller filler = new SceneFiller { root = inRoot };
			foreach (Component c in inRoot.GetComponentsInChildren<Component>(true))
			{
				if (c != null && IsGameType(c.GetType()) && !(c is MiniGameBase) && c.GetComponentInParent<MiniGamePopupUIManager>(true) == null)
				{
					filler.shared.TryAdd(c.GetType(), c);
				}
			}
			filler.shared[inTarget.GetType()] = inTarget;
			filler.Fill(inTarget, inDepth);
		}

		/// <summary>
		/// A prefab the game instantiates: kept under the inactive prefab holder (so only its copies
		/// run), its references filled like the scene's.
		/// </summary>
		public static T ScenePrefab<T>(string inName) where T : Component
		{
			GameObject go = Prefabs.NewPrefab(inName);
			T c = go.AddComponent<T>();
			FillScene(c, go, 1);
			return c;
		}

		private static bool IsGameType(Type inType)
		{
			return inType.Assembly == typeof(MiniGameBase).Assembly;
		}

		private class SceneFiller
		{
			public GameObject root;
			public readonly Dictionary<Type, object> shared = new Dictionary<Type, object>();
			private readonly HashSet<object> _filled = new HashSet<object>(ReferenceEqualityComparer.Instance);

			public void Fill(object inTarget, int inDepth)
			{
				if (inDepth <= 0 || (inTarget is Component && !_filled.Add(inTarget)))
				{
					return;
				}
				for (Type t = inTarget.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsNotSerialized)
						{
							continue;
						}
						object value = f.GetValue(inTarget);
						Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : null;
						if (element != null && !element.IsValueType && element != typeof(string) && (value == null || ((Array)value).Length == 0))
						{
							Array a = Array.CreateInstance(element, 4);
							for (int i = 0; i < 4; i++)
							{
								a.SetValue(Make(element, f.Name + i, inDepth, false), i);
							}
							if (a.GetValue(0) != null)
							{
								f.SetValue(inTarget, a);
							}
						}
						else if (value is Component c && IsGameType(value.GetType()) && !(value is MiniGameBase) && !_filled.Contains(value))
						{
							shared.TryAdd(value.GetType(), value);
							Fill(c, inDepth - 1);
						}
						else if (value != null && !(value is UnityEngine.Object) && IsGameType(value.GetType()) && value.GetType().IsClass && value.GetType().GetCustomAttribute<SerializableAttribute>() != null)
						{
							Fill(value, inDepth - 1);
						}
						else if (value == null || (value is UnityEngine.Object o && o == null))
						{
							object made = Make(f.FieldType, f.Name, inDepth, true);
							if (made != null)
							{
								f.SetValue(inTarget, made);
							}
						}
					}
				}
			}

			private object Make(Type inType, string inName, int inDepth, bool inShare)
			{
				if (inType == typeof(GameObject))
				{
					return NewChild(root, inName);
				}
				if (inType == typeof(Transform))
				{
					return NewChild(root, inName).transform;
				}
				if (typeof(MiniGameBase).IsAssignableFrom(inType))
				{
					return null;
				}
				if (typeof(Component).IsAssignableFrom(inType) && !inType.IsAbstract && !inType.IsGenericTypeDefinition)
				{
					foreach (KeyValuePair<Type, object> s in shared)
					{
						if (inType.IsAssignableFrom(s.Key))
						{
							return s.Value;
						}
					}
					GameObject go = NewChild(root, inName);
					if (inType == typeof(UI_Tick))
					{
						// A counter counts up the label it sits on.
						go.AddComponent<UILabel>();
					}
					Component c = go.AddComponent(inType);
					if (IsGameType(inType))
					{
						if (inShare)
						{
							shared[inType] = c;
						}
						Fill(c, inShare ? Math.Max(inDepth - 1, 1) : inDepth - 1);
					}
					return c;
				}
				if (IsGameType(inType) && inType.IsClass && !inType.IsAbstract && inType.GetCustomAttribute<SerializableAttribute>() != null && inType.GetConstructor(Type.EmptyTypes) != null
					&& !typeof(UnityEngine.Object).IsAssignableFrom(inType))
				{
					object o = Activator.CreateInstance(inType);
					Fill(o, inDepth - 1);
					return o;
				}
				return null;
			}
		}
	}
}
