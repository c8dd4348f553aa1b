// Stand-in for UNet: NetworkConnection and NetworkMessage. A connection has two ends, the server's and the
// client's, each with the same connectionId (0 for the host's own client); what one end sends, the other
// receives on a later frame (see NetworkServer.Deliver).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	public partial class NetworkConnection
	{
		public int connectionId;

		internal NetworkConnection peer;
		// Set on the client's end only.
		internal NetworkClient client;
		internal bool isConnected = true;
		internal bool isReady;
		internal readonly List<NetworkIdentity> players = new List<NetworkIdentity>();

		internal NetworkConnection(int connectionId)
		{
			this.connectionId = connectionId;
		}

		public bool Send(short msgType, MessageBase msg)
		{
			if (!isConnected)
				return false;
			NetworkReader reader = NetworkReader.Pack(msg);
			NetworkConnection receiver = peer;
			NetworkServer.Post(delegate { receiver.Receive(msgType, reader); });
			return true;
		}

		void Receive(short msgType, NetworkReader reader)
		{
			if (!isConnected)
				return;
			NetworkMessageDelegate handler;
			if (!(client != null ? client.handlers : NetworkServer.handlers).TryGetValue(msgType, out handler))
			{
				Debug.LogError("Unknown message ID " + msgType + " connId:" + connectionId);
				return;
			}
			NetworkMessage message = new NetworkMessage();
			message.msgType = msgType;
			message.conn = this;
			message.reader = reader;
			handler(message);
		}

		public void Disconnect()
		{
			Close(true, true);
		}

		// Both ends are cut at once; each side's callback comes on a later frame, as from the transport.
		internal void Close(bool tellServer, bool tellClient)
		{
			if (!isConnected)
				return;
			NetworkConnection toClient = client == null ? this : peer;
			NetworkConnection toServer = toClient.peer;
			toClient.isConnected = toServer.isConnected = false;
			NetworkServer.Post(delegate
			{
				if (NetworkServer.RemoveConnection(toClient) && tellServer)
					NetworkManager.singleton.OnServerDisconnect(toClient);
				if (tellClient && NetworkManager.singleton.client == toServer.client)
					NetworkManager.singleton.OnClientDisconnect(toServer);
			});
		}
	}

	public partial class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			return reader.ReadMessage<TMsg>();
		}
	}
}
