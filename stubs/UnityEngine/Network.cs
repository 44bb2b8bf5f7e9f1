// Stand-in for the Unity engine's old built-in networking (Network, NetworkView, RPCs, MasterServer): every
// machine lives in this one process, so a message to another machine is a call on it (Machine.Current switched).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server, Others, All, OthersBuffered = 5, AllBuffered = 6 }
	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15, TooManyConnectedPlayers = 18, InvalidPassword = 23 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum MasterServerEvent { RegistrationFailedGameName, RegistrationFailedGameType, RegistrationFailedNoServer, RegistrationSucceeded, HostListReceived }

	public struct NetworkPlayer
	{
		internal int index;
		internal NetworkPlayer(int index) { this.index = index; }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.index == b.index;
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => a.index != b.index;
		public override bool Equals(object o) => o is NetworkPlayer p && p.index == index;
		public override int GetHashCode() => index;
		public override string ToString() => index.ToString();
	}

	public struct NetworkViewID
	{
		internal int id;
		public override string ToString() => "ViewID " + id;
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
		public double timestamp;
		public NetworkView networkView;
	}

	public class BitStream
	{
		readonly List<object> values;
		int read;
		internal BitStream(List<object> values, bool writing) { this.values = values; isWriting = writing; }
		public bool isWriting { get; }
		public bool isReading => !isWriting;
		public void Serialize(ref Vector3 value) => value = (Vector3)Pass(value);
		public void Serialize(ref float value) => value = (float)Pass(value);
		object Pass(object value)
		{
			if (isWriting) { values.Add(value); return value; }
			return read < values.Count ? values[read++] : value;
		}
	}

	public class HostData
	{
		public string gameType, gameName, comment;
		public bool passwordProtected;
		public int playerLimit, connectedPlayers;
		internal Machine machine;
		internal HostData Copy() => (HostData)MemberwiseClone();
	}

	public class NetworkView : Behaviour
	{
		public NetworkViewID viewID;
		public NetworkPlayer owner;
		public bool isMine => owner.index == Network.PlayerOf(gameObject.machine);

		/// <summary>
		/// Each target runs the call at once, inside this call, with Machine.Current switched to
		/// it. Unity instead delivers an RPC to another machine over the network later.
		/// </summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			Machine me = Machine.Current;
			List<Machine> members = Network.Members(me);
			IEnumerable<Machine> targets = mode == RPCMode.Server ? new[] { Network.Host(me) }
				: mode == RPCMode.All || mode == RPCMode.AllBuffered ? members.Where(m => m == me).Concat(members.Where(m => m != me))
				: members.Where(m => m != me);
			Send(name, targets.ToList(), mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered, args);
		}

		public void RPC(string name, NetworkPlayer target, params object[] args) =>
			Send(name, Network.Members(Machine.Current).Where(m => Network.PlayerOf(m) == target.index).ToList(), false, args);

		void Send(string method, List<Machine> targets, bool buffered, object[] args)
		{
			Machine me = Machine.Current;
			var info = new NetworkMessageInfo { sender = new NetworkPlayer(Network.PlayerOf(me)), timestamp = Network.time };
			int id = viewID.id;
			string key = name;
			Action<Machine> deliver = m => Network.On(m, () =>
			{
				NetworkView view = Network.FindView(m, id, key);
				if (view is null) return;
				info.networkView = view;
				foreach (MonoBehaviour b in view.gameObject.components.OfType<MonoBehaviour>().ToList())
					foreach (MethodInfo rpc in Network.Rpcs(b.GetType(), method))
					{
						ParameterInfo[] ps = rpc.GetParameters();
						if (ps.Length == args.Length) Machine.Invoke(rpc, b, args);
						else if (ps.Length == args.Length + 1 && ps[^1].ParameterType == typeof(NetworkMessageInfo))
							Machine.Invoke(rpc, b, args.Append(info).ToArray());
					}
			});
			if (buffered) Network.Host(me).buffer.Add(new Network.Buffered { id = id, sender = info.sender.index, replay = deliver });
			foreach (Machine m in targets) deliver(m);
		}
	}

	public static class Network
	{
		internal sealed class Buffered
		{
			internal int id, sender, group;
			internal bool instantiation;
			internal Action<Machine> replay;
		}

		static int nextViewId = 1;
		static Machine M => Machine.Current;

		internal static Machine Host(Machine m) => m.server ?? m;
		internal static List<Machine> Members(Machine m) =>
			m.server is null ? new List<Machine> { m } : new[] { m.server }.Concat(m.server.clients).ToList();
		internal static int PlayerOf(Machine m) => m.server is null ? 0 : m.player;

		internal static void On(Machine m, Action a)
		{
			Machine prev = Machine.Current;
			Machine.Current = m;
			try { a(); } finally { Machine.Current = prev; }
		}

		internal static IEnumerable<NetworkView> Views(Machine m) =>
			m.objects.Where(g => !g.prefab && !g.destroyed).SelectMany(g => g.components).OfType<NetworkView>().ToList();

		/// <summary>A view made by Network.Instantiate is found by its id, any other by its object's name.</summary>
		internal static NetworkView FindView(Machine m, int id, string name) =>
			Views(m).FirstOrDefault(v => id != 0 ? v.viewID.id == id : v.viewID.id == 0 && v.name == name);

		static readonly Dictionary<(Type, string), MethodInfo[]> rpcs = new Dictionary<(Type, string), MethodInfo[]>();
		internal static MethodInfo[] Rpcs(Type type, string name)
		{
			if (!rpcs.TryGetValue((type, name), out MethodInfo[] found))
				rpcs[(type, name)] = found = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(m => m.Name == name && m.IsDefined(typeof(RPC), true)).ToArray();
			return found;
		}

		public static NetworkPlayer player => new NetworkPlayer(PlayerOf(M));
		public static bool isServer => M.server == M;
		public static bool isClient => M.server != null && M.server != M;
		public static double time => Machine.Clock;
		public static NetworkPlayer[] connections =>
			isServer ? M.clients.Select(c => new NetworkPlayer(c.player)).ToArray()
			: isClient ? new[] { new NetworkPlayer(0) } : new NetworkPlayer[0];
		public static int maxConnections { get => M.maxConnections; set => M.maxConnections = value; }
		public static string incomingPassword { get => M.incomingPassword; set => M.incomingPassword = value ?? ""; }
		/// <summary>
		/// Always false here, while Unity checks the machine's network interfaces.
		/// </summary>
		public static bool HavePublicAddress() => false;

		/// <summary>
		/// The port and NAT arguments are ignored and the result is always NoError, while Unity can
		/// report a failure, for example when the port is taken.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			M.server = M;
			M.player = 0;
			M.nextPlayer = 1;
			M.clients.Clear();
			M.buffer.Clear();
			M.maxConnections = connections;
			M.Post("OnServerInitialized");
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(HostData hostData) => Connect(hostData, "");

		/// <summary>Answered in the client's next frame, after its level load.</summary>
		public static NetworkConnectionError Connect(HostData hostData, string password)
		{
			Machine client = M, host = hostData.machine;
			client.answers.Add((client.frame, () =>
			{
				NetworkConnectionError error =
					host.server != host || host.quit || !Machine.All.Contains(host) ? NetworkConnectionError.ConnectionFailed
					: host.incomingPassword != (password ?? "") ? NetworkConnectionError.InvalidPassword
					: host.clients.Count >= host.maxConnections ? NetworkConnectionError.TooManyConnectedPlayers
					: NetworkConnectionError.NoError;
				if (error != NetworkConnectionError.NoError) { client.Send("OnFailedToConnect", error); return; }
				client.server = host;
				client.player = host.nextPlayer++;
				host.clients.Add(client);
				client.Send("OnConnectedToServer");
				foreach (Buffered b in host.buffer.ToList()) b.replay(client);
			}));
			return NetworkConnectionError.NoError;
		}

		internal static void Answer(Machine m)
		{
			foreach (var a in m.answers.Where(a => a.frame < m.frame).ToList())
			{
				m.answers.Remove(a);
				a.answer();
			}
		}

		/// <summary>
		/// The timeout is ignored here, and clients are dropped at once.
		/// </summary>
		public static void Disconnect(int timeout = 200)
		{
			Machine me = M;
			if (me.server is null) return;
			if (isServer)
			{
				foreach (Machine c in me.clients)
				{
					c.server = null;
					c.Post("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
				}
				me.clients.Clear();
				me.buffer.Clear();
			}
			else
			{
				me.server.clients.Remove(me);
				me.server.Post("OnPlayerDisconnected", new NetworkPlayer(me.player));
			}
			me.server = null;
			me.Post("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		/// <summary>
		/// Other connected machines spawn their copies at once, inside this call, unlike Unity,
		/// where the copies arrive over the network.
		/// </summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Machine me = M;
			string name = prefab.name;
			int first = nextViewId, owner = PlayerOf(me);
			GameObject local = Spawn((GameObject)prefab, position, rotation, first, owner);
			nextViewId += Hierarchy(local).Count;
			Action<Machine> replay = m => On(m, () =>
			{
				GameObject pf = m.objects.FirstOrDefault(g => g.prefab && g.transform.parent is null && g.name == name);
				if (!(pf is null)) Spawn(pf, position, rotation, first, owner);
			});
			Host(me).buffer.Add(new Buffered { id = first, sender = owner, group = group, instantiation = true, replay = replay });
			foreach (Machine m in Members(me)) if (m != me) replay(m);
			return local;
		}

		static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, int first, int owner)
		{
			GameObject go = Object.Instantiate(prefab, position, rotation);
			foreach (NetworkView v in Hierarchy(go))
			{
				v.viewID = new NetworkViewID { id = first++ };
				v.owner = new NetworkPlayer(owner);
			}
			return go;
		}

		static List<NetworkView> Hierarchy(GameObject go)
		{
			var list = go.components.OfType<NetworkView>().ToList();
			foreach (Transform t in go.transform) list.AddRange(Hierarchy(t.gameObject));
			return list;
		}

		public static void Destroy(GameObject gameObject)
		{
			NetworkView v = gameObject.GetComponent<NetworkView>();
			if (v is null || v.viewID.id == 0) Object.Destroy(gameObject);
			else Destroy(v.viewID);
		}

		public static void Destroy(NetworkViewID viewID)
		{
			Host(M).buffer.RemoveAll(b => b.instantiation && b.id == viewID.id);
			foreach (Machine m in Members(M))
				On(m, () => Object.Destroy(FindView(m, viewID.id, null)?.gameObject));
		}

		public static void RemoveRPCs(NetworkViewID viewID) => Host(M).buffer.RemoveAll(b => b.id == viewID.id);
		public static void RemoveRPCs(NetworkPlayer player) => Host(M).buffer.RemoveAll(b => b.sender == player.index);
		public static void RemoveRPCs(NetworkPlayer player, int group) =>
			Host(M).buffer.RemoveAll(b => b.sender == player.index && b.group == group);

		public static void DestroyPlayerObjects(NetworkPlayer player)
		{
			foreach (Machine m in Members(M))
				On(m, () =>
				{
					foreach (NetworkView v in Views(m))
						if (v.viewID.id != 0 && v.owner == player) Object.Destroy(v.gameObject);
				});
		}

		/// <summary>State sync: every view this machine owns writes its state, the other machines' copies read it.</summary>
		internal static void Sync(Machine me)
		{
			List<Machine> others = Members(me).Where(m => m != me).ToList();
			if (others.Count == 0) return;
			foreach (NetworkView v in Views(me))
			{
				if (!v.isMine || !v.gameObject.activeInHierarchy) continue;
				List<(MonoBehaviour, MethodInfo)> observers = Observers(v);
				if (observers.Count == 0) continue;
				var values = new List<object>();
				var info = new NetworkMessageInfo { sender = new NetworkPlayer(PlayerOf(me)), timestamp = time, networkView = v };
				foreach (var (b, m) in observers) Machine.Invoke(m, b, new object[] { new BitStream(values, true), info });
				foreach (Machine o in others)
					On(o, () =>
					{
						NetworkView copy = FindView(o, v.viewID.id, v.name);
						if (copy is null) return;
						var stream = new BitStream(values, false);
						foreach (var (b, m) in Observers(copy)) Machine.Invoke(m, b, new object[] { stream, info });
					});
			}
		}

		static List<(MonoBehaviour, MethodInfo)> Observers(NetworkView v) =>
			v.gameObject.components.OfType<MonoBehaviour>()
				.Select(b => (b, Machine.Method(b.GetType(), "OnSerializeNetworkView", 2))).Where(p => p.Item2 != null).ToList();
	}

	/// <summary>
	/// The host list is one static list in this process, not a master server reached over the
	/// internet as in Unity.
	/// </summary>
	public static class MasterServer
	{
		internal static readonly List<HostData> hosts = new List<HostData>();

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			Machine m = Machine.Current;
			HostData h = hosts.FirstOrDefault(x => x.machine == m);
			if (h is null) hosts.Add(h = new HostData { machine = m });
			h.gameType = gameTypeName;
			h.gameName = gameName;
			h.comment = comment;
			h.passwordProtected = m.incomingPassword != "";
			h.playerLimit = m.maxConnections + 1;
			h.connectedPlayers = m.clients.Count + 1;
		}

		public static void UnregisterHost() => hosts.RemoveAll(h => h.machine == Machine.Current);
		public static void ClearHostList() => Machine.Current.hostListType = null;

		/// <summary>
		/// The list is ready in the next frame, when HostListReceived is posted, while Unity waits
		/// for the master server's reply.
		/// </summary>
		public static void RequestHostList(string gameTypeName)
		{
			Machine.Current.hostListType = gameTypeName;
			Machine.Current.Post("OnMasterServerEvent", MasterServerEvent.HostListReceived);
		}

		public static HostData[] PollHostList() =>
			hosts.Where(h => h.gameType == Machine.Current.hostListType).Select(h => h.Copy()).ToArray();
	}

	public sealed partial class Machine
	{
		internal Machine server;
		internal int player, nextPlayer = 1, maxConnections;
		internal string incomingPassword = "", hostListType;
		internal readonly List<Machine> clients = new List<Machine>();
		internal readonly List<Network.Buffered> buffer = new List<Network.Buffered>();
		internal readonly List<(long frame, Action answer)> answers = new List<(long, Action)>();
	}
}
