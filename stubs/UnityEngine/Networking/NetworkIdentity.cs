// Stand-in for UNet: NetworkIdentity (an object's network state), NetworkInstanceId and NetworkHash128.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.Networking
{
	public sealed partial class NetworkIdentity : MonoBehaviour
	{
		// Set by NetworkServer when the object is spawned; an Instantiate copy starts unspawned.
		[NonSerialized] internal NetworkInstanceId m_NetId;
		[NonSerialized] internal NetworkHash128 m_AssetId;
		[NonSerialized] internal NetworkConnection m_ConnectionToClient;
		[NonSerialized] internal bool m_IsServer, m_IsClient, m_IsLocalPlayer;

		public NetworkInstanceId netId { get { return m_NetId; } }
		public NetworkHash128 assetId { get { return m_AssetId; } }
		public NetworkConnection connectionToClient { get { return m_ConnectionToClient; } }
		public bool isServer { get { return m_IsServer && NetworkServer.active; } }
		public bool isClient { get { return m_IsClient; } }
		public bool isLocalPlayer { get { return m_IsLocalPlayer; } }

		void OnDestroy()
		{
			NetworkServer.Forget(this);
		}
	}

	[Serializable]
	public partial struct NetworkInstanceId : IEquatable<NetworkInstanceId>
	{
		readonly uint m_Value;

		// new NetworkInstanceId() is 0, "no object"; spawned objects count from 1.
		public NetworkInstanceId(uint value)
		{
			m_Value = value;
		}

		public uint Value { get { return m_Value; } }

		public bool Equals(NetworkInstanceId other) { return m_Value == other.m_Value; }
		public override bool Equals(object obj) { return obj is NetworkInstanceId && Equals((NetworkInstanceId)obj); }
		public override int GetHashCode() { return (int)m_Value; }
		public override string ToString() { return m_Value.ToString(); }

		public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value == b.m_Value; }
		public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value != b.m_Value; }
	}

	[Serializable]
	public partial struct NetworkHash128 : IEquatable<NetworkHash128>
	{
		ulong m_Low, m_High;

		// UNet parses 32 hex digits; asset ids here are names such as "player-ship 3", so any text is hashed
		// to 128 bits instead: the same text gives the same value, different texts different ones.
		public static NetworkHash128 Parse(string text)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
			NetworkHash128 result = new NetworkHash128();
			result.m_Low = BitConverter.ToUInt64(hash, 0);
			result.m_High = BitConverter.ToUInt64(hash, 8);
			return result;
		}

		public bool IsValid() { return (m_Low | m_High) != 0; }

		public bool Equals(NetworkHash128 other) { return m_Low == other.m_Low && m_High == other.m_High; }
		public override bool Equals(object obj) { return obj is NetworkHash128 && Equals((NetworkHash128)obj); }
		public override int GetHashCode() { return (m_Low ^ m_High).GetHashCode(); }
		public override string ToString() { return m_Low.ToString("x16") + m_High.ToString("x16"); }
	}
}
