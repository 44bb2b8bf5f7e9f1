// Stand-in for the Unity engine: application, input, time, screen, settings, log, resources, camera,
// physics reports, rendering, animation and sound. Each works on Machine.Current.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static void LoadLevel(string name) => Machine.Current.pendingLevel = name;
		public static string loadedLevelName => Machine.Current.loadedLevelName;
		public static int loadedLevel => Machine.Current.loadedLevel;
		/// <summary>
		/// Gives the working directory here, while Unity gives the game's data folder.
		/// </summary>
		public static string dataPath => Directory.GetCurrentDirectory();
		public static void Quit() => Machine.Current.quit = true;
	}

	public static class Input
	{
		/// <summary>
		/// An unknown name gives false here, unlike Unity, which throws for a button that is not
		/// set up.
		/// </summary>
		public static bool GetButtonDown(string buttonName) => Machine.Current.down.Contains(buttonName);
		public static float GetAxis(string axisName) => Machine.Current.axes.TryGetValue(axisName, out float v) ? v : 0f;
		public static Vector3 mousePosition => Machine.Current.mousePosition;
	}

	public static class Time
	{
		public static float deltaTime => Machine.Current.deltaTime;
	}

	public static class Screen
	{
		public static int width => Machine.Current.screenWidth > 0 ? Machine.Current.screenWidth : Machine.Current.displayWidth;
		public static int height => Machine.Current.screenHeight > 0 ? Machine.Current.screenHeight : Machine.Current.displayHeight;
		/// <summary>
		/// The fullscreen argument is ignored here; Unity applies it.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Machine.Current.screenWidth = width;
			Machine.Current.screenHeight = height;
		}
	}

	public static class PlayerPrefs
	{
		public static bool HasKey(string key) => Machine.Current.prefs.ContainsKey(key);
		public static void SetInt(string key, int value) => Machine.Current.prefs[key] = value;
		public static int GetInt(string key, int defaultValue = 0) => Machine.Current.prefs.TryGetValue(key, out int v) ? v : defaultValue;
	}

	public static class Debug
	{
		public static void Log(object message) => Machine.Out.WriteLine(Machine.Current?.Name + ": " + message);
		public static void LogError(object message) => Log(message);
	}

	public static class Resources
	{
		/// <summary>
		/// The type argument is ignored here, while Unity returns only an asset of that type.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance) =>
			Machine.Current.resources.TryGetValue(path, out GameObject go) ? go : null;
		public static Object[] FindObjectsOfTypeAll(Type type) => Machine.Current.Collect(type, false);
	}

	public static class LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Player", "PlayerProtect", "Bullet", "BulletOther" };
		public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
	}

	public static class Physics2D
	{
		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
		{
			Machine.Current.ignored.RemoveAll(p => p == (collider1, collider2) || p == (collider2, collider1));
			if (ignore) Machine.Current.ignored.Add((collider1, collider2));
		}
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public float aspect => (float)Machine.Current.displayWidth / Machine.Current.displayHeight;
		/// <summary>
		/// Takes the first enabled camera, while Unity takes the first enabled one tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => (Camera)Array.Find(Machine.Current.Collect(typeof(Camera), true), c => ((Camera)c).enabled);
		/// <summary>
		/// Returns the position unchanged, while Unity projects it through the camera.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position) => position;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public class Collider2D : Behaviour { }

	public class Collision2D
	{
		public GameObject gameObject;
	}

	public class Animator : Behaviour
	{
		public string lastTrigger;
		public void SetTrigger(string name) => lastTrigger = name;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public int plays;
		public void Play() => plays++;
	}

	/// <summary>Marks a method that a NetworkView may call remotely.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic { }

	public class Toggle : Behaviour
	{
		public ToggleGroup group;
		public bool isOn;
	}

	public class ToggleGroup : Behaviour
	{
		public System.Collections.Generic.IEnumerable<Toggle> ActiveToggles() =>
			System.Linq.Enumerable.Where((Toggle[])Object.FindObjectsOfType(typeof(Toggle)), t => t.isOn && t.group == this);
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour { }
}
