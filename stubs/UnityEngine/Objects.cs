// Stand-in for the Unity engine: objects, game objects, components, transforms, scripts and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		internal virtual bool Dead => destroyed;
		public virtual string name { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.Dead, bn = b is null || b.Dead;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !(o is null) && !o.Dead;
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
		/// <summary>
		/// ToString here returns only the name, whereas Unity appends the object's type in
		/// parentheses.
		/// </summary>
		public override string ToString() => name;

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			(T)Clone(original, (position, rotation));

		/// <summary>
		/// Destroying a component queues its whole game object here, whereas Unity's Destroy
		/// removes only that component and leaves the game object in place.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj) Machine.Current.destroys.Add(obj as GameObject ?? ((Component)obj).gameObject);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			if (!obj) return;
			Transform t = (obj as GameObject ?? ((Component)obj).gameObject).transform;
			while (t.parent) t = t.parent;
			t.gameObject.keep = true;
		}

		public static Object[] FindObjectsOfType(Type type) => Machine.Current.Collect(type, true);
		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));

		static Object Clone(Object original, (Vector3, Quaternion)? at)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(src, map);
			foreach (var pair in map)
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			copy.name = src.name + "(Clone)";
			if (at != null) { copy.transform.position = at.Value.Item1; copy.transform.rotation = at.Value.Item2; }
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { layer = src.layer };
			go.activeSelf = src.activeSelf;
			map[src] = go;
			foreach (Component c in src.components)
			{
				if (c is RectTransform) go.AddComponent<RectTransform>();
				map[c] = c is Transform ? go.transform : go.AddComponent(c.GetType());
			}
			foreach (Transform child in src.transform)
				CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		// Unity copies what it serializes: every public field of a script, and the state of engine components.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			// Private fields marked with SerializeField are not copied for scripts here, unlike
			// Unity's Instantiate, which copies them too.
			bool engine = src.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && (engine || f.IsPublic) && !f.IsInitOnly)
						f.SetValue(dst, MapValue(f.GetValue(src), map));
		}

		static object MapValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return o is not null && map.TryGetValue(o, out Object m) ? m : o;
			if (v is Array a)
			{
				var n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(MapValue(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				var n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) n.Add(MapValue(x, map));
				return n;
			}
			return v;
		}
	}

	public sealed class GameObject : Object
	{
		string _name;
		public override string name { get => _name; set => _name = value; }
		public bool activeSelf { get; internal set; } = true;
		public int layer;
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal readonly Machine machine;
		[NonSerialized] internal bool prefab, keep;
		public Transform transform { get; private set; }

		public GameObject(string name = "New Game Object")
		{
			_name = name;
			machine = Machine.Current;
			transform = new Transform();
			Attach(transform);
			machine.objects.Add(this);
		}

		void Attach(Component c) { c.go = this; components.Add(c); }

		public bool active { get => activeInHierarchy; set => SetActive(value); }
		public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
		/// scripts when its active state changes.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default;
		}
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			if (c is Transform t)
			{   // a RectTransform takes the place of the plain Transform, as in Unity
				t.go = this;
				components[components.IndexOf(transform)] = t;
				foreach (Transform child in transform) child.SetParent(t, false);
				transform = t;
				return t;
			}
			Attach(c);
			return c;
		}

		public static GameObject Find(string name) => Machine.Current.FindAll(name).FirstOrDefault();
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		internal override bool Dead => destroyed || go.destroyed;
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		/// <summary>
		/// World position is the parent's position plus localPosition, so the parent's rotation and
		/// scale are ignored, while Unity applies both; rotation is a plain field that does not
		/// combine with the parent's rotation.
		/// </summary>
		public Vector3 position
		{
			get => _parent is null ? localPosition : _parent.position + localPosition;
			set => localPosition = _parent is null ? value : value - _parent.position;
		}
		public Transform parent { get => _parent; set => SetParent(value); }

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 world = position;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			if (worldPositionStays) position = world;
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == part)) is null) return null;
			return t;
		}

		public int childCount => children.Count;
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) => Run(routine, null);
		public Coroutine StartCoroutine(string methodName) =>
			Run((IEnumerator)Machine.Method(GetType(), methodName, 0).Invoke(this, null), methodName);

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in gameObject.machine.routines)
				if (c.owner == this && c.name == methodName) c.done = true;
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			Run(Repeat(methodName, time, repeatRate), null);

		IEnumerator Repeat(string methodName, float time, float repeatRate)
		{
			yield return new WaitForSeconds(time);
			while (true)
			{
				Machine.Call(this, methodName);
				yield return new WaitForSeconds(repeatRate);
			}
		}

		Coroutine Run(IEnumerator e, string name)
		{
			var c = new Coroutine { owner = this, name = name, e = e };
			gameObject.machine.routines.Add(c);
			c.Step(gameObject.machine);
			return c;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator e;
		internal double due;
		internal long frame = -1;
		internal bool done;

		internal bool Due(Machine m) => frame >= 0 ? m.frame > frame : m.time >= due - 1e-6;

		internal void Step(Machine m)
		{
			if (done || owner.Dead) { done = true; return; }
			bool more;
			try { more = e.MoveNext(); }
			catch (Exception x) { Machine.Report(x); more = false; }
			if (!more) { done = true; return; }
			if (e.Current is WaitForSeconds w) { due = m.time + w.seconds; frame = -1; }
			else frame = m.frame;
		}
	}
}
