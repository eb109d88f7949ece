// A stand-in for the Unity engine, written from what src/ calls: the frame loop, time, input, the screen,
// the hosting page and the saved preferences.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	/// <summary>
	/// The engine's part: the objects in the scene and the frame loop that runs their behaviours.
	/// </summary>
	public static class Engine
	{
		/// <summary>
		/// Where the lines for sounds and calls into the page go.
		/// </summary>
		public static TextWriter output = Console.Out;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>
		/// Empties the scene, the input and the GUI record, and lets time run.
		/// </summary>
		public static void Reset()
		{
			objects.Clear();
			touching.Clear();
			Input.axes.Clear();
			Input.buttons.Clear();
			Input.keysDown.Clear();
			Input.touchCount = 0;
			GUI.click = GUI.typed = null;
			GUI.drawn.Clear();
			Time.timeScale = 1;
		}

		/// <summary>
		/// One frame of 1/60 s: Start where due, Update, trigger checks, then OnGUI.
		/// </summary>
		public static void Frame()
		{
			Time.deltaTime = Time.timeScale / 60f;
			foreach (Behaviour b in Live<Behaviour>().Where(b => !b.started && b.gameObject.inPlay))
			{
				b.started = true;
				Call(b, "Start");
			}
			CallStarted("Update");
			CheckTriggers();
			if (GUI.click != null || GUI.typed != null)
			{
				OnGUI();
				GUI.click = GUI.typed = null;
			}
			OnGUI();
			Input.keysDown.Clear();
		}

		/// <summary>
		/// One OnGUI pass: a frame with a click or typed text has one for that event, then the one that draws.
		/// </summary>
		private static void OnGUI()
		{
			GUI.drawn.Clear();
			CallStarted("OnGUI");
		}

		/// <summary>
		/// Calls the method on every started behaviour that is in play.
		/// </summary>
		private static void CallStarted(string method)
		{
			foreach (Behaviour b in Live<Behaviour>())
			{
				if (b.started && b.gameObject.inPlay)
				{
					Call(b, method);
				}
			}
		}

		/// <summary>
		/// A trigger that comes to overlap a collider that is no trigger tells both objects once, until they part.
		/// </summary>
		private static void CheckTriggers()
		{
			SphereCollider[] colliders = Live<SphereCollider>().Where(c => c.gameObject.inPlay).ToArray();
			touching.RemoveWhere(p => !p.Item1.gameObject.inPlay || !p.Item2.gameObject.inPlay);
			foreach (SphereCollider a in colliders.Where(c => c.isTrigger))
			{
				foreach (SphereCollider b in colliders.Where(c => !c.isTrigger && c.gameObject != a.gameObject))
				{
					if ((a.transform.position - b.transform.position).magnitude >= a.radius + b.radius)
					{
						touching.Remove((a, b));
					}
					else if (touching.Add((a, b)))
					{
						a.gameObject.SendMessage("OnTriggerEnter", b);
						b.gameObject.SendMessage("OnTriggerEnter", a);
					}
				}
			}
		}

		/// <summary>
		/// Sends a message to every behaviour in play, as the engine does on focus loss and quit.
		/// </summary>
		public static void SendToAll(string message, object arg = null)
		{
			foreach (MonoBehaviour b in Live<MonoBehaviour>())
			{
				if (b.gameObject.inPlay)
				{
					Call(b, message, arg);
				}
			}
		}

		private static List<T> Live<T>() where T : Component => objects.ToArray().SelectMany(o => o.components.OfType<T>()).ToList();

		internal static void Log(string line) => output.WriteLine(line);

		/// <summary>
		/// Wakes every behaviour of the object and its children that is in play for the first time.
		/// </summary>
		internal static void Awake(GameObject go)
		{
			foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>())
			{
				if (!b.awoken)
				{
					b.awoken = true;
					Call(b, "Awake");
				}
			}
		}

		/// <summary>
		/// Calls a method by name, private ones too, with the argument when it takes one.
		/// </summary>
		internal static void Call(Component target, string name, object arg = null)
		{
			if (!methods.TryGetValue((target.GetType(), name), out MethodInfo m))
			{
				for (Type t = target.GetType(); m == null && t != typeof(Component); t = t.BaseType)
				{
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				}
				methods[(target.GetType(), name)] = m;
			}
			try
			{
				m?.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		/// <summary>
		/// Copies a hierarchy; references inside it point at the copies, those outside stay. The copy is in play.
		/// </summary>
		internal static GameObject Copy(GameObject original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(original, map);
			foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
			{
				for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.GetValue(c) is Object o && map.TryGetValue(o, out object to))
						{
							f.SetValue(c, to);
						}
					}
				}
			}
			Awake(copy);
			return copy;
		}

		private static GameObject CopyTree(GameObject original, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(original.isPrefab ? original.name + "(Clone)" : original.name);
			copy.activeSelf = original.activeSelf;
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			foreach (Component c in original.components.Where(c => !(c is Transform)))
			{
				Component k = c.Clone();
				if (k is Behaviour b)
				{
					b.awoken = b.started = false;
				}
				copy.components.Add(k);
				map[c] = k;
			}
			foreach (Transform child in original.transform.children)
			{
				CopyTree(child.gameObject, map).transform.Attach(copy.transform);
			}
			return copy;
		}
	}

	/// <summary>
	/// Frame time: 1/60 s a frame, times timeScale.
	/// </summary>
	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
	}

	/// <summary>
	/// Axes, buttons, keys and touches, as the start program sets them.
	/// </summary>
	public static class Input
	{
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static readonly HashSet<string> buttons = new HashSet<string>();
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static int touchCount;

		public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
		public static bool GetButton(string buttonName) => buttons.Contains(buttonName);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
	}

	public enum KeyCode
	{
		Return = 13,
		Escape = 27
	}

	public static class Screen
	{
		public static int width = 480;
		public static int height = 800;
	}

	/// <summary>
	/// The running program and the web page that hosts it; calls into the page are written out.
	/// </summary>
	public static class Application
	{
		public static bool isEditor => false;
		public static bool isPlaying => true;

		public static void ExternalEval(string script) => Engine.Log("page eval: " + string.Join(" ", script.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)));

		public static void ExternalCall(string functionName, params object[] args) =>
			Engine.Log("page call: " + functionName + "(" + string.Join(", ", args.Select(a => a is string s ? "\"" + s + "\"" : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
	}

	/// <summary>
	/// Saved ints and strings, kept in a file so they last from one run to the next. The file is the one that
	/// PLAYERPREFS_FILE names, or PlayerPrefs.txt in the user's local application data.
	/// </summary>
	public static class PlayerPrefs
	{
		private static string file;
		private static Dictionary<string, object> prefs;

		private static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs == null)
				{
					Load(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
						?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn", "PlayerPrefs.txt"));
				}
				return prefs;
			}
		}

		/// <summary>
		/// Reads the preferences from this file from now on: a line a key, its kind (i or s), then its value.
		/// </summary>
		public static void Load(string path)
		{
			file = path;
			prefs = new Dictionary<string, object>();
			foreach (string[] p in File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t', 3)).Where(p => p.Length == 3) : new string[0][])
			{
				prefs[p[0]] = p[1] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture) : p[2];
			}
		}

		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static int GetInt(string key) => Prefs.GetValueOrDefault(key) is int i ? i : 0;
		public static string GetString(string key) => Prefs.GetValueOrDefault(key) as string ?? "";
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);

		private static void Set(string key, object value)
		{
			Prefs[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
			File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + (p.Value is int i ? "i\t" + i.ToString(CultureInfo.InvariantCulture) : "s\t" + p.Value)));
		}
	}
}
