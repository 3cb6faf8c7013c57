using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using FENSANOR.NGUI;
using LitJson;
using SmartFoxClientAPI;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The user's part, typed: with --play FILE (or - for standard input) the start reads one command a
	/// line once it has logged in (or once the login menu is up) and carries it out on the running
	/// game, printing what comes back as "PLAY:" lines. A button is its window's method (the one the
	/// prefab's button calls), called by name.
	///
	///   windows                         the open windows and the current level
	///   call CLASS METHOD [ARG ...]     calls a method of the open object of that class (a static
	///                                   one when the class has none; CLASS@N: its N-th object;
	///                                   CLASS@OBJECT: its part on the active object of that name);
	///                                   MEMBER may be a dotted path; GameServer and HelpDesk are
	///                                   the running stand-ins (their tools)
	///   set CLASS MEMBER VALUE...       sets a field or property (an input's or label's text)
	///   get CLASS MEMBER                prints a field or property (a list's items)
	///   click CLASS CHILD               clicks the child object of that name (UICamera.Click)
	///   labels CLASS                    prints the texts of the labels under the object
	///   wait SECONDS                    runs frames
	///   until window|gone|level|active X [S]   runs frames until window X is open, gone, level X is
	///                                   up, or an object named X is active
	///   key KEYCODE | mouse X Y [down|up] | axis NAME VALUE     feeds the input (mouse OBJECT [down|up]:
	///                                   at an active object by name, as the main camera, else the
	///                                   player camera, sees it)
	///   tap X Y|OBJECT                  the mouse pressed at a screen point (or an active object) for two frames, then released
	///   touch X Y [began|moved|ended]   one finger's touch in that phase; without one, a tap (the
	///                                   touch begins at the screen point for one frame); touch OBJECT:
	///                                   a tap at an active object by name, as the main camera (else the player camera) sees it
	///   frames N                        runs N frames (1/60 s of game time each)
	///   drag OBJECT ONTO                the engine's event system: a drag from one active object
	///                                   (by name) dropped on another
	///   (an object by name: the first active one; NAME#N the N-th, from 0, such as a prefab's clones)
	///   other login                     (--online) the second player, Program.FRIEND_USER, logs in on a
	///                                   socket client of its own (as another player's game) and joins
	///                                   the player's room
	///   other send CMD [ARG ...]        sends an extension request as the second player
	///   other got                       prints what the second player received since the last look
	///   # ...                           a comment
	/// </summary>
	public static class Play
	{
		/// <summary>The stand-ins the start runs, by class name.</summary>
		public static readonly Dictionary<string, object> StandIns = new Dictionary<string, object>();

		public static void Run(TextReader inReader)
		{
			string line;
			while ((line = inReader.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
				{
					continue;
				}
				Console.WriteLine("PLAY> " + line);
				try
				{
					Do(Split(line));
				}
				catch (TargetInvocationException e)
				{
					Say("the game threw " + e.InnerException);
				}
				catch (Exception e)
				{
					Say("failed: " + e.Message);
				}
				// The frame the command's changes show in.
				Step(0.05f);
			}
			if (_other != null)
			{
				_other.Disconnect();
			}
		}

		private static void Do(List<string> inWords)
		{
			string verb = inWords[0];
			string Arg(int i) => i < inWords.Count ? inWords[i] : throw new ArgumentException("missing argument " + i);
			switch (verb)
			{
				case "windows":
					foreach (MonoBehaviour window in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(IsOpen))
					{
						Say("open: " + window.GetType().Name + " (" + window.name + ")");
					}
					RoomManager rooms = SingletonManagerBase<RoomManager>.instance;
					Say("level: " + (rooms != null && rooms.CurrentLevelDef != null ? rooms.CurrentLevelDef.defID + " " + rooms.CurrentLevelDef.defName : "(none)"));
					break;
				case "call":
				{
					object target;
					string method = Resolve(Arg(1), Arg(2), out target);
					Type type = target is Type ? (Type)target : target.GetType();
					List<string> args = inWords.Skip(3).ToList();
					MethodInfo info = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)
						.FirstOrDefault(m => m.Name == method && m.GetParameters().Count(p => !p.IsOptional) <= args.Count && m.GetParameters().Length >= args.Count);
					if (info == null)
					{
						throw new ArgumentException("no method " + method + " on " + type.Name + " taking " + args.Count + " arguments");
					}
					if (!info.IsStatic && target is Type)
					{
						throw new ArgumentException("no open " + type.Name);
					}
					ParameterInfo[] parameters = info.GetParameters();
					object[] values = parameters.Select((p, i) => i < args.Count ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
					object result = info.Invoke(info.IsStatic ? null : target, values);
					if (result is IEnumerator)
					{
						(target as MonoBehaviour ?? CoroutineHost()).StartCoroutine((IEnumerator)result);
					}
					else if (info.ReturnType != typeof(void))
					{
						Say("returned " + Show(result));
					}
					break;
				}
				case "set":
				{
					object target;
					string member = Resolve(Arg(1), Arg(2), out target);
					string text = string.Join(" ", inWords.Skip(3));
					object current = GetMember(target, member);
					if (current is UIInput)
					{
						((UIInput)current).value = text;
					}
					else if (current is UILabel)
					{
						((UILabel)current).text = text;
					}
					else
					{
						SetMember(target, member, text);
					}
					break;
				}
				case "get":
				{
					object target;
					string member = Resolve(Arg(1), Arg(2), out target);
					Say(Arg(2) + " = " + Show(GetMember(target, member)));
					break;
				}
				case "click":
				{
					Component owner = (Component)FindObject(Arg(1));
					Transform child = owner.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == Arg(2));
					if (child == null)
					{
						throw new ArgumentException("no child " + Arg(2) + " under " + owner.name);
					}
					UICamera.Click(child.gameObject);
					break;
				}
				case "labels":
				{
					Component owner = (Component)FindObject(Arg(1));
					foreach (UILabel label in owner.GetComponentsInChildren<UILabel>(true).Where(l => !string.IsNullOrEmpty(l.text)))
					{
						Say(label.name + ": " + label.text);
					}
					break;
				}
				case "wait":
					Step(float.Parse(Arg(1), System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "until":
				{
					string what = Arg(1), name = Arg(2);
					float seconds = inWords.Count > 3 ? float.Parse(inWords[3], System.Globalization.CultureInfo.InvariantCulture) : 20f;
					Func<bool> condition;
					if (what == "level")
					{
						condition = () => SingletonManagerBase<RoomManager>.instance != null && SingletonManagerBase<RoomManager>.instance.CurrentLevelID == name && !CoreLoadingManager.IsLoading && !LevelManager.IsLoading;
					}
					else if (what == "active")
					{
						condition = () => GameObject.Find(name) != null;
					}
					else
					{
						Type type = FindType(name);
						Func<bool> open = () => UnityEngine.Object.FindObjectsOfType(type).Any(IsOpen);
						condition = what == "gone" ? (Func<bool>)(() => !open()) : open;
					}
					Say(RunUntil(condition, seconds) ? "done" : "timed out");
					break;
				}
				case "key":
					Input.TapKey((KeyCode)Enum.Parse(typeof(KeyCode), Arg(1), true));
					break;
				case "mouse":
				{
					// A screen point, or an active object (by name) as the main camera sees it.
					float x;
					int rest = float.TryParse(Arg(1), out x) ? 3 : 2;
					Vector3 position = rest == 3 ? new Vector3(x, float.Parse(Arg(2)), 0f) : (Camera.main ?? PlayerCamera.instance.CachedCamera).WorldToScreenPoint(Named(Arg(1)).transform.position);
					position.z = 0f;
					if (inWords.Count > rest)
					{
						Input.SetMouse(position, 0, inWords[rest] == "down");
					}
					else
					{
						Input.SetMouse(position);
					}
					break;
				}
				case "tap":
				{
					// The mouse pressed at a screen point (or where the camera sees an active object) for two frames, then released: a quick tap.
					Vector3 at = float.TryParse(Arg(1), out _) ? new Vector3(float.Parse(Arg(1)), float.Parse(Arg(2)), 0f) : (Camera.main ?? PlayerCamera.instance.CachedCamera).WorldToScreenPoint(Named(Arg(1)).transform.position);
					at.z = 0f;
					Input.SetMouse(at, 0, true);
					Player.Step();
					Player.Step();
					Input.SetMouse(at, 0, false);
					break;
				}
				case "axis":
					Input.SetAxis(Arg(1), float.Parse(Arg(2), System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "touch" when !float.TryParse(Arg(1), out _):
				{
					// at an active object by name, as the main camera (else the player camera) sees it: a tap
					Vector3 at = (Camera.main ?? PlayerCamera.instance.CachedCamera).WorldToScreenPoint(Named(Arg(1)).transform.position);
					Input.SetTouches(new Touch(0, new Vector2(at.x, at.y), TouchPhase.Began));
					Player.Step();
					Input.SetTouches();
					break;
				}
				case "touch":
					if (inWords.Count > 3)
					{
						Input.SetTouches(new Touch(0, new Vector2(float.Parse(Arg(1)), float.Parse(Arg(2))), (TouchPhase)Enum.Parse(typeof(TouchPhase), Arg(3), true)));
						break;
					}
					Input.SetTouches(new Touch(0, new Vector2(float.Parse(Arg(1)), float.Parse(Arg(2))), TouchPhase.Began));
					Player.Step();
					Input.SetTouches();
					break;
				case "frames":
					for (int i = int.Parse(Arg(1)); i > 0; i--)
					{
						Player.Step();
					}
					break;
				case "drag":
				{
					// The engine's event system: a drag from one active object (it may hand out the
					// object dragged) dropped on another.
					GameObject from = Named(Arg(1)), onto = Named(Arg(2));
					UnityEngine.EventSystems.PointerEventData drag = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { pointerDrag = from };
					UnityEngine.EventSystems.ExecuteEvents.Execute(from, drag, UnityEngine.EventSystems.ExecuteEvents.beginDragHandler);
					UnityEngine.EventSystems.ExecuteEvents.Execute(drag.pointerDrag, drag, UnityEngine.EventSystems.ExecuteEvents.dragHandler);
					UnityEngine.EventSystems.ExecuteEvents.Execute(onto, drag, UnityEngine.EventSystems.ExecuteEvents.dropHandler);
					UnityEngine.EventSystems.ExecuteEvents.Execute(drag.pointerDrag, drag, UnityEngine.EventSystems.ExecuteEvents.endDragHandler);
					break;
				}
				case "other" when Arg(1) == "login":
					OtherLogin();
					break;
				case "other" when _other == null:
					throw new ArgumentException("the other player is not logged in (other login)");
				case "other" when Arg(1) == "send":
					_other.SendXtMessage(Arg(2), inWords.Skip(3).ToArray(), -1);
					break;
				case "other" when Arg(1) == "got":
					foreach (string[] data in _otherGot)
					{
						Say("other got: " + string.Join(" ", data));
					}
					_otherGot.Clear();
					break;
				default:
					throw new ArgumentException("unknown command " + verb);
			}
		}

		/// <summary>The active object of that name; NAME#N: the N-th of them (from 0, in the order they were made), such as a prefab's clones.</summary>
		private static GameObject Named(string inName)
		{
			int hash = inName.LastIndexOf('#');
			GameObject found = hash > 0
				? UnityEngine.Object.FindObjectsOfType<GameObject>().Where(go => go.name == inName.Substring(0, hash)).ElementAtOrDefault(int.Parse(inName.Substring(hash + 1)))
				: GameObject.Find(inName);
			if (found == null)
			{
				throw new ArgumentException("no active object " + inName);
			}
			return found;
		}

		/// <summary>The object a dotted member path ends on (the class's object, or the type for a static member), and the last name.</summary>
		private static string Resolve(string inClass, string inPath, out object outTarget)
		{
			outTarget = FindObject(inClass);
			string[] names = inPath.Split('.');
			for (int i = 0; i < names.Length - 1; i++)
			{
				outTarget = GetMember(outTarget, names[i]);
				if (outTarget == null)
				{
					throw new ArgumentException(names[i] + " is null");
				}
			}
			return names[names.Length - 1];
		}

		/// <summary>
		/// The open window of the class, else its first active object, else the class itself (for
		/// static members); CLASS@N is the class's N-th object (from 0, in the order they were made),
		/// CLASS@OBJECT its part on the active object of that name.
		/// </summary>
		private static object FindObject(string inClass)
		{
			if (StandIns.ContainsKey(inClass))
			{
				return StandIns[inClass];
			}
			int at = inClass.IndexOf('@');
			if (at > 0)
			{
				// CLASS@N: the class's N-th object; CLASS@OBJECT: its part on the active object of that name.
				int index;
				Type part = FindType(inClass.Substring(0, at));
				string which = inClass.Substring(at + 1);
				return int.TryParse(which, out index) ? UnityEngine.Object.FindObjectsOfType(part)[index] : Named(which).GetComponent(part);
			}
			Type type = FindType(inClass);
			if (typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				UnityEngine.Object[] found = UnityEngine.Object.FindObjectsOfType(type);
				object open = found.FirstOrDefault(IsOpen);
				if (open != null || found.Length > 0)
				{
					return open ?? found[0];
				}
			}
			return type;
		}

		/// <summary>An open window of either generation (AJPWWindow, or the older UIWindow such as the daily spin).</summary>
		private static bool IsOpen(object inObject)
		{
			return inObject is AJPWWindow ? ((AJPWWindow)inObject).IsOpen : inObject is UIWindow && ((UIWindow)inObject).IsOpen;
		}

		private static Type FindType(string inName)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				Type type = types.FirstOrDefault(t => t.FullName == inName) ?? types.FirstOrDefault(t => t.Name == inName);
				if (type != null)
				{
					return type;
				}
			}
			throw new ArgumentException("no class " + inName);
		}

		private const BindingFlags MEMBERS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

		private static object GetMember(object inTarget, string inName)
		{
			Type type = inTarget is Type ? (Type)inTarget : inTarget.GetType();
			object instance = inTarget is Type ? null : inTarget;
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(inName, MEMBERS);
				if (field != null)
				{
					return field.GetValue(instance);
				}
				PropertyInfo property = t.GetProperty(inName, MEMBERS);
				if (property != null)
				{
					return property.GetValue(instance);
				}
			}
			throw new ArgumentException("no member " + inName + " on " + type.Name);
		}

		private static void SetMember(object inTarget, string inName, string inValue)
		{
			Type type = inTarget is Type ? (Type)inTarget : inTarget.GetType();
			object instance = inTarget is Type ? null : inTarget;
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(inName, MEMBERS);
				if (field != null)
				{
					field.SetValue(instance, Convert(inValue, field.FieldType));
					return;
				}
				PropertyInfo property = t.GetProperty(inName, MEMBERS);
				if (property != null)
				{
					property.SetValue(instance, Convert(inValue, property.PropertyType));
					return;
				}
			}
			throw new ArgumentException("no member " + inName + " on " + type.Name);
		}

		private static object Convert(string inText, Type inType)
		{
			if (inText == "null")
			{
				return null;
			}
			if (inType == typeof(string) || inType == typeof(object))
			{
				return inText;
			}
			if (inType.IsEnum)
			{
				return Enum.Parse(inType, inText, true);
			}
			if (typeof(BaseDef).IsAssignableFrom(inType))
			{
				// A chart row by its def id (the XDef of chart XChartData).
				Type chart = FindType(inType.Name.Substring(0, inType.Name.Length - 3) + "ChartData");
				return chart.GetMethod("GetDefWithDefID", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).Invoke(null, new object[] { inText, false });
			}
			if (inType == typeof(Vector3) || inType == typeof(Vector2))
			{
				// A point: "x,y" or "x,y,z".
				float[] v = inText.Split(',').Select(f => float.Parse(f, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
				Vector3 point = new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
				return inType == typeof(Vector2) ? (object)(Vector2)point : point;
			}
			if (inType == typeof(GameObject) || typeof(Component).IsAssignableFrom(inType))
			{
				// An object by class name (its open window or first object).
				object found = FindObject(inText);
				return found is Component && inType == typeof(GameObject) ? ((Component)found).gameObject : found;
			}
			return System.Convert.ChangeType(inText, inType, System.Globalization.CultureInfo.InvariantCulture);
		}

		private static string Show(object inValue)
		{
			if (inValue == null || (inValue is UnityEngine.Object && (UnityEngine.Object)inValue == null))
			{
				return "null";
			}
			if (inValue is string)
			{
				return "\"" + inValue + "\"";
			}
			if (inValue is IEnumerable)
			{
				List<string> items = ((IEnumerable)inValue).Cast<object>().Select(Show).ToList();
				return "[" + items.Count + "] " + string.Join(", ", items.Take(64));
			}
			if (inValue is UILabel)
			{
				return "label \"" + ((UILabel)inValue).text + "\"";
			}
			return inValue.ToString();
		}

		private static List<string> Split(string inLine)
		{
			List<string> words = new List<string>();
			bool quoted = false;
			string word = string.Empty;
			bool any = false;
			foreach (char c in inLine)
			{
				if (c == '"')
				{
					quoted = !quoted;
					any = true;
				}
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (any)
					{
						words.Add(word);
					}
					word = string.Empty;
					any = false;
				}
				else
				{
					word += c;
					any = true;
				}
			}
			if (any)
			{
				words.Add(word);
			}
			return words;
		}

		private static SmartFoxClient _other;
		private static readonly List<string[]> _otherGot = new List<string[]>();

		/// <summary>The second player's web login (its game token), then its socket's login and the player's room.</summary>
		private static void OtherLogin()
		{
			string body;
			using (HttpClient http = new HttpClient())
			{
				FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "screen_name", Program.FRIEND_USER }, { "password", Program.ONLINE_PASSWORD } });
				body = http.PostAsync(ServerSettings.webAPIURL + "login", form).Result.Content.ReadAsStringAsync().Result;
			}
			JsonData answer = JsonMapper.ToObject(body);
			if (!answer.IsObject || !answer.Keys.Contains("game_auth_token"))
			{
				throw new ArgumentException("the web login refused " + Program.FRIEND_USER + ": " + body);
			}
			string token = (string)answer["game_auth_token"];
			string login = null;
			_otherGot.Clear();
			_other = new SmartFoxClient();
			_other.OnConnection += (ok, error) =>
			{
				if (ok)
				{
					_other.Login("game", Program.FRIEND_USER, token, 0);
				}
			};
			_other.OnExtensionResponse += (data, type) =>
			{
				if (type == SmartFoxClient.XtMsgType.Json)
				{
					login = (string)data;
				}
				else
				{
					_otherGot.Add((string[])data);
				}
			};
			_other.Connect(ServerSettings.gameServerHost, ServerSettings.gameServerPort);
			if (!RunUntil(() => login != null, 10f) || !(bool)JsonMapper.ToObject(login)["success"])
			{
				_other.Disconnect();
				_other = null;
				throw new ArgumentException("the socket login of " + Program.FRIEND_USER + " failed: " + login);
			}
			string room = SingletonManagerBase<RoomManager>.instance.CurrentRoomName;
			_other.SendXtMessage("rj", new[] { room }, -1);
			Say("other: " + Program.FRIEND_USER + " is logged in and joins room " + room);
		}

		private static MonoBehaviour _host;

		private static MonoBehaviour CoroutineHost()
		{
			if (_host == null)
			{
				GameObject host = new GameObject("Play");
				UnityEngine.Object.DontDestroyOnLoad(host);
				_host = host.AddComponent<PlayHost>();
			}
			return _host;
		}

		/// <summary>Runs the coroutines that a called method returns.</summary>
		private class PlayHost : MonoBehaviour
		{
		}

		private static void Step(float inSeconds)
		{
			RunUntil(() => false, inSeconds);
		}

		private static void Say(string inText)
		{
			Console.WriteLine("PLAY: " + inText);
		}

		/// <summary>Runs frames until the condition holds, pausing so that sockets and HTTP can answer.</summary>
		public static bool RunUntil(Func<bool> inCondition, float inSeconds)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(inSeconds);
			while (!inCondition())
			{
				if (DateTime.UtcNow > end)
				{
					return false;
				}
				if (_other != null)
				{
					_other.ProcessEventQueue();
				}
				Player.Step();
				Thread.Sleep(1);
			}
			return true;
		}
	}
}
