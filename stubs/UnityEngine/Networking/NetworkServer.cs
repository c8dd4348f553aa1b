// Stand-in for UNet: NetworkServer, the server half of the in-process network (see NetworkManager.cs).
// It also carries the delivery queue: whatever is sent is delivered at the start of a later frame.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace UnityEngine.Networking
{
	public static partial class NetworkServer
	{
		static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
		static readonly ReadOnlyCollection<NetworkConnection> s_ReadOnlyConnections = s_Connections.AsReadOnly();
		static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
		internal static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		static uint s_LastNetId;
		static int s_LastConnectionId;
		static List<Action> s_Queue = new List<Action>();

		internal static int listenPort;
		// The server's end of the host's own client, while it is connected.
		internal static NetworkConnection localConnection;

		public static bool active { get; private set; }

		public static ReadOnlyCollection<NetworkConnection> connections { get { return s_ReadOnlyConnections; } }

		internal static void Listen(int port)
		{
			listenPort = port;
			active = true;
		}

		// Clients still connected are told on a later frame; spawned objects stay where they are.
		internal static void Shutdown()
		{
			foreach (NetworkConnection conn in s_Connections.ToArray())
				conn.Close(false, true);
			s_Connections.Clear();
			s_Objects.Clear();
			handlers.Clear();
			localConnection = null;
			active = false;
		}

		internal static int NextConnectionId() { return ++s_LastConnectionId; }

		// The two ends of a connection: the server's (returned) and the client's (client.connection).
		internal static NetworkConnection Connect(int connectionId, NetworkClient client)
		{
			NetworkConnection toClient = new NetworkConnection(connectionId);
			NetworkConnection toServer = new NetworkConnection(connectionId);
			toClient.peer = toServer;
			toServer.peer = toClient;
			toServer.client = client;
			client.connection = toServer;
			return toClient;
		}

		internal static void Accept(NetworkConnection conn) { s_Connections.Add(conn); }

		internal static bool RemoveConnection(NetworkConnection conn)
		{
			if (conn == localConnection)
				localConnection = null;
			return s_Connections.Remove(conn);
		}

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			handlers[msgType] = handler;
		}

		public static void Spawn(GameObject obj, NetworkHash128 assetId)
		{
			NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
			identity.m_AssetId = assetId;
			Spawn(identity);
		}

		// An object is started once per spawn; a later Spawn or SpawnObjects leaves it alone.
		static void Spawn(NetworkIdentity identity)
		{
			if (!active)
			{
				Debug.LogError("SpawnObject for " + identity.gameObject.name + ", NetworkServer is not active. Cannot spawn objects without an active server.");
				return;
			}
			if (s_Objects.ContainsKey(identity.m_NetId))
				return;
			identity.m_NetId = new NetworkInstanceId(++s_LastNetId);
			identity.m_IsServer = true;
			s_Objects[identity.m_NetId] = identity;
			foreach (NetworkBehaviour behaviour in identity.GetComponents<NetworkBehaviour>())
				behaviour.OnStartServer();
			// The host's client shares the object: UNet sends it no spawn message and starts it here.
			if (localConnection != null && localConnection.isConnected)
			{
				identity.m_IsClient = true;
				foreach (NetworkBehaviour behaviour in identity.GetComponents<NetworkBehaviour>())
					behaviour.OnStartClient();
			}
		}

		public static bool SpawnObjects()
		{
			foreach (NetworkIdentity identity in Object.FindObjectsOfType<NetworkIdentity>())
				Spawn(identity);
			return true;
		}

		public static void UnSpawn(GameObject obj)
		{
			Forget(obj.GetComponent<NetworkIdentity>());
		}

		internal static void Forget(NetworkIdentity identity)
		{
			NetworkIdentity found;
			if (s_Objects.TryGetValue(identity.m_NetId, out found) && ReferenceEquals(found, identity))
				s_Objects.Remove(identity.m_NetId);
		}

		public static GameObject FindLocalObject(NetworkInstanceId netId)
		{
			NetworkIdentity identity;
			return s_Objects.TryGetValue(netId, out identity) ? identity.gameObject : null;
		}

		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId, NetworkHash128 assetId)
		{
			NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
			identity.m_AssetId = assetId;
			identity.m_ConnectionToClient = conn;
			conn.players.Add(identity);
			Spawn(identity);
			if (conn == localConnection)
			{
				identity.m_IsLocalPlayer = true;
				foreach (NetworkBehaviour behaviour in identity.GetComponents<NetworkBehaviour>())
					behaviour.OnStartLocalPlayer();
			}
			return true;
		}

		// The old player object stays (the game destroys it); it is no longer the connection's player.
		public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId, NetworkHash128 assetId)
		{
			foreach (NetworkIdentity old in conn.players)
				old.m_IsLocalPlayer = false;
			conn.players.Clear();
			return AddPlayerForConnection(conn, player, playerControllerId, assetId);
		}

		internal static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (NetworkIdentity player in conn.players)
				if (player != null)
					Object.Destroy(player.gameObject);
			conn.players.Clear();
		}

		internal static void Post(Action delivery) { s_Queue.Add(delivery); }

		[ModuleInitializer]
		internal static void Hook()
		{
			EngineLoop.onFrameStart += Deliver;
		}

		// What was posted before this frame; what the handlers post now waits for the next one. A failing
		// handler is logged and the rest still arrive, as Unity goes on after an exception.
		static void Deliver()
		{
			if (s_Queue.Count == 0)
				return;
			List<Action> due = s_Queue;
			s_Queue = new List<Action>();
			foreach (Action delivery in due)
			{
				try
				{
					delivery();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
