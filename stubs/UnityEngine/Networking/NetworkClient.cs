// Stand-in for UNet: NetworkClient and ClientScene, the client half of the in-process network (see
// NetworkManager.cs). The client shares the server's world, so it finds spawned objects where they are.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public delegate GameObject SpawnDelegate(Vector3 position, NetworkHash128 assetId);

	public delegate void UnSpawnDelegate(GameObject spawned);

	public partial class NetworkClient
	{
		static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();
		internal readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();

		public NetworkConnection connection { get; internal set; }

		public static bool active { get { return s_Clients.Count > 0; } }

		public NetworkClient()
		{
			s_Clients.Add(this);
		}

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			handlers[msgType] = handler;
		}

		// In one process a message spends no time on the way.
		public int GetRTT() { return 0; }

		internal void Shutdown()
		{
			s_Clients.Remove(this);
		}
	}

	public static partial class ClientScene
	{
		// Kept as UNet keeps them; in the shared world no client builds its own copy of a spawned object.
		static readonly Dictionary<NetworkHash128, SpawnDelegate> s_SpawnHandlers = new Dictionary<NetworkHash128, SpawnDelegate>();
		static readonly Dictionary<NetworkHash128, UnSpawnDelegate> s_UnspawnHandlers = new Dictionary<NetworkHash128, UnSpawnDelegate>();

		public static void RegisterSpawnHandler(NetworkHash128 assetId, SpawnDelegate spawnHandler, UnSpawnDelegate unspawnHandler)
		{
			s_SpawnHandlers[assetId] = spawnHandler;
			s_UnspawnHandlers[assetId] = unspawnHandler;
		}

		public static bool Ready(NetworkConnection conn)
		{
			conn.isReady = true;
			return true;
		}

		// The server's OnServerAddPlayer gets the extra message through a NetworkReader on a later frame.
		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId, MessageBase extraMessage)
		{
			if (!readyConn.isReady)
			{
				Debug.LogError("Must call ClientScene.Ready before AddPlayer.");
				return false;
			}
			NetworkReader extra = extraMessage == null ? null : NetworkReader.Pack(extraMessage);
			NetworkConnection toClient = readyConn.peer;
			NetworkServer.Post(delegate
			{
				if (toClient.isConnected)
					NetworkManager.singleton.OnServerAddPlayer(toClient, playerControllerId, extra);
			});
			return true;
		}

		public static GameObject FindLocalObject(NetworkInstanceId netId)
		{
			return NetworkServer.FindLocalObject(netId);
		}
	}
}
