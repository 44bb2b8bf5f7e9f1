// The host: plays the Unity engine's part. It starts machine A in the splash scene, reads one command a line
// (from the script named as the first argument, or from standard input) and runs the machines' frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
	readonly TextWriter output;
	/// <summary>
	/// The machine that commands act on; the machine command switches it.
	/// </summary>
	Machine current;
	/// <summary>
	/// Machines already reported as quit, so each quit line prints only once.
	/// </summary>
	readonly HashSet<Machine> stopped = new HashSet<Machine>();

	/// <summary>
	/// Reset drops the machines, scenes and hosted games of an earlier host. Register must come
	/// before machine A, whose constructor builds the prefabs and scene 0, the splash.
	/// </summary>
	public Host(TextWriter output = null)
	{
		this.output = output ?? Console.Out;
		Machine.Reset();
		Machine.Out = this.output;
		Scenes.Register();
		current = new Machine("A");
	}

	public static void Main(string[] args)
	{
		var host = new Host();
		TextReader input = args.Length > 0 ? new StringReader(File.ReadAllText(args[0])) : Console.In;
		for (string line; (line = input.ReadLine()) != null;) host.Exec(line);
	}

	public void Run(string script)
	{
		foreach (string line in script.Split('\n')) Exec(line);
	}

	public void Exec(string line)
	{
		// Only a space before # starts a trailing comment, so Player#2 keeps its #2. A line whose
		// first non-blank character is # is skipped whole.
		int comment = line.IndexOf(" #", StringComparison.Ordinal);
		if (line.TrimStart().StartsWith("#")) return;
		if (comment >= 0) line = line.Substring(0, comment);
		string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		// Engine statics that the commands use, such as FindObjectsOfType in select, read
		// Machine.Current.
		Machine.Current = current;
		// A missing word or an unparsable number throws and is printed as a bad command; HostError
		// messages print as they are.
		try
		{
			switch (w[0])
			{
				// A new name creates a machine, which starts in the splash scene.
				case "machine": current = Machine.Get(w[1]) ?? new Machine(w[1]); break;
				case "display": current.displayWidth = int.Parse(w[1]); current.displayHeight = int.Parse(w[2]); break;
				case "wait": Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
				// Words after the method name are rejoined with single spaces into one argument.
				case "click": Click(Find(w[1]), w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null); break;
				case "type": Find(w[1]).GetComponent<Text>().text = string.Join(" ", w.Skip(2)); break;
				case "select": Select(Find(w[1]).GetComponent<Toggle>()); break;
				case "press": current.Press(w[1]); break;
				case "axis": current.SetAxis(w[1], float.Parse(w[2], CultureInfo.InvariantCulture)); break;
				case "mouse": current.SetMouse(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)); break;
				case "collide": Collide(Find(w[1]), Find(w[2])); break;
				case "trigger": Tell(Find(w[1]), "OnTriggerEnter2D", Find(w[2]).GetComponent<Collider2D>()); break;
				case "show": Show(w.Length > 1 ? Find(w[1]) : null); break;
				default: output.WriteLine("unknown command: " + w[0]); break;
			}
		}
		catch (HostError e) { output.WriteLine(e.Message); }
		catch (Exception e) { output.WriteLine("bad command: " + line.Trim() + " (" + e.Message + ")"); }
		Machine.Current = current;
		foreach (Machine m in Machine.All)
			if (m.quit && stopped.Add(m)) output.WriteLine(m.Name + ": quit");
	}

	class HostError : Exception { public HostError(string message) : base(message) { } }

	void Wait(float seconds)
	{
		// Frames are 0.02 s, so wait 1.5 runs 75 frames. Each frame advances the shared clock once
		// and then ticks every machine in creation order.
		for (int i = (int)Math.Round(seconds * 50); i > 0; i--)
		{
			Machine.Clock += 0.02;
			foreach (Machine m in Machine.All.ToList()) m.Tick(0.02f);
		}
		Machine.Current = current;
	}

	/// <summary>OBJECT is a name or path as GameObject.Find takes it, with #N for the N-th of several.</summary>
	GameObject Find(string name)
	{
		// Player#2 gives name Player and n 2. A non-numeric suffix keeps the whole name with n 1;
		// n must be reset because a failed TryParse leaves it at 0.
		int n = 1, hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
		else n = 1;
		List<GameObject> found = current.FindAll(name);
		if (n < 1 || n > found.Count) throw new HostError("no object " + name + (n > 1 ? " #" + n : "") + " on " + current.Name);
		return found[n - 1];
	}

	void Click(GameObject go, string method, string arg)
	{
		foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>())
		{
			// The first MonoBehaviour in component order that has a public method of that name is
			// called; the method must take one parameter, or none when there is no argument.
			MethodInfo m = b.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
			if (m == null) continue;
			object[] args = arg == null ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
			Machine.Invoke(m, b, args);
			return;
		}
		throw new HostError("no method " + method + " on " + go.name);
	}

	/// <summary>
	/// GameObject arguments are found on the current machine; types other than int, bool and
	/// GameObject get the string unchanged.
	/// </summary>
	object Convert(string arg, Type type) =>
		type == typeof(int) ? int.Parse(arg)
		: type == typeof(bool) ? bool.Parse(arg)
		: type == typeof(GameObject) ? Find(arg)
		: arg;

	/// <summary>
	/// Imitates a toggle group: every toggle of the same group goes off before this one goes on.
	/// When the group is null, that means every ungrouped toggle.
	/// </summary>
	static void Select(Toggle toggle)
	{
		foreach (Toggle t in UnityEngine.Object.FindObjectsOfType<Toggle>())
			if (t.group == toggle.group) t.isOn = false;
		toggle.isOn = true;
	}

	/// <summary>Both sides of a collision hear of it; each is told of the other collider's rigidbody object.</summary>
	static void Collide(GameObject a, GameObject b)
	{
		Tell(a, "OnCollisionEnter2D", new Collision2D { gameObject = Body(b) });
		Tell(b, "OnCollisionEnter2D", new Collision2D { gameObject = Body(a) });
	}

	/// <summary>
	/// Walks up to the first object with a Rigidbody2D, or gives g itself when none has one.
	/// </summary>
	static GameObject Body(GameObject g)
	{
		for (Transform t = g.transform; t; t = t.parent)
			if (t.GetComponent<Rigidbody2D>()) return t.gameObject;
		return g;
	}

	static void Tell(GameObject g, string message, object arg)
	{
		// A child collider's message also reaches the scripts on its body. Machine.Method finds
		// private handlers too, but needs exactly one parameter.
		var targets = new List<GameObject> { g };
		if (Body(g) != g) targets.Add(Body(g));
		foreach (GameObject t in targets)
			foreach (MonoBehaviour b in t.components.OfType<MonoBehaviour>().ToList())
				if (Machine.Method(b.GetType(), message, 1) is MethodInfo m) Machine.Invoke(m, b, new[] { arg });
	}

	void Show(GameObject only)
	{
		output.WriteLine($"{current.Name}: scene {current.loadedLevelName}, screen {Screen.width}x{Screen.height}");
		foreach (GameObject g in only ? new List<GameObject> { only } : current.Roots().Where(r => r.activeSelf).ToList())
			Show(g, 0);
	}

	void Show(GameObject g, int depth)
	{
		var line = new System.Text.StringBuilder(new string(' ', depth * 2) + g.name);
		foreach (Component c in g.components)
		{
			if (c is Text t) line.Append($" \"{t.text}\"" + (t.enabled ? "" : " off"));
			else if (c is Image i) line.Append(" " + i.color + (i.enabled ? "" : " off"));
			else if (c is SpriteRenderer s) line.Append(" " + s.color + (s.enabled ? "" : " off"));
			else if (c is Camera cam) line.Append(" " + cam.backgroundColor);
			else if (c is AudioSource a) line.Append(" vol " + a.volume.ToString("0.##", CultureInfo.InvariantCulture) + (a.plays > 0 ? " played" : ""));
		}
		// UI objects print their anchored position and others their world position; a zero
		// position is left out.
		Vector3 p = g.transform is RectTransform r ? (Vector3)r.anchoredPosition : g.transform.position;
		if (p != Vector3.zero) line.Append(" at " + p);
		output.WriteLine(line);
		foreach (Transform child in g.transform)
			if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1);
	}
}
