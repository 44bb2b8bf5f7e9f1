// Stand-in for the Unity engine: a Machine is one computer running the game (the stand-in's own class, not
// Unity's). It holds that computer's objects, scene, input, time, display and settings, and runs its frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed partial class Machine
	{
		/// <summary>The machine whose code runs now; every static call of the scripts works on it.</summary>
		public static Machine Current;
		public static readonly List<Machine> All = new List<Machine>();
		/// <summary>Game time of the whole process; every machine runs the same frames.</summary>
		public static double Clock;
		public static TextWriter Out = Console.Out;
		/// <summary>Builds a new machine's prefabs and resources (the host sets it).</summary>
		public static Action Prefabs;
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();

		public readonly string Name;
		internal readonly List<GameObject> objects = new List<GameObject>();
		internal readonly Dictionary<string, GameObject> resources = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		internal readonly List<Coroutine> routines = new List<Coroutine>();
		internal readonly List<Action> messages = new List<Action>();
		internal readonly List<GameObject> destroys = new List<GameObject>();
		internal readonly Dictionary<string, int> prefs = new Dictionary<string, int>();
		internal readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal HashSet<string> pressed = new HashSet<string>(), down = new HashSet<string>();
		internal readonly List<(Collider2D, Collider2D)> ignored = new List<(Collider2D, Collider2D)>();
		internal Vector3 mousePosition;
		internal double time;
		internal float deltaTime;
		internal long frame;
		internal string pendingLevel;
		public int displayWidth = 1280, displayHeight = 720, screenWidth, screenHeight;
		public string loadedLevelName { get; private set; }
		public int loadedLevel { get; private set; }
		public bool quit { get; internal set; }

		public static void AddScene(string name, Action build) => scenes.Add((name, build));

		/// <summary>Forgets every machine, scene and network session of the process.</summary>
		public static void Reset()
		{
			All.Clear();
			scenes.Clear();
			MasterServer.hosts.Clear();
			Clock = 0;
			Current = null;
		}

		/// <summary>Starts a machine in scene 0; it becomes the current one.</summary>
		public Machine(string name)
		{
			Name = name;
			All.Add(this);
			Current = this;
			Prefabs?.Invoke();
			Build(0);
		}

		public static Machine Get(string name) => All.FirstOrDefault(m => m.Name == name);

		/// <summary>Registers a prefab of this machine under a Resources path.</summary>
		public void AddResource(string path, GameObject prefab) { MakePrefab(prefab); resources[path] = prefab; }

		/// <summary>Takes a built object and its children out of the scene: it becomes a prefab.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			go.prefab = true;
			foreach (Transform t in go.transform) MakePrefab(t.gameObject);
			return go;
		}

		void Build(int index)
		{
			scenes[index].build();
			loadedLevelName = scenes[index].name;
			loadedLevel = index;
		}

		public void Press(string button) => pressed.Add(button);
		public void SetAxis(string name, float value) => axes[name] = value;
		public void SetMouse(float x, float y) => mousePosition = new Vector3(x, y, 0);

		/// <summary>Runs one frame of this machine.</summary>
		public void Tick(float dt)
		{
			if (quit) return;
			Machine prev = Current;
			Current = this;
			try
			{
				frame++;
				deltaTime = dt;
				time += dt;
				down = pressed;
				pressed = new HashSet<string>();
				Action[] queued = messages.ToArray();
				messages.Clear();
				foreach (Action a in queued) Guard(a);
				List<MonoBehaviour> fresh;
				while ((fresh = Scripts().Where(b => !b.started && b.enabled).ToList()).Count > 0)
					foreach (MonoBehaviour b in fresh)
						if (!b.started && b) { b.started = true; Call(b, "Start"); }
				foreach (MonoBehaviour b in Scripts())
					if (b.started && b.enabled && b) Call(b, "Update");
				foreach (Coroutine c in routines.ToArray())
					if (!c.done && c.Due(this)) c.Step(this);
				routines.RemoveAll(c => c.done);
				foreach (Rigidbody2D rb in Collect(typeof(Rigidbody2D), true))
					rb.transform.position += (Vector3)(rb.velocity * dt);
				Network.Sync(this);
				foreach (GameObject g in destroys.ToArray()) DestroyNow(g);
				destroys.Clear();
				if (pendingLevel != null) LoadNow();
				Network.Answer(this);
			}
			finally { Current = prev; }
		}

		void LoadNow()
		{
			string name = pendingLevel;
			pendingLevel = null;
			int index = scenes.FindIndex(s => s.name == name);
			if (index < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
			foreach (GameObject g in Roots().ToList()) if (!g.keep) DestroyNow(g);
			Build(index);
			Send("OnLevelWasLoaded", index);
		}

		void DestroyNow(GameObject g)
		{
			if (g.destroyed) return;
			foreach (Transform t in g.transform) DestroyNow(t.gameObject);
			g.destroyed = true;
			g.transform.SetParent(null, false);
			objects.Remove(g);
		}

		internal IEnumerable<GameObject> Roots() => objects.Where(g => !g.prefab && !g.destroyed && g.transform.parent is null);

		/// <summary>Active scripts of the scene, in scene order.</summary>
		internal List<MonoBehaviour> Scripts() =>
			objects.Where(g => !g.prefab && !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

		/// <summary>Active objects of the scene matching a name or a path of names.</summary>
		public List<GameObject> FindAll(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			return objects.Where(g => !g.prefab && !g.destroyed && g.activeInHierarchy && Match(g.transform, parts, parts.Length - 1)).ToList();
		}

		static bool Match(Transform t, string[] parts, int i) =>
			t.name == parts[i] && (i == 0 || !(t.parent is null) && Match(t.parent, parts, i - 1));

		/// <summary>Game objects or components of a type: of the active scene, or every one the machine has.</summary>
		internal Object[] Collect(Type type, bool sceneOnly)
		{
			IEnumerable<GameObject> gos = objects.Where(g => !g.destroyed && (!sceneOnly || !g.prefab && g.activeInHierarchy));
			List<Object> found = type.IsAssignableFrom(typeof(GameObject))
				? gos.Cast<Object>().ToList()
				: gos.SelectMany(g => g.components).Where(type.IsInstanceOfType).Cast<Object>().ToList();
			var result = (Object[])Array.CreateInstance(type.IsAssignableFrom(typeof(GameObject)) ? typeof(GameObject) : type, found.Count);
			found.CopyTo(result);
			return result;
		}

		/// <summary>Sends an engine message to every active script that has a method of that name.</summary>
		public void Send(string message, params object[] args)
		{
			foreach (MonoBehaviour b in Scripts())
				if (b && Method(b.GetType(), message, args.Length) is MethodInfo m) Invoke(m, b, args);
		}

		internal void Post(string message, params object[] args) => messages.Add(() => Send(message, args));

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>A script's method by name, private ones too; argc -1 takes any parameter count.</summary>
		internal static MethodInfo Method(Type type, string name, int argc)
		{
			if (methods.TryGetValue((type, name, argc), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && (argc < 0 || m.GetParameters().Length == argc));
			return methods[(type, name, argc)] = found;
		}

		internal static void Call(MonoBehaviour b, string name)
		{
			if (Method(b.GetType(), name, 0) is MethodInfo m) Invoke(m, b, null);
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); return null; }
		}

		static void Guard(Action a)
		{
			try { a(); } catch (Exception e) { Report(e); }
		}

		/// <summary>An exception in a script is logged and the frame goes on, as in Unity.</summary>
		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException t) e = t.InnerException;
			string where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
			Debug.LogError(e.GetType().Name + ": " + e.Message + " " + where);
		}
	}
}
