// Stand-in for the Unity engine: the frame loop, messages, coroutines, plain sphere physics, input, time,
// screen, level loading and logging. Engine is the small surface that the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum KeyCode
	{
		/// <summary>
		/// Only a few of Unity's key codes exist here, although the ones present have Unity's
		/// values.
		/// </summary>
		Tab = 9, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift
	}

	public static class Input
	{
		static string Name(KeyCode key)
		{
			switch (key)
			{
				case KeyCode.Tab: return "tab";
				case KeyCode.Escape: return "escape";
				case KeyCode.Space: return "space";
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				case KeyCode.RightArrow: return "right";
				case KeyCode.LeftArrow: return "left";
				case KeyCode.RightShift: return "right shift";
				case KeyCode.LeftShift: return "left shift";
				default: return ((char)key).ToString();
			}
		}

		/// <summary>Bottom-left origin.</summary>
		public static Vector3 mousePosition { get { return Engine.Pointer; } }
		/// <summary>
		/// A key name nothing uses gives false here, unlike Unity, which throws an
		/// ArgumentException for an unknown name.
		/// </summary>
		public static bool GetKey(string name) { return Engine.Keys.Contains(name); }
		public static bool GetKey(KeyCode key) { return GetKey(Name(key)); }
		public static bool GetKeyDown(string name) { return Engine.keysDown.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(Name(key)); }
		public static bool GetMouseButton(int button) { return Engine.Buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return Engine.Buttons[button] && !Engine.lastButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !Engine.Buttons[button] && Engine.lastButtons[button]; }
		/// <summary>
		/// Every axis except the scroll wheel reads 0 here, including Horizontal and Vertical,
		/// which Unity's default input settings drive from keys.
		/// </summary>
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? Engine.Scroll : 0; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1600;
		public static int height { get; private set; } = 900;
		/// <summary>
		/// The new size applies at once here, and the fullscreen argument is ignored. Unity
		/// switches resolution when the current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public static class Time
	{
		public static float timeScale { get; set; } = 1;
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Fixed at Unity's default of 0.02 s with no setter, while Unity lets scripts change it.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeSinceLevelLoad { get { return (float)Engine.levelClock; } }
	}

	public static class Application
	{
		public static void LoadLevel(string name) { Engine.levelToLoad = name; }
		public static void Quit() { Engine.QuitRequested = true; Engine.Output("quit"); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Output(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// Warnings come out exactly like Log lines here, with nothing marking them as warnings as
		/// Unity does.
		/// </summary>
		public static void LogWarning(object message) { Log(message); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction { }

	public static class Engine
	{
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public double resumeAt;
			public int resumeFrame;
			public bool done;
		}

		/// <summary>The builder that Application.LoadLevel runs for each level name.</summary>
		public static readonly Dictionary<string, Action> Levels = new Dictionary<string, Action>();
		/// <summary>Where Debug lines, "level NAME" and "quit" go.</summary>
		public static Action<string> Output = Console.WriteLine;
		/// <summary>Exceptions that scripts threw, logged and passed over as Unity does.</summary>
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested;
		public static string LoadedLevel;
		/// <summary>Input for the next frame: keys held (Unity names), mouse buttons held, pointer, wheel.</summary>
		public static readonly HashSet<string> Keys = new HashSet<string>();
		public static readonly bool[] Buttons = new bool[3];
		public static Vector3 Pointer;
		public static float Scroll;
		/// <summary>The GUI calls of the last frame, with their rects on the screen.</summary>
		public static readonly List<GuiCall> Gui = new List<GuiCall>();

		internal static HashSet<string> keysDown = new HashSet<string>();
		static HashSet<string> lastKeys = new HashSet<string>();
		internal static bool[] lastButtons = new bool[3];
		internal static string levelToLoad;
		internal static double levelClock;
		static double clock;
		static int frame;
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static GameObject pressed;
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		public static IEnumerable<GameObject> Scene { get { return scene.Where(g => !g.destroyed); } }

		internal static void Register(GameObject g) { scene.Add(g); }
		internal static void AddBehaviour(MonoBehaviour b) { behaviours.Add(b); unstarted.Add(b); }

		/// <summary>Keeps the object and its children out of the scene, as a level's prefab.</summary>
		public static void MakePrefab(GameObject g)
		{
			foreach (GameObject t in Tree(g))
			{
				t.prefab = true;
				scene.Remove(t);
				foreach (Component c in t.components)
				{
					behaviours.Remove(c as MonoBehaviour);
					unstarted.Remove(c as MonoBehaviour);
				}
			}
		}

		static List<GameObject> Tree(GameObject g)
		{
			var all = new List<GameObject> { g };
			for (int i = 0; i < all.Count; i++) all.AddRange(all[i].transform.children.Select(c => c.gameObject));
			return all;
		}

		/// <summary>Clears the scene and runs the level's builder.</summary>
		public static void Load(string name)
		{
			foreach (GameObject g in scene.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
			scene.Clear(); behaviours.Clear(); unstarted.Clear(); routines.Clear(); doomed.Clear(); contacts.Clear();
			pressed = null;
			Gui.Clear();
			levelClock = 0;
			LoadedLevel = name;
			Output("level " + name);
			Action build;
			if (Levels.TryGetValue(name, out build)) build();
			else Output("Level '" + name + "' couldn't be loaded");
		}

		/// <summary>One frame of 0.02 s real time.</summary>
		public static void Frame()
		{
			frame++;
			Time.deltaTime = 0.02f * Time.timeScale;
			clock += Time.deltaTime;
			levelClock += Time.deltaTime;
			keysDown = new HashSet<string>(Keys.Except(lastKeys));

			while (unstarted.Count > 0)
			{
				var batch = unstarted.ToList();
				unstarted.Clear();
				foreach (MonoBehaviour b in batch)
				{
					if (b.destroyed) continue;
					b.started = true;
					Call(b, Find(b, "Start", 0), null);
				}
			}
			// Exactly one physics step runs each frame at any positive time scale. Unity runs as
			// many fixed steps as scaled time has covered, so at a scale of 0.5 it would run one
			// every other frame.
			if (Time.timeScale > 0)
			{
				float dt = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Step();
				Time.deltaTime = dt;
			}
			MouseEvents();
			Broadcast("Update");
			foreach (Routine r in routines.ToList())
			{
				if (r.done || r.owner.destroyed) r.done = true;
				else if (r.resumeFrame > 0 ? frame >= r.resumeFrame : clock >= r.resumeAt - 1e-9) Advance(r);
			}
			routines.RemoveAll(r => r.done);
			Gui.Clear();
			GUI.BeginFrame();
			Broadcast("OnGUI");
			while (doomed.Count > 0)
			{
				var batch = doomed.ToList();
				doomed.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			lastKeys = new HashSet<string>(Keys);
			Array.Copy(Buttons, lastButtons, 3);
			if (levelToLoad != null)
			{
				string name = levelToLoad;
				levelToLoad = null;
				Load(name);
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour b in behaviours.Where(b => b.started && b.enabled).ToList())
				if (!b.destroyed) Call(b, Find(b, message, 0), null);
		}

		static MethodInfo Find(MonoBehaviour b, string name, int parameters)
		{
			return Methods(b.GetType(), name).FirstOrDefault(m => m.GetParameters().Length == parameters);
		}

		static MethodInfo[] Methods(Type type, string name)
		{
			MethodInfo[] found;
			if (!methods.TryGetValue((type, name), out found))
			{
				var list = new List<MethodInfo>();
				for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1));
				methods[(type, name)] = found = list.ToArray();
			}
			return found;
		}

		static void Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			if (m == null) return;
			try
			{
				var routine = m.Invoke(b, args) as IEnumerator;
				if (routine != null) StartCoroutine(b, routine);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException, b.GetType().Name + "." + m.Name);
			}
		}

		static void Report(Exception e, string where)
		{
			Errors.Add(e.ToString());
			Output(e.GetType().Name + ": " + e.Message + " in " + where);
		}

		/// <summary>Calls the method of that name on each behaviour of the object; a number is converted to the parameter's type.</summary>
		static bool Dispatch(GameObject g, string name, object value)
		{
			bool received = false;
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo m = Find(b, name, 1) ?? Find(b, name, 0);
				if (m == null) continue;
				received = true;
				object[] args = null;
				if (m.GetParameters().Length == 1)
				{
					Type type = m.GetParameters()[0].ParameterType;
					object arg = value;
					if (arg == null) arg = type.IsValueType ? Activator.CreateInstance(type) : null;
					else if (!type.IsInstanceOfType(arg) && arg is IConvertible) arg = Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
					args = new[] { arg };
				}
				Call(b, m, args);
			}
			return received;
		}

		internal static void SendMessage(GameObject g, string name, object value)
		{
			if (g.destroyed) return;
			if (!Dispatch(g, name, value)) Output("SendMessage " + name + " has no receiver!");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			var r = new Routine { owner = owner, body = body };
			routines.Add(r);
			Advance(r);
			return new Coroutine();
		}

		static void Advance(Routine r)
		{
			try
			{
				if (!r.body.MoveNext()) { r.done = true; return; }
			}
			catch (Exception e)
			{
				r.done = true;
				Report(e, "a coroutine of " + r.owner.GetType().Name);
				return;
			}
			var wait = r.body.Current as WaitForSeconds;
			// Any yielded value other than WaitForSeconds, including a Coroutine, resumes on the
			// next frame here. Unity waits for a yielded Coroutine to finish.
			r.resumeFrame = wait == null ? frame + 1 : 0;
			r.resumeAt = wait == null ? 0 : clock + wait.seconds;
		}

		internal static List<Collider> Colliders()
		{
			return scene.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed && !c.gameObject.destroyed).ToList();
		}

		/// <summary>Distance along the ray to the sphere; false when it misses or starts inside.</summary>
		internal static bool HitSphere(Ray ray, Collider c, out float t)
		{
			Vector3 oc = ray.origin - c.transform.position;
			float b = Vector3.Dot(oc, ray.direction), inside = oc.sqrMagnitude - c.radius * c.radius, disc = b * b - inside;
			t = -b - Mathf.Sqrt(Math.Max(disc, 0));
			return inside > 0 && disc >= 0 && t >= 0;
		}

		/// <summary>Bodies move by their velocity; colliders that start to overlap each get OnCollisionEnter.</summary>
		static void Step()
		{
			foreach (Rigidbody body in scene.SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
				body.transform.position += body.velocity * Time.fixedDeltaTime;
			var cols = Colliders();
			var entered = new List<(Collider, Collider)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					if (a.rigidbody == null && b.rigidbody == null) continue;
					bool touching = Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius;
					if (!touching) contacts.Remove((a, b));
					else if (contacts.Add((a, b))) entered.Add((a, b));
				}
			contacts.RemoveWhere(p => !cols.Contains(p.Item1) || !cols.Contains(p.Item2));
			foreach (var (a, b) in entered)
			{
				if (!a.gameObject.destroyed) Dispatch(a.gameObject, "OnCollisionEnter", new Collision { collider = b });
				if (!b.gameObject.destroyed) Dispatch(b.gameObject, "OnCollisionEnter", new Collision { collider = a });
			}
		}

		/// <summary>OnMouseDown, OnMouseUp and OnMouseOver on the collider under the pointer.</summary>
		static void MouseEvents()
		{
			GameObject over = null;
			Camera cam = Camera.main;
			if (cam != null)
			{
				Vector3 eye = cam.transform.position;
				var ray = new Ray(eye, cam.ScreenToWorldPoint(new Vector3(Pointer.x, Pointer.y, 1)) - eye);
				float best = float.PositiveInfinity, t;
				foreach (Collider c in Colliders())
					if (HitSphere(ray, c, out t) && t < best) { best = t; over = c.gameObject; }
			}
			// Only OnMouseDown, OnMouseUp and OnMouseOver are sent here. Unity also sends
			// OnMouseEnter, OnMouseExit and OnMouseDrag.
			if (Input.GetMouseButtonDown(0) && over != null) { pressed = over; Dispatch(over, "OnMouseDown", null); }
			if (Input.GetMouseButtonUp(0) && pressed != null)
			{
				if (!pressed.destroyed) Dispatch(pressed, "OnMouseUp", null);
				pressed = null;
			}
			if (over != null && !over.destroyed) Dispatch(over, "OnMouseOver", null);
		}

		internal static void Destroy(Object o, bool now)
		{
			if (o == null) return;
			if (now) DestroyNow(o);
			else if (!doomed.Contains(o)) doomed.Add(o);
		}

		static void DestroyNow(Object o)
		{
			if (o == null) return;
			var g = o as GameObject;
			var c = o as Component;
			if (g != null)
			{
				List<GameObject> tree = Tree(g);
				foreach (GameObject t in tree)
					if (!t.prefab)
						foreach (MonoBehaviour b in t.components.OfType<MonoBehaviour>().ToList()) Call(b, Find(b, "OnDestroy", 0), null);
				foreach (GameObject t in tree)
				{
					foreach (Component tc in t.components) Forget(tc);
					t.destroyed = true;
					scene.Remove(t);
				}
				g.transform.SetParentLocal(null);
			}
			else if (c != null)
			{
				Forget(c);
				c.gameObject.components.Remove(c);
			}
			o.destroyed = true;
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			var b = c as MonoBehaviour;
			if (b == null) return;
			behaviours.Remove(b);
			unstarted.Remove(b);
		}
	}
}
