// Stand-in for UNet (UnityEngine.Networking, the high-level API): NetworkManager.
//
// UNet's transport and its code weaver are not rebuilt. This stand-in runs the server and its clients in
// ONE process, over one shared world:
// - StartHost: the server becomes active (OnStartServer), the local client starts (OnStartClient), and the
//   local connection 0 connects (OnServerConnect, then OnClientConnect), all at once.
// - StartClient reaches only a server running in this process on networkPort (the address is not looked
//   at); otherwise the connection is refused on the next frame and OnClientDisconnect is called, as UNet
//   does for a refused connection.
// - Messages (conn.Send, ClientScene.AddPlayer, connects and disconnects) are delivered on a later frame,
//   at the start of the frame. A message with its own Serialize/Deserialize goes through NetworkWriter and
//   NetworkReader; one without passes as the object (there is no weaver to write it).
// - Spawned objects are the same objects for the server and the clients: Spawn gives them a netId and runs
//   OnStartServer, then OnStartClient while the host's local client is up; the player of connection 0 gets
//   isLocalPlayer and OnStartLocalPlayer. Spawn handlers are kept but never needed.
// - Commands, RPCs and SyncVar setters are the weaver's work, written in the game's classes.
using System;

namespace UnityEngine.Networking
{
	public partial class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public int networkPort = 7777;
		public string networkAddress = "localhost";
		[NonSerialized] public NetworkClient client;
		[NonSerialized] public bool isNetworkActive;

		// Held for the code that sets it; there is no transport to tune.
		[NonSerialized] ConnectionConfig m_ConnectionConfig = new ConnectionConfig();
		public ConnectionConfig connectionConfig { get { return m_ConnectionConfig; } }

		// The manager lives across scene loads; one found in a later scene is dropped, as UNet does.
		protected void Awake()
		{
			if (singleton != null && singleton != this)
			{
				Destroy(gameObject);
				return;
			}
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}

		public bool StartServer()
		{
			NetworkServer.Listen(networkPort);
			isNetworkActive = true;
			OnStartServer();
			return true;
		}

		public NetworkClient StartHost()
		{
			if (!StartServer())
				return null;
			client = new NetworkClient();
			OnStartClient(client);
			NetworkConnection toClient = NetworkServer.Connect(0, client);
			NetworkServer.localConnection = toClient;
			NetworkServer.Accept(toClient);
			OnServerConnect(toClient);
			OnClientConnect(client.connection);
			return client;
		}

		public NetworkClient StartClient()
		{
			isNetworkActive = true;
			NetworkClient c = client = new NetworkClient();
			OnStartClient(c);
			if (NetworkServer.active && NetworkServer.listenPort == networkPort)
			{
				NetworkConnection toClient = NetworkServer.Connect(NetworkServer.NextConnectionId(), c);
				NetworkServer.Post(delegate
				{
					if (!toClient.isConnected)
						return;
					NetworkServer.Accept(toClient);
					OnServerConnect(toClient);
					if (client == c)
						OnClientConnect(c.connection);
				});
			}
			else
			{
				c.connection = new NetworkConnection(1);
				c.connection.isConnected = false;
				Debug.LogWarningFormat("UNet stand-in: no server of this process listens on port {1}; the connection to {0}:{1} is refused", networkAddress, networkPort);
				NetworkServer.Post(delegate
				{
					if (client == c)
						OnClientDisconnect(c.connection);
				});
			}
			return c;
		}

		public void StopHost()
		{
			StopServer();
			StopClient();
		}

		public void StopServer()
		{
			if (!NetworkServer.active)
				return;
			NetworkServer.Shutdown();
			isNetworkActive = false;
		}

		// The server learns of the leave on a later frame (not of the host's own client); this client is told nothing.
		public void StopClient()
		{
			isNetworkActive = false;
			if (client == null)
				return;
			client.connection.Close(client.connection.peer != NetworkServer.localConnection, false);
			client.Shutdown();
			client = null;
		}

		public virtual void OnStartServer() { }

		public virtual void OnStartClient(NetworkClient client) { }

		public virtual void OnServerConnect(NetworkConnection conn) { }

		public virtual void OnServerDisconnect(NetworkConnection conn)
		{
			NetworkServer.DestroyPlayersForConnection(conn);
		}

		// UNet's default builds the playerPrefab; this game has none and overrides it.
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader) { }

		public virtual void OnServerSceneChanged(string sceneName) { }

		public virtual void OnClientConnect(NetworkConnection conn) { }

		public virtual void OnClientDisconnect(NetworkConnection conn)
		{
			StopClient();
		}

		public virtual void OnClientSceneChanged(NetworkConnection conn) { }
	}

	// Stand-in for UNet: the connection settings; held, nothing reads them.
	public partial class ConnectionConfig
	{
		public ushort MaxSentMessageQueueSize { get; set; }
		public ushort MaxCombinedReliableMessageCount { get; set; }
		public byte NetworkDropThreshold { get; set; }
		public byte OverflowDropThreshold { get; set; }
	}
}
